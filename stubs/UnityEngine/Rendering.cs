// Stand-in for Unity rendering (Unity engine): shaders, materials, sprites, renderers and cameras; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        readonly int m_RenderQueue;

        // Stand-in constructor for the host (Unity loads shaders from the project).
        public Shader(string name, int renderQueue = 2000)
        {
            this.name = name;
            m_RenderQueue = renderQueue;
            s_Shaders[name] = this;
        }

        public int renderQueue { get { return m_RenderQueue; } }

        /// <summary>
        /// A name that was never registered gives a new Shader with queue 2000, registered under
        /// that name, where Unity's Shader.Find returns null.
        /// </summary>
        public static Shader Find(string name)
        {
            Shader s;
            return s_Shaders.TryGetValue(name, out s) ? s : new Shader(name);
        }
    }

    public class Material : Object
    {
        Shader m_Shader;
        int m_RenderQueue = -1;
        Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();
        internal Renderer m_Owner; // the renderer this copy was made for by Renderer.material

        public Material(Shader shader) { m_Shader = shader; }

        public Material(Material source)
        {
            name = source.name;
            m_Shader = source.m_Shader;
            m_RenderQueue = source.m_RenderQueue;
            m_Floats = new Dictionary<string, float>(source.m_Floats);
            m_Vectors = new Dictionary<string, Vector4>(source.m_Vectors);
        }

        public Shader shader { get { return m_Shader; } set { m_Shader = value; } }

        // -1 goes back to the shader's queue.
        public int renderQueue
        {
            get { return m_RenderQueue >= 0 ? m_RenderQueue : m_Shader != null ? m_Shader.renderQueue : 2000; }
            set { m_RenderQueue = value; }
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        /// <summary>
        /// True only for properties set on this material, whereas Unity asks whether the shader
        /// declares the property, whether it is set or not.
        /// </summary>
        public bool HasProperty(string propertyName) { return m_Floats.ContainsKey(propertyName) || m_Vectors.ContainsKey(propertyName); }
        public void SetFloat(string propertyName, float value) { m_Floats[propertyName] = value; }
        public float GetFloat(string propertyName) { float f; return m_Floats.TryGetValue(propertyName, out f) ? f : 0f; }
        public void SetInt(string propertyName, int value) { m_Floats[propertyName] = value; }
        public int GetInt(string propertyName) { return (int)GetFloat(propertyName); }
        public void SetVector(string propertyName, Vector4 value) { m_Vectors[propertyName] = value; }
        public Vector4 GetVector(string propertyName) { Vector4 v; return m_Vectors.TryGetValue(propertyName, out v) ? v : Vector4.zero; }
        public void SetColor(string propertyName, Color value) { m_Vectors[propertyName] = value; }
        public Color GetColor(string propertyName) { return GetVector(propertyName); }

        protected internal override Object CloneAsset()
        {
            Material m = (Material)base.CloneAsset();
            m.m_Floats = new Dictionary<string, float>(m_Floats);
            m.m_Vectors = new Dictionary<string, Vector4>(m_Vectors);
            m.m_Owner = null;
            return m;
        }
    }

    public class Sprite : Object
    {
        // Stand-in constructor for the host (Unity makes sprites with Sprite.Create from a texture).
        public Sprite(string name = "") { this.name = name; }
    }

    public class Renderer : Component
    {
        static readonly HashSet<Renderer> s_Visible = new HashSet<Renderer>();
        bool m_Enabled = true;
        Material[] m_Materials = new Material[0];

        public bool enabled
        {
            get { return m_Enabled; }
            set { SetEngineEnabled(ref m_Enabled, value); }
        }

        /// <summary>
        /// True while the renderer is engine-enabled, and OnBecameVisible/OnBecameInvisible are
        /// sent when that changes; in Unity these follow whether any camera sees the renderer.
        /// </summary>
        public bool isVisible { get { return s_Visible.Contains(this); } }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; }
        }

        // The first use gives this renderer its own copy of the material.
        public Material material { get { return Own(0); } set { sharedMaterial = value; } }

        public Material[] materials
        {
            get { for (int i = 0; i < m_Materials.Length; i++) Own(i); return sharedMaterials; }
            set { sharedMaterials = value; }
        }

        Material Own(int i)
        {
            if (i >= m_Materials.Length || m_Materials[i] == null) return null;
            if (!ReferenceEquals(m_Materials[i].m_Owner, this))
            {
                Material m = new Material(m_Materials[i]);
                m.name = m_Materials[i].name + " (Instance)";
                m.m_Owner = this;
                m_Materials[i] = m;
            }
            return m_Materials[i];
        }

        internal override bool EngineEnabled { get { return m_Enabled; } }
        internal override void OnEngineEnable() { SetVisible(true); }
        internal override void OnEngineDisable() { SetVisible(false); }

        void SetVisible(bool visible)
        {
            if (visible ? !s_Visible.Add(this) : !s_Visible.Remove(this)) return;
            if (!destroyed) gameObject.SendMessage(visible ? "OnBecameVisible" : "OnBecameInvisible", SendMessageOptions.DontRequireReceiver);
        }

        internal static void ResetAll() { s_Visible.Clear(); }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Transform rootBone;
    }

    public class Camera : Behaviour
    {
        static readonly List<Camera> s_Live = new List<Camera>();
        public float fieldOfView = 60f;

        // The first enabled camera tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (Camera c in s_Live) if (!c.destroyed && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        internal override void OnEngineEnable() { if (!s_Live.Contains(this)) s_Live.Add(this); }
        internal override void OnEngineDisable() { s_Live.Remove(this); }
        internal static void ResetAll() { s_Live.Clear(); }
    }

    public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3 }

    public class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public Color color = Color.white;
        public float intensity = 1f;
        public float range = 10f;
    }
}
