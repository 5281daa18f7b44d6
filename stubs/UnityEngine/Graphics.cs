// Stand-in for the Unity engine (UnityEngine): cameras (a pinhole projection), lights, materials, renderers, textures and the render settings; nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        [SerializeField] float m_FieldOfView = 60f;
        [SerializeField] DepthTextureMode m_DepthTextureMode;
        /// <summary>
        /// The near plane is fixed at Unity's default 0.3; Unity cameras let nearClipPlane be
        /// changed, while this stub has no such setting.
        /// </summary>
        const float k_Near = 0.3f;

        public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
        public DepthTextureMode depthTextureMode { get { return m_DepthTextureMode; } set { m_DepthTextureMode = value; } }

        // The first enabled camera tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (Camera c in Engine.s_Cameras)
                    if (c.isActiveAndEnabled && c.m_GameObject.tag == "MainCamera") return c;
                return null;
            }
        }

        float TanHalf { get { return System.MathF.Tan(m_FieldOfView * 0.5f * System.MathF.PI / 180f); } }
        static float Aspect { get { return (float)Screen.width / Screen.height; } }

        public Ray ScreenPointToRay(Vector3 pos)
        {
            float tan = TanHalf;
            Vector3 local = new Vector3((pos.x / Screen.width * 2f - 1f) * tan * Aspect, (pos.y / Screen.height * 2f - 1f) * tan, 1f);
            Quaternion r = transform.rotation;
            return new Ray(transform.position + r * (local * k_Near), r * local);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 q = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float tan = TanHalf;
            return new Vector3((q.x / (q.z * tan * Aspect) + 1f) * 0.5f, (q.y / (q.z * tan) + 1f) * 0.5f, q.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }
    }

    [System.Flags]
    public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }

    public enum LightShadows { None = 0, Hard = 1, Soft = 2 }

    public sealed class Light : Behaviour
    {
        [SerializeField] LightShadows m_Shadows;
        public LightShadows shadows { get { return m_Shadows; } set { m_Shadows = value; } }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        public static Shader Find(string name)
        {
            Shader shader;
            // Any name gives a shader, created on first request and reused after; Unity's
            // Shader.Find returns null for a name it cannot find.
            if (!s_Shaders.TryGetValue(name, out shader)) s_Shaders[name] = shader = new Shader { name = name };
            return shader;
        }
    }

    public class Material : Object
    {
        Shader m_Shader;
        Color m_Color = Color.white;
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        readonly Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();
        readonly HashSet<string> m_Keywords = new HashSet<string>();

        public Material(Shader shader) { m_Shader = shader; }

        public Material(Material source)
        {
            name = source.name;
            m_Shader = source.m_Shader;
            m_Color = source.m_Color;
            m_Floats = new Dictionary<string, float>(source.m_Floats);
            m_Vectors = new Dictionary<string, Vector4>(source.m_Vectors);
            m_Keywords = new HashSet<string>(source.m_Keywords);
        }

        internal override Object CloneAsset() { return new Material(this); }

        public Color color { get { return m_Color; } set { m_Color = value; } }

        public void SetFloat(string name, float value) { m_Floats[name] = value; }
        public void SetVector(string name, Vector4 value) { m_Vectors[name] = value; }
        public void EnableKeyword(string keyword) { m_Keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { m_Keywords.Remove(keyword); }
    }

    public sealed class Mesh : Object
    {
    }

    public class Texture : Object
    {
    }

    // Nothing reads the pixels: the screenshot stand-in writes its own blank image.
    public sealed class Texture2D : Texture
    {
        /// <summary>
        /// The width and height are dropped, whereas a Unity Texture2D keeps them as its size.
        /// </summary>
        public Texture2D(int width, int height) { }
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        [SerializeField] ShadowCastingMode m_ShadowCastingMode = ShadowCastingMode.On;
        bool m_Instanced;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public ShadowCastingMode shadowCastingMode { get { return m_ShadowCastingMode; } set { m_ShadowCastingMode = value; } }

        // As in Unity, reading material(s) gives this renderer its own copies of the shared materials the first time.
        public Material material
        {
            get
            {
                Instance();
                return m_Materials.Length > 0 ? m_Materials[0] : null;
            }
            set
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
            }
        }

        public Material[] materials
        {
            get
            {
                Instance();
                return (Material[])m_Materials.Clone();
            }
            set
            {
                m_Materials = value == null ? new Material[0] : (Material[])value.Clone();
                m_Instanced = true;
            }
        }

        void Instance()
        {
            if (m_Instanced) return;
            m_Instanced = true;
            for (int i = 0; i < m_Materials.Length; i++)
                if (m_Materials[i] != null) m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public sealed class ParticleSystem : Component
    {
    }

    public sealed class Canvas : Behaviour
    {
        // There is no layout to bring up to date.
        public static void ForceUpdateCanvases() { }
    }

    public static class Screen
    {
        /// <summary>
        /// Settable and starting at 1080 by 1920; in Unity, Screen.width and height are read-only
        /// and report the actual display or window.
        /// </summary>
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    public static class QualitySettings
    {
        public static float shadowDistance { get; set; } = 150f;
    }

    public static class RenderSettings
    {
        public static float reflectionIntensity { get; set; } = 1f;
    }

    public static class Graphics
    {
        public static GraphicsTier activeTier { get; set; } = GraphicsTier.Tier3;
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }

    public enum GraphicsTier { Tier1 = 0, Tier2 = 1, Tier3 = 2 }
}
