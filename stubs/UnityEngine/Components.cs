// Stand-in for UnityEngine's assets and built-in components. Nothing is drawn or played: a
// material keeps its named properties, a renderer its materials (a per-renderer copy on first
// read of .material, as in Unity), a rigidbody integrates velocity, forces and gravity each
// frame, and particles, audio and animation keep what they were asked to do.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>
        /// Gives a new shader for any name, where Unity gives null for a name it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        public Shader shader;

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : "Material"; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (var kv in source.properties) properties[kv.Key] = kv.Value;
        }

        public bool HasProperty(string property) { return properties.ContainsKey(property); }
        public Color GetColor(string property) { return properties.TryGetValue(property, out var v) && v is Color c ? c : new Color(0, 0, 0, 0); }
        public void SetColor(string property, Color value) { properties[property] = value; }
        public float GetFloat(string property) { return properties.TryGetValue(property, out var v) && v is float f ? f : 0f; }
        public void SetFloat(string property, float value) { properties[property] = value; }
        public Texture GetTexture(string property) { return properties.TryGetValue(property, out var v) ? v as Texture : null; }
        public void SetTexture(string property, Texture value) { properties[property] = value; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
    }

    public class Texture : Object { }
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { name = "Texture2D"; }
    }
    public class Sprite : Object { }
    public class AudioClip : Object { }

    public class Renderer : Component
    {
        Material shared;
        bool instanced;
        public bool enabled = true;

        public Material sharedMaterial { get { return shared; } set { shared = value; instanced = false; } }
        public Material material
        {
            get
            {
                if (!instanced && shared != null)
                {
                    shared = new Material(shared) { name = shared.name + " (Instance)" };
                    instanced = true;
                }
                return shared;
            }
            set { shared = value; instanced = false; }
        }

        internal override void CopyEngineState(Component src, Dictionary<Object, Object> map)
        {
            var r = (Renderer)src;
            shared = r.shared;
            instanced = false;
            enabled = r.enabled;
        }
    }

    public class MeshRenderer : Renderer { }

    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool useGravity = true;
        public bool isKinematic;
        public float mass = 1f;
        const float FixedDeltaTime = 0.02f;
        static readonly Vector3 Gravity = new Vector3(0, -9.81f, 0);

        internal override void OnAdded() { Engine.bodies.Add(this); }
        internal override void CopyEngineState(Component src, Dictionary<Object, Object> map) { Engine.bodies.Add(this); }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            // Velocity changes at once here, while Unity applies the force at its next physics
            // step, so in Unity velocity read right after AddForce is still the old value.
            switch (mode)
            {
                case ForceMode.Force: velocity += force / mass * FixedDeltaTime; break;
                case ForceMode.Acceleration: velocity += force * FixedDeltaTime; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                default: velocity += force; break;
            }
        }

        internal void Integrate(float dt)
        {
            // Steps once per rendered frame with the scaled frame time and no collisions, unlike
            // Unity's fixed-step physics simulation.
            if (isKinematic || destroyed || gameObject.isAsset || !gameObject.activeInHierarchy) return;
            if (useGravity) velocity += Gravity * dt;
            transform.position += velocity * dt;
        }
    }

    public class ParticleSystem : Component
    {
        public Color startColor = Color.white;
        public bool isPlaying;
        public int playCount;
        public void Play() { isPlaying = true; playCount++; }
        public void Stop() { isPlaying = false; }
    }

    public class AudioSource : Behaviour
    {
        /// <summary>The clips played, in order.</summary>
        public readonly List<AudioClip> played = new List<AudioClip>();
        /// <summary>
        /// Records the clip and ignores volumeScale, while Unity plays the sound.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { played.Add(clip); }
    }

    public class Animator : Behaviour
    {
        public float speed = 1f;
        /// <summary>The triggers set, in order.</summary>
        public readonly List<string> triggers = new List<string>();
        public void SetTrigger(string name) { triggers.Add(name); }
    }

    public class Animation : Behaviour
    {
        public bool isPlaying;
        public int playCount;
        /// <summary>
        /// Always reports success, while Unity returns false when there is no clip to play.
        /// </summary>
        public bool Play() { isPlaying = true; playCount++; return true; }
        public void Stop() { isPlaying = false; }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>The first live camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (var go in Engine.objects)
                    if (go.tag == "MainCamera" && !go.isAsset && go.activeInHierarchy)
                    {
                        var cam = go.GetComponent<Camera>();
                        if (cam) return cam;
                    }
                return null;
            }
        }

        /// <summary>A plain pinhole projection (no renderer stands behind it).</summary>
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float depth = local.z == 0 ? 1e-4f : local.z;
            float half = (float)System.Math.Tan(fieldOfView * System.Math.PI / 360.0);
            return new Vector3(0.5f + local.x / (depth * half * aspect * 2f), 0.5f + local.y / (depth * half * 2f), local.z);
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() { return new T { name = typeof(T).Name }; }
    }

    public class GUILayoutOption { }
    public static class GUILayout
    {
        /// <summary>
        /// Never reports a click and draws nothing, while Unity returns true on the frame its
        /// button is clicked.
        /// </summary>
        public static bool Button(string text, params GUILayoutOption[] options) { return false; }
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
    }
}
