// Stand-in for the Unity engine, not the engine itself: objects, components, scripts and the frame loop,
// with only what the game scripts and the example call. Engine holds what the host (the example or a
// test) needs: loading a scene, making a prefab, stepping a frame and resetting between runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
        internal bool destroyed;

        // A destroyed object compares equal to null and converts to false, as in Unity.
        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => (!a || !b) ? !a && !b : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static void Destroy(Object o) { Engine.doomed.Add(o); }

        /// <summary>
        /// Only a GameObject can be passed here. A component as the original fails the cast,
        /// whereas Unity clones that component's object and returns the matching component of the
        /// copy.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject go = Engine.Clone((GameObject)(Object)original);
            go.transform.position = position;
            go.transform.rotation = rotation;
            return (T)(Object)go;
        }

        public static Object FindObjectOfType(Type t) =>
            Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).FirstOrDefault(t.IsInstanceOfType);
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool inScene, active = true;
        public string tag { get; set; } = "Untagged";
        public Transform transform { get; private set; }

        public GameObject(string name = "GameObject", params Type[] types) : this(name, types.Contains(typeof(RectTransform)))
        {
            inScene = true;
            Engine.objects.Add(this);
            foreach (Type t in types.Where(t => t != typeof(RectTransform)))
                AddComponent(t);
        }

        internal GameObject(string name, bool rect)
        {
            this.name = name;
            transform = (Transform)Attach(rect ? new RectTransform() : new Transform());
        }

        internal Component Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// This only sets the flag. Unlike Unity, switching an object on sends no OnEnable and no
        /// Awake, so a script whose object was inactive at load or when it was added is never
        /// awoken.
        /// </summary>
        public void SetActive(bool value) { active = value; }

        public Component AddComponent(Type t)
        {
            Component c = Attach((Component)Activator.CreateInstance(t, true));
            if (inScene && !Engine.loading && activeInHierarchy)
                Engine.Awake(c);
            return c;
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        // Calls the named method on every script of the object, as the engine's messages do.
        public void SendMessage(string methodName, object value = null)
        {
            foreach (MonoBehaviour m in components.OfType<MonoBehaviour>().ToList())
                m.Call(methodName, value);
        }

        /// <summary>
        /// A tag that was never defined gives an empty array in this stub, while Unity throws for
        /// it.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Engine.objects.Where(o => o.tag == tag && o.activeInHierarchy).ToArray();
        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
    }

    public class Component : Object
    {
        [field: NonSerialized] public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// This is a plain field here, so changing it sends no OnEnable or OnDisable, unlike Unity.
        /// </summary>
        public bool enabled = true;
    }

    public enum Space { World, Self }

    public class Transform : Component
    {
        [NonSerialized] Transform parentT;
        [NonSerialized] internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get => parentT;
            set { parentT?.children.Remove(this); parentT = value; value?.children.Add(this); }
        }

        // The parent's scale does not reach its children's positions here.
        public Vector3 position
        {
            get => parentT == null ? localPosition : parentT.position + parentT.rotation * localPosition;
            set => localPosition = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * (value - parentT.position);
        }

        public Quaternion rotation
        {
            get => parentT == null ? localRotation : parentT.rotation * localRotation;
            set => localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }

        /// <summary>
        /// This can only be set in this stub. Unity's Transform also reads eulerAngles back.
        /// </summary>
        public Vector3 eulerAngles { set { rotation = Quaternion.Euler(value); } }
        public Vector3 right => rotation * Vector3.right;

        public void Translate(Vector3 translation, Space relativeTo = Space.Self)
        {
            position += relativeTo == Space.Self ? rotation * translation : translation;
        }

        /// <summary>
        /// This matches a direct child's name only. Unity's Find also takes a path of names joined
        /// by slashes.
        /// </summary>
        public Transform Find(string n) => children.FirstOrDefault(c => c.gameObject.name == n);
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        // The pivot is the centre.
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForSecondsRealtime : YieldInstruction
    {
        internal float seconds;
        public WaitForSecondsRealtime(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal object wait;
        internal int frame;
        internal float until, untilReal;

        internal bool Ready() => wait switch
        {
            Coroutine c => c.done,
            WaitForSeconds _ => Time.time >= until,
            WaitForSecondsRealtime _ => Time.realtimeSinceStartup >= untilReal,
            _ => Time.frameCount > frame,
        };

        internal void Advance()
        {
            if (!routine.MoveNext()) { done = true; return; }
            wait = routine.Current;
            frame = Time.frameCount;
            if (wait is WaitForSeconds w) until = Time.time + w.seconds;
            if (wait is WaitForSecondsRealtime r) untilReal = Time.realtimeSinceStartup + r.seconds;
            if (wait is IEnumerator nested) wait = owner.StartCoroutine(nested);
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = this, routine = routine };
            Engine.coroutines.Add(c);
            c.Advance();
            return c;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in Engine.coroutines.Where(c => c.owner == this))
                c.done = true;
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.invokes.Add(new Engine.Invoke { owner = this, method = methodName, next = Time.time + time, rate = repeatRate });
        }

        public void CancelInvoke(string methodName)
        {
            foreach (Engine.Invoke i in Engine.invokes.Where(i => i.owner == this && i.method == methodName))
                i.cancelled = true;
        }

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal void Call(string name, object arg = null)
        {
            if (!methods.TryGetValue((GetType(), name), out MethodInfo m))
            {
                m = null;
                for (Type t = GetType(); m == null && t != null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
                methods[(GetType(), name)] = m;
            }
            if (m == null)
                return;
            try
            {
                // A message such as Start that returns IEnumerator is invoked, but its enumerator
                // is dropped, so its body never runs. Unity starts such a message as a coroutine.
                m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                // The script's exception leaves the frame here and skips the rest of it. Unity
                // logs it and goes on with the next script.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }

    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invoke> invokes = new List<Invoke>();
        internal static readonly List<Object> doomed = new List<Object>();
        internal static bool loading;

        internal class Invoke
        {
            public MonoBehaviour owner;
            public string method;
            public float next, rate;
            public bool cancelled;
        }

        /// <summary>Empties the scene and sets time, input, screen and saved preferences back to a first start.</summary>
        public static void Reset()
        {
            objects.Clear();
            coroutines.Clear();
            invokes.Clear();
            doomed.Clear();
            Physics.contacts.Clear();
            Time.Reset();
            PlayerPrefs.DeleteAll();
            Input.touches = new Touch[0];
            Input.mousePosition = Vector3.zero;
            Screen.width = 1080;
            Screen.height = 1920;
            Application.platform = RuntimePlatform.Android;
        }

        /// <summary>Builds a scene as the engine loads one: every object first, then Awake on each script.</summary>
        public static void Load(Action build)
        {
            loading = true;
            try { build(); }
            finally { loading = false; }
            foreach (Component c in objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).ToList())
                Awake(c);
        }

        /// <summary>Takes an object and its children out of the scene, to be cloned by Instantiate.</summary>
        public static GameObject Prefab(GameObject go)
        {
            go.inScene = false;
            objects.Remove(go);
            foreach (Transform child in go.transform.children)
                Prefab(child.gameObject);
            return go;
        }

        internal static void Awake(Component c)
        {
            if (c is MonoBehaviour m && !m.awoken)
            {
                m.awoken = true;
                m.Call("Awake");
            }
        }

        internal static GameObject Clone(GameObject original)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(original, null, map);
            foreach (KeyValuePair<Object, Object> pair in map.Where(p => p.Key is Component))
                for (Type t = pair.Key.GetType(); t != typeof(Object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // As in Unity, a script's private fields are not copied.
                        if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || (pair.Key is MonoBehaviour && !f.IsPublic))
                            continue;
                        object value = f.GetValue(pair.Key);
                        f.SetValue(pair.Value, value is Object o && map.TryGetValue(o, out Object mapped) ? mapped : value);
                    }
            if (!loading)
                foreach (Component c in map.Values.OfType<Component>().Where(c => c.gameObject.activeInHierarchy).ToList())
                    Awake(c);
            return copy;
        }

        static GameObject CloneTree(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            // The copy keeps the original's name, while Unity adds "(Clone)" to the name of the
            // instantiated root.
            GameObject go = new GameObject(original.name, original.transform is RectTransform) { tag = original.tag, active = original.active, inScene = true };
            objects.Add(go);
            map[original] = go;
            map[original.transform] = go.transform;
            go.transform.parent = parent;
            foreach (Component c in original.components.Where(c => !(c is Transform)))
                map[c] = go.Attach((Component)Activator.CreateInstance(c.GetType(), true));
            foreach (Transform child in original.transform.children)
                CloneTree(child.gameObject, go.transform, map);
            return go;
        }

        /// <summary>One frame: Start, Update, coroutines, invokes, physics, LateUpdate, then the pending destroys.</summary>
        public static void Frame(float seconds = 1 / 60f)
        {
            Time.Advance(seconds);
            List<MonoBehaviour> scripts = Scripts();
            foreach (MonoBehaviour m in scripts.Where(m => !m.started))
            {
                m.started = true;
                m.Call("Start");
            }
            foreach (MonoBehaviour m in scripts.Where(Live))
                m.Call("Update");
            foreach (Coroutine c in coroutines.ToList())
                if (!c.done && Live(c.owner) && c.Ready())
                    c.Advance();
            coroutines.RemoveAll(c => c.done || !Live(c.owner));
            foreach (Invoke i in invokes.ToList())
                if (!i.cancelled && Live(i.owner) && i.next <= Time.time)
                {
                    i.next += i.rate;
                    i.owner.Call(i.method);
                }
            invokes.RemoveAll(i => i.cancelled || !i.owner);
            Physics.Step();
            foreach (MonoBehaviour m in Scripts().Where(m => m.started))
                m.Call("LateUpdate");
            foreach (Object o in doomed.ToList())
                Kill(o);
            doomed.Clear();
        }

        static List<MonoBehaviour> Scripts() => objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<MonoBehaviour>().Where(Live).ToList();

        static bool Live(MonoBehaviour m) => m && m.enabled && m.gameObject.activeInHierarchy;

        static void Kill(Object o)
        {
            if (o is Component c)
            {
                c.gameObject.components.Remove(c);
                c.destroyed = true;
                return;
            }
            GameObject go = (GameObject)o;
            foreach (Transform child in go.transform.children.ToList())
                Kill(child.gameObject);
            go.transform.parent = null;
            // No OnDestroy is sent to the object's scripts here, unlike Unity.
            go.destroyed = true;
            go.components.ForEach(x => x.destroyed = true);
            objects.Remove(go);
        }
    }
}
