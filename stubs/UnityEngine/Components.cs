// Stand-in for the Unity engine: audio, light, renderer, physics, particle and asset types that keep what is set on them.
namespace UnityEngine
{
    public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }
    public enum AudioType { UNKNOWN, MPEG, OGGVORBIS, WAV }
    public enum LightShadows { None, Hard, Soft }
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class AudioClip : Object
    {
        public float length { get; internal set; }
        public AudioDataLoadState loadState { get; internal set; } = AudioDataLoadState.Loaded;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, length = frequency > 0 ? lengthSamples / (float)frequency : 0f };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        bool playing;
        float startTime;

        public void Play() { playing = true; startTime = Time.time; }
        public void Stop() { playing = false; }
        // Playing while the clip's length has not yet run out since Play.
        public bool isPlaying => playing && clip != null && Time.time < startTime + clip.length;
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
        public LightShadows shadows;
    }

    public class Camera : Behaviour { }

    public class Material : Object
    {
        public Color color = Color.white;
        internal Renderer owner;   // the renderer this copy was made for by Renderer.material
        public Material() { }
        public Material(Material source) { name = source.name; color = source.color; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material shared, instance;

        public Material sharedMaterial { get => shared; set { shared = value; instance = null; } }
        // Reading gives this renderer its own copy of the assigned material, made on first read.
        public Material material
        {
            get
            {
                if (shared == null) return null;
                if (instance == null || !ReferenceEquals(instance.owner, this)) instance = new Material(shared) { owner = this };
                return instance;
            }
            set { shared = value; instance = null; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider { }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public bool awake;
        // The last explosion applied (recorded only; no physics runs).
        public float explosionForce, explosionRadius;
        public Vector3 explosionPosition;

        public void WakeUp() { awake = true; }
        /// <summary>
        /// upwardsModifier is ignored here, while Unity uses it to make the force seem to come from
        /// below the position and so lift the body.
        /// </summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier)
        {
            this.explosionForce = explosionForce;
            this.explosionPosition = explosionPosition;
            this.explosionRadius = explosionRadius;
        }
    }

    public class ParticleSystem : Component
    {
        MinMaxGradient startColor = new MinMaxGradient(Color.white);
        bool playing;

        public MainModule main => new MainModule(this);
        public bool isPlaying => playing;
        public void Play() { playing = true; }

        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public MinMaxGradient startColor { get => system.startColor; set => system.startColor = value; }
        }

        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width; this.height = height;
            pixels = new Color[width * height];
        }
        // Nothing is rendered, so reading the screen leaves the pixels as they are.
        public void ReadPixels(Rect source, int destX, int destY) { }
        /// <summary>
        /// Apply does nothing here, while Unity uploads the pixel changes to the GPU.
        /// </summary>
        public void Apply() { }
        /// <summary>
        /// miplevel is ignored and no mip chain is kept, so every level gives the full-size pixels,
        /// unlike Unity, where higher levels are smaller.
        /// </summary>
        public Color[] GetPixels(int miplevel) => (Color[])pixels.Clone();
    }

    public class Sprite : Object { }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public class ScriptableObject : Object { }

    public class GUISkin : ScriptableObject { }
}
