// Plain stand-in for the Unity engine API (renderers, materials, particles, camera, screen, cursor, GUI, Gizmos), so the game's scripts run without Unity.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Texture : Object { }

    // Host side: a plain `new Sprite()` stands for an imported sprite.
    public class Sprite : Object { }

    public class Material : Object
    {
        Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        internal Renderer m_Owner;

        internal Material() { }

        public Material(Material _source)
        {
            name = _source.name;
            m_Floats = new Dictionary<string, float>(_source.m_Floats);
            m_Colors = new Dictionary<string, Color>(_source.m_Colors);
            m_Textures = new Dictionary<string, Texture>(_source.m_Textures);
        }

        public void SetFloat(string _name, float _value) => m_Floats[_name] = _value;
        public float GetFloat(string _name) => m_Floats.TryGetValue(_name, out float v) ? v : 0f;
        public void SetColor(string _name, Color _value) => m_Colors[_name] = _value;
        public Color GetColor(string _name) => m_Colors.TryGetValue(_name, out Color v) ? v : default;
        public void SetTexture(string _name, Texture _value) => m_Textures[_name] = _value;
        public Texture GetTexture(string _name) => m_Textures.TryGetValue(_name, out Texture v) ? v : null;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        [SerializeField] Material m_Material;

        // Host side: a renderer starts with its own default material, which the host may fill like the inspector.
        public Material sharedMaterial
        {
            get { if (ReferenceEquals(m_Material, null)) m_Material = new Material { name = "Default" }; return m_Material; }
            set => m_Material = value;
        }

        // Like Unity: the first read makes a copy owned by this renderer.
        public Material material
        {
            get
            {
                Material m = sharedMaterial;
                if (!ReferenceEquals(m.m_Owner, this)) { m = new Material(m) { m_Owner = this }; m_Material = m; }
                return m;
            }
            set => m_Material = value;
        }

        public Bounds bounds => new Bounds(transform.position, Collider.Abs(transform.lossyScale));
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
    }

    public class LineRenderer : Renderer
    {
        [SerializeField] Vector3[] m_Positions = { Vector3.zero, Vector3.forward };

        public int positionCount
        {
            get => m_Positions.Length;
            set { var p = new Vector3[value]; System.Array.Copy(m_Positions, p, Mathf.Min(value, m_Positions.Length)); m_Positions = p; }
        }

        public void SetPosition(int _index, Vector3 _position) => m_Positions[_index] = _position;
        public Vector3 GetPosition(int _index) => m_Positions[_index];
    }

    public class TextMesh : Component
    {
        public string text = "";
    }

    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }
    public enum ParticleSystemStopAction { None, Disable, Destroy, Callback }
    public enum ParticleSystemSimulationSpace { Local, World, Custom }

    // Counts particles: Play emits main.maxParticles at once (again each duration while looping), Emit(n) adds n;
    // each lives main.startLifetime seconds of scaled time. When a played system has stopped and its last
    // particle is gone, main.stopAction runs.
    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position;
            public float remainingLifetime;
        }

        public struct MinMaxGradient
        {
            public Color color;
            public Gradient gradient;
            public MinMaxGradient(Color _color) { color = _color; gradient = null; }
            public MinMaxGradient(Gradient _gradient) { color = Color.white; gradient = _gradient; }
            public static implicit operator MinMaxGradient(Color _color) => new MinMaxGradient(_color);
        }

        public struct MainModule
        {
            readonly ParticleSystem m_S;
            internal MainModule(ParticleSystem _s) { m_S = _s; }
            public float duration { get => m_S.m_Duration; set => m_S.m_Duration = value; }
            public bool loop { get => m_S.m_Loop; set => m_S.m_Loop = value; }
            public bool playOnAwake { get => m_S.m_PlayOnAwake; set => m_S.m_PlayOnAwake = value; }
            public float startLifetime { get => m_S.m_Lifetime; set => m_S.m_Lifetime = value; }
            public MinMaxGradient startColor { get => m_S.m_StartColor; set => m_S.m_StartColor = value; }
            public int maxParticles { get => m_S.m_MaxParticles; set => m_S.m_MaxParticles = value; }
            public ParticleSystemSimulationSpace simulationSpace { get => m_S.m_Space; set => m_S.m_Space = value; }
            public ParticleSystemStopAction stopAction { get => m_S.m_StopAction; set => m_S.m_StopAction = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem m_S;
            internal EmissionModule(ParticleSystem _s) { m_S = _s; }
            public float rateOverDistance { get => m_S.m_RateOverDistance; set => m_S.m_RateOverDistance = value; }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem m_S;
            internal ShapeModule(ParticleSystem _s) { m_S = _s; }
            public Sprite sprite { get => m_S.m_ShapeSprite; set => m_S.m_ShapeSprite = value; }
        }

        public struct RotationOverLifetimeModule
        {
            readonly ParticleSystem m_S;
            internal RotationOverLifetimeModule(ParticleSystem _s) { m_S = _s; }
            public bool enabled { get => m_S.m_RotationEnabled; set => m_S.m_RotationEnabled = value; }
            public float zMultiplier { get => m_S.m_RotationZ; set => m_S.m_RotationZ = value; }
        }

        [SerializeField] float m_Duration = 5f, m_Lifetime = 5f, m_RateOverDistance, m_RotationZ;
        [SerializeField] bool m_Loop = true, m_RotationEnabled, m_PlayOnAwake = true;
        [SerializeField] int m_MaxParticles = 1000;
        [SerializeField] MinMaxGradient m_StartColor = new MinMaxGradient(Color.white);
        [SerializeField] ParticleSystemSimulationSpace m_Space;
        [SerializeField] ParticleSystemStopAction m_StopAction;
        [SerializeField] Sprite m_ShapeSprite;
        [System.NonSerialized] List<Particle> m_Particles;
        [System.NonSerialized] bool m_Playing, m_Played;
        [System.NonSerialized] float m_Elapsed;

        static readonly List<ParticleSystem> s_Live = new List<ParticleSystem>();

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public ShapeModule shape => new ShapeModule(this);
        public RotationOverLifetimeModule rotationOverLifetime => new RotationOverLifetimeModule(this);
        public bool isPlaying => m_Playing;
        public int particleCount => Particles.Count;

        internal override void OnEngineAwake()
        {
            if (m_PlayOnAwake) Play(false);
        }

        List<Particle> Particles => m_Particles ?? (m_Particles = new List<Particle>());

        public void Play(bool _withChildren = true)
        {
            foreach (ParticleSystem s in Systems(_withChildren))
            {
                if (s.m_Playing) continue;
                s.m_Playing = s.m_Played = true;
                s.m_Elapsed = 0f;
                s.Emit(s.m_MaxParticles);
            }
        }

        public void Stop(bool _withChildren = true, ParticleSystemStopBehavior _stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (ParticleSystem s in Systems(_withChildren))
            {
                s.m_Playing = false;
                if (_stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) s.Particles.Clear();
            }
        }

        public void Clear(bool _withChildren = true)
        {
            foreach (ParticleSystem s in Systems(_withChildren)) s.Particles.Clear();
        }

        public void Emit(int _count)
        {
            Vector3 at = m_Space == ParticleSystemSimulationSpace.World ? transform.position : Vector3.zero;
            for (int i = 0; i < _count && Particles.Count < m_MaxParticles; i++)
                Particles.Add(new Particle { position = at, remainingLifetime = m_Lifetime });
            if (!s_Live.Contains(this)) s_Live.Add(this);
        }

        public int GetParticles(Particle[] _particles)
        {
            int n = Mathf.Min(_particles.Length, Particles.Count);
            Particles.CopyTo(0, _particles, 0, n);
            return n;
        }

        IEnumerable<ParticleSystem> Systems(bool _withChildren) => _withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

        [ModuleInitializer]
        internal static void Init()
        {
            EngineHooks.FixedStep += () => Tick(Time.fixedDeltaTime);
            Host.OnReset += s_Live.Clear;
        }

        static void Tick(float _dt)
        {
            for (int i = s_Live.Count - 1; i >= 0; i--)
            {
                ParticleSystem s = s_Live[i];
                if (s == null) { s_Live.RemoveAt(i); continue; }
                if (!s.gameObject.activeInHierarchy) continue;
                List<Particle> ps = s.Particles;
                for (int k = ps.Count - 1; k >= 0; k--)
                {
                    Particle p = ps[k];
                    p.remainingLifetime -= _dt;
                    if (p.remainingLifetime <= 0f) ps.RemoveAt(k); else ps[k] = p;
                }
                if (s.m_Playing)
                {
                    s.m_Elapsed += _dt;
                    if (s.m_Elapsed >= s.m_Duration)
                    {
                        if (s.m_Loop) { s.m_Elapsed -= s.m_Duration; s.Emit(s.m_MaxParticles); }
                        else s.m_Playing = false;
                    }
                }
                if (s.m_Playing || ps.Count > 0) continue;
                s_Live.RemoveAt(i);
                if (!s.m_Played) continue;
                s.m_Played = false;
                if (s.m_StopAction == ParticleSystemStopAction.Destroy) Destroy(s.gameObject);
                else if (s.m_StopAction == ParticleSystemStopAction.Disable) s.gameObject.SetActive(false);
                else if (s.m_StopAction == ParticleSystemStopAction.Callback) s.gameObject.SendMessage("OnParticleSystemStopped");
            }
        }
    }

    public class ParticleSystemRenderer : Renderer
    {
        public Vector3 pivot;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        static Camera s_Main;

        [ModuleInitializer]
        internal static void Init() { Host.OnReset += () => s_Main = null; }

        bool IsMain => this != null && isActiveAndEnabled && CompareTag("MainCamera");

        public static Camera main
        {
            get
            {
                if (s_Main != null && s_Main.IsMain) return s_Main;
                s_Main = null;
                foreach (Camera c in FindObjectsOfType<Camera>())
                    if (c.IsMain) { s_Main = c; break; }
                return s_Main;
            }
        }

        float HalfWidth => orthographicSize * Screen.width / Screen.height;

        public Vector3 WorldToScreenPoint(Vector3 _position)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (_position - transform.position);
            return new Vector3((l.x / HalfWidth + 1f) * 0.5f * Screen.width, (l.y / orthographicSize + 1f) * 0.5f * Screen.height, l.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 _position)
        {
            Vector3 l = new Vector3((_position.x * 2f - 1f) * HalfWidth, (_position.y * 2f - 1f) * orthographicSize, _position.z);
            return transform.position + transform.rotation * l;
        }
    }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;

        [ModuleInitializer]
        internal static void Init() { Host.OnReset += () => { lockState = CursorLockMode.None; visible = true; }; }
    }

    public static class GUI
    {
        public static void Label(Rect _position, string _text) { }
        public static float HorizontalSlider(Rect _position, float _value, float _leftValue, float _rightValue) => _value;
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawRay(Vector3 _from, Vector3 _direction) { }
        public static void DrawWireCube(Vector3 _center, Vector3 _size) { }
        public static void DrawWireSphere(Vector3 _center, float _radius) { }
    }
}
