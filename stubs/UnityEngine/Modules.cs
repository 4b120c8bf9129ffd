// Stand-in for the Unity engine, not the engine itself: time, input, screen, camera, rendering, plain
// physics, audio and saved preferences, with only what the game scripts and the example call. Nothing
// is drawn or heard; the host reads what would be.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1;

        internal static void Advance(float seconds)
        {
            frameCount++;
            deltaTime = seconds * timeScale;
            time += deltaTime;
            realtimeSinceStartup += seconds;
        }

        internal static void Reset()
        {
            time = deltaTime = realtimeSinceStartup = 0;
            frameCount = 0;
            timeScale = 1;
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position, deltaPosition;
        public TouchPhase phase;
    }

    // The host sets the touches and the pointer for each frame.
    public static class Input
    {
        public static Touch[] touches { get; set; } = new Touch[0];
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
        public static Vector3 mousePosition { get; set; }
    }

    public enum RuntimePlatform { OSXPlayer, WindowsPlayer, IPhonePlayer, Android, LinuxPlayer }

    public static class Application
    {
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    // Kept in memory for the run.
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();
        public static bool HasKey(string key) => prefs.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static void SetInt(string key, int value) { prefs[key] = value; }
        public static string GetString(string key, string defaultValue = "") => prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetString(string key, string value) { prefs[key] = value; }
        public static void DeleteAll() { prefs.Clear(); }
    }

    public class Sprite : Object { }

    public class Material : Object
    {
        public Color color = Color.white;
        public Material() { }
        public Material(Material source) { color = source.color; name = source.name; }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;

        public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera")
            .Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        internal bool Sees(Vector3 point)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (point - transform.position);
            float t = (float)Math.Tan(fieldOfView * Math.PI / 360);
            return v.z > 0 && Math.Abs(v.y) <= t * v.z && Math.Abs(v.x) <= t * v.z * Screen.width / Screen.height;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        [NonSerialized] bool own;

        // The first read gives the renderer its own copy of the shared material, as in Unity.
        public Material material
        {
            get
            {
                if (!own)
                    sharedMaterial = sharedMaterial == null ? new Material() : new Material(sharedMaterial);
                own = true;
                return sharedMaterial;
            }
            set { sharedMaterial = value; own = false; }
        }

        // True while the object's position lies in the main camera's view.
        public bool isVisible => enabled && Camera.main != null && Camera.main.Sees(transform.position);
    }

    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool mute;
        // Each clip played, for the host to read.
        [NonSerialized] public readonly List<AudioClip> played = new List<AudioClip>();
        [NonSerialized] float endsAt = -1;

        public bool isPlaying => Time.realtimeSinceStartup < endsAt;

        public void Play()
        {
            played.Add(clip);
            endsAt = Time.realtimeSinceStartup + (clip ? clip.length : 0);
        }

        public void PlayOneShot(AudioClip c) { played.Add(c); }
    }

    [Flags]
    public enum RigidbodyConstraints { None = 0, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64 }

    public enum ForceMode { Force, Impulse }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool useGravity = true;
        /// <summary>
        /// This is stored but never read in this stub. In Unity, constraints freeze the body's
        /// rotation on the flagged axes.
        /// </summary>
        public RigidbodyConstraints constraints;

        // An impulse away from the explosion point lowered by upwardsModifier, falling off with the
        // distance to nothing at the radius.
        public void AddExplosionForce(float force, Vector3 position, float radius, float upwardsModifier, ForceMode mode)
        {
            // The mode is ignored and there is no mass, so the change goes straight into velocity.
            // Unity divides by mass and, for ForceMode.Force, also scales by the physics time
            // step.
            float distance = Vector3.Distance(transform.position, position);
            if (distance < radius)
                velocity += (transform.position - (position - Vector3.up * upwardsModifier)).normalized * force * (1 - distance / radius);
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        // World bounds of the box, turned by the object's rotation.
        internal void Bounds(out Vector3 min, out Vector3 max)
        {
            Vector3 h = Vector3.Scale(size, transform.localScale) / 2;
            Quaternion q = transform.rotation;
            Vector3 a = q * new Vector3(h.x, 0, 0), b = q * new Vector3(0, h.y, 0), c = q * new Vector3(0, 0, h.z);
            Vector3 e = new Vector3(Math.Abs(a.x) + Math.Abs(b.x) + Math.Abs(c.x), Math.Abs(a.y) + Math.Abs(b.y) + Math.Abs(c.y), Math.Abs(a.z) + Math.Abs(b.z) + Math.Abs(c.z));
            Vector3 middle = transform.position + q * Vector3.Scale(center, transform.localScale);
            min = middle - e;
            max = middle + e;
        }
    }

    public class Collision
    {
        public GameObject gameObject { get; internal set; }
    }

    // Plain physics: velocities move their objects, and box colliders that start to overlap by more than
    // a small tolerance get OnCollisionEnter. No gravity and no stacking.
    public static class Physics
    {
        internal static readonly HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();
        const float tolerance = 0.01f;

        static IEnumerable<T> All<T>() => Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>();

        public static Collider[] OverlapSphere(Vector3 position, float radius) => All<BoxCollider>().Where(c => c.enabled).Where(c =>
        {
            c.Bounds(out Vector3 min, out Vector3 max);
            Vector3 nearest = new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y), Mathf.Clamp(position.z, min.z, max.z));
            return Vector3.Distance(nearest, position) <= radius;
        }).ToArray();

        internal static void Step()
        {
            // Bodies move once per rendered frame by the scaled frame time, not in fixed physics
            // steps as in Unity.
            foreach (Rigidbody rb in All<Rigidbody>().ToList())
                if (rb.velocity.magnitude > 0)
                    rb.transform.position += rb.velocity * Time.deltaTime;

            var boxes = All<BoxCollider>().Where(c => c.enabled).Select(c =>
            {
                c.Bounds(out Vector3 min, out Vector3 max);
                return (c, min, max, body: c.GetComponent<Rigidbody>() != null);
            }).ToList();
            var now = new HashSet<(Collider, Collider)>();
            var entered = new List<(Collider, Collider)>();
            for (int i = 0; i < boxes.Count; i++)
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    var a = boxes[i];
                    var b = boxes[j];
                    if ((a.body || b.body) && Overlap(a.min, a.max, b.min, b.max) && now.Add((a.c, b.c)) && !contacts.Contains((a.c, b.c)))
                        entered.Add((a.c, b.c));
                }
            contacts.Clear();
            contacts.UnionWith(now);
            foreach ((Collider a, Collider b) in entered)
            {
                // Only entry is reported. No OnCollisionStay or OnCollisionExit is sent, and the
                // Collision carries only the other object, not Unity's contacts or impulse.
                a.gameObject.SendMessage("OnCollisionEnter", new Collision { gameObject = b.gameObject });
                b.gameObject.SendMessage("OnCollisionEnter", new Collision { gameObject = a.gameObject });
            }
        }

        static bool Overlap(Vector3 amin, Vector3 amax, Vector3 bmin, Vector3 bmax) =>
            amin.x < bmax.x - tolerance && bmin.x < amax.x - tolerance &&
            amin.y < bmax.y - tolerance && bmin.y < amax.y - tolerance &&
            amin.z < bmax.z - tolerance && bmin.z < amax.z - tolerance;
    }
}
