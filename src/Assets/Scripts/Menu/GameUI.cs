/*
 * Static access to a GameUI found in the scene on first use and then cached, plus static calls
 * that slide its no-ads button.
 */
using UnityEngine;

public class GameUI : MonoBehaviour
{
	private static GameUI m_self;

	[Header("References")]
	public SettingsPanel settingsPanel;
	public NoAdsButton noAdsButton;

	public static GameUI self
	{
		get
		{
			if(m_self == null)
			{
				m_self = FindObjectOfType<GameUI>();
			}
			return m_self;
		}
	}

	public static void ShoNoAdsButton()
	{
		self.noAdsButton.SlideIn();
	}

	public static void HideNoAdsButton()
	{
		self.noAdsButton.SlideOut();
	}
}
