/*
 * Appends messages to an on-screen Text and scrolls to the bottom. The static WriteLine reaches
 * the instance that Awake stored, or finds one in the scene if none is stored yet.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


namespace BRARIVEL
{
    public class Console : MonoBehaviour
    {
        private static Console m_self;
        private static Console self
        {
            get
            {
                // Covers WriteLine calls made before any Console has run Awake.
                if (m_self == null)
                    m_self = FindObjectOfType<Console>();
                return m_self;
            }

            set
            {
                m_self = value;
            }
        }

        public ScrollRect scroller;
        public Text consoleText;

        void Awake()
        {
            self = this;
        }

        public static void WriteLine(object msg)
        {
            self.consoleText.text += msg + "\n";
            // Rebuilds the layout so the ScrollRect sees the new text height before scrolling; 0
            // is the bottom.
            Canvas.ForceUpdateCanvases();
            self.scroller.verticalNormalizedPosition = 0f;
        }
    }
}
