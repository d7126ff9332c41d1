// Stand-in for Unity's engine (not Unity): cameras, renderers, materials, lights, sound and animation flags.
// Nothing is drawn or played; what the game sets is kept so that it can be read back.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Projects orthographically from its own transform onto a Screen.width x Screen.height screen.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        /// <summary>The enabled camera tagged MainCamera; like Unity, it may not be read while a component is being constructed.</summary>
        public static Camera main
        {
            get
            {
                if (GameObject.constructing) throw new UnityException("get_main is not allowed to be called from a MonoBehaviour constructor");
                foreach (GameObject go in Host.objects)
                {
                    if (go.destroyed || go.prefab || !go.activeInHierarchy || go.tag != "MainCamera") continue;
                    Camera c = go.camera;
                    if (c && c.enabled) return c;
                }
                return null;
            }
        }

        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        float halfWidth { get { return orthographicSize * Screen.width / Screen.height; } }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(Screen.width / 2f * (1 + local.x / halfWidth), Screen.height / 2f * (1 + local.y / orthographicSize), local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 local = new Vector3((position.x / (Screen.width / 2f) - 1) * halfWidth, (position.y / (Screen.height / 2f) - 1) * orthographicSize, position.z);
            return transform.position + transform.rotation * local;
        }
    }

    public class Texture : Object
    {
        public int width = 64, height = 64;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Font : Object { }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public Material() { }
        public Material(Material source)
        {
            name = source.name;
            foreach (KeyValuePair<string, float> p in source.floats) floats[p.Key] = p.Value;
        }
        public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
        public float GetFloat(string propertyName) { float v; floats.TryGetValue(propertyName, out v); return v; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material mShared;
        bool mInstanced;

        public Material sharedMaterial { get { return mShared; } set { mShared = value; mInstanced = false; } }

        /// <summary>Like Unity, reading material gives this renderer its own copy of the shared one.</summary>
        public Material material
        {
            get
            {
                if (!mInstanced && mShared != null) { mShared = new Material(mShared) { name = mShared.name + " (Instance)" }; mInstanced = true; }
                return mShared;
            }
            set { sharedMaterial = value; }
        }

        /// <summary>Whether the object lies on the main camera's screen.</summary>
        public bool isVisible
        {
            get
            {
                Camera cam = Camera.main;
                if (cam == null || !enabled || !gameObject.activeInHierarchy) return false;
                Vector3 p = cam.WorldToScreenPoint(transform.position);
                Vector3 s = transform.lossyScale;
                float r = System.Math.Max(System.Math.Abs(s.x), System.Math.Max(System.Math.Abs(s.y), System.Math.Abs(s.z))) / 2 * Screen.height / 2 / cam.orthographicSize;
                return p.x + r >= 0 && p.x - r <= Screen.width && p.y + r >= 0 && p.y - r <= Screen.height;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class TrailRenderer : Renderer
    {
        public float time = 5;
    }

    public class Light : Behaviour
    {
        public float intensity = 1;
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public bool mute;
        internal readonly List<AudioClip> played = new List<AudioClip>();
        internal int stops;
        public void PlayOneShot(AudioClip clip) { if (clip != null) played.Add(clip); }
        public void Stop() { stops++; }

        /// <summary>Plays the clip from a new object of its own at the point, so it outlives its caller.</summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            GameObject go = new GameObject("One shot audio");
            go.transform.position = position;
            go.AddComponent<AudioSource>().PlayOneShot(clip);
        }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) { bool v; bools.TryGetValue(name, out v); return v; }
    }
}
