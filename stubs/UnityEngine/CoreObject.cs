// Stand-in for UnityEngine's object model: Object, Component, Behaviour, MonoBehaviour and GameObject,
// with Unity's null semantics, lifecycle messages found by name, Invoke, coroutines, SendMessage and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        [NonSerialized] internal readonly int id = ++nextId;
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string ownName;

        public string name
        {
            get { return this is Component c && !(c.gameObject is null) ? c.gameObject.name : ownName; }
            set { if (this is Component c && !(c.gameObject is null)) c.gameObject.name = value; else ownName = value; }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null, bn = b is null;
            if (an && bn) return true;
            if (bn) return a.destroyed;
            if (an) return b.destroyed;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return this == other as Object && (other is Object || other is null); }
        public override int GetHashCode() { return id; }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static void Destroy(Object obj) { Host.QueueDestroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { Host.QueueDestroy(obj, t); }
        public static void DestroyObject(Object obj) { Host.QueueDestroy(obj, 0f); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (!(go is null)) go.transform.Root.gameObject.dontDestroy = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in Host.objects)
                if (go.InScene && go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (c is T t) return t;
            return null;
        }

        public static Object Instantiate(Object original) { return Host.Clone(original, null, false, null); }
        public static Object Instantiate(Object original, Transform parent) { return Host.Clone(original, parent, false, null); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Host.Clone(original, null, false, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Host.Clone(original, parent, false, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Host.Clone(original, null, true, Tuple.Create(position, rotation));
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Host.Clone(original, parent, true, Tuple.Create(position, rotation));
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public Component GetComponent(string type) { return go.GetComponent(type); }
        public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }

        // Includes this object; inactive children are left out, as in Unity.
        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            Collect(transform, found);
            return found.ToArray();
        }

        static void Collect<T>(Transform t, List<T> found)
        {
            if (!t.gameObject.activeInHierarchy) return;
            foreach (Component c in t.gameObject.components) if (c is T x) found.Add(x);
            for (int i = 0; i < t.childCount; i++) Collect(t.GetChild(i), found);
        }

        // Called on a fresh clone by Instantiate. Fields of the game's scripts are copied when Unity would
        // serialize them (public or [SerializeField]); fields of the stand-ins' own types are all copied.
        // Lists, arrays and [Serializable] classes are copied deeply; references into the cloned hierarchy
        // go through remap.
        protected internal virtual void CopyFrom(Component source, Func<Object, Object> remap)
        {
            Assembly stubs = typeof(Object).Assembly;
            for (Type t = GetType(); t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (t.Assembly != stubs && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (!Serializable(f.FieldType)) continue;
                    f.SetValue(this, DeepCopy(f.GetValue(source), remap));
                }
        }

        static bool Serializable(Type t)
        {
            if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return t.IsClass && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly;
        }

        internal static object DeepCopy(object v, Func<Object, Object> remap)
        {
            // A null array, list or [Serializable] class value stays null in the clone, while
            // Unity's serializer gives the clone an empty collection or a new instance.
            if (v == null) return null;
            if (v is Object o) return remap(o);
            Type t = v.GetType();
            if (t.IsValueType || v is string) return v;
            if (v is Array a)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(DeepCopy(a.GetValue(i), remap), i);
                return copy;
            }
            if (v is IList list)
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object e in list) copy.Add(DeepCopy(e, remap));
                return copy;
            }
            // Every field of a nested object is copied here, private and [NonSerialized] ones
            // included, whereas Unity copies only the fields it serializes.
            object obj = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(obj, DeepCopy(f.GetValue(v), remap));
            return obj;
        }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (this is MonoBehaviour mb && go.activeInHierarchy && go.InScene)
                {
                    if (value) mb.Activate(); else mb.Deactivate();
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started, onEnabled;

        public void Invoke(string methodName, float time) { Host.invokes.Add(new Host.PendingInvoke { owner = this, method = methodName, left = time }); }
        public void CancelInvoke(string methodName) { Host.invokes.RemoveAll(i => i.owner == (object)this && i.method == methodName); }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine { owner = this, routine = routine };
            Host.coroutines.Add(co);
            co.Advance();
            return co;
        }

        // Awake the first time, then OnEnable; used when the object becomes active in a scene.
        internal void Activate()
        {
            if (!awoken) { awoken = true; Host.Send(this, "Awake"); }
            if (enabled && !onEnabled && !destroyed && go.activeInHierarchy) { onEnabled = true; Host.Send(this, "OnEnable"); }
        }

        internal void Deactivate()
        {
            if (onEnabled) { onEnabled = false; Host.Send(this, "OnDisable"); }
            // This drops every coroutine of the behaviour, also when only enabled is set false;
            // Unity stops coroutines when the object is deactivated or destroyed, but not when the
            // behaviour is just disabled.
            Host.coroutines.RemoveAll(c => c.owner == (object)this);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isAsset, dontDestroy;
        bool selfActive = true;

        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool register)
        {
            this.name = name;
            var t = new Transform();
            t.go = this;
            components.Add(t);
            if (register) Host.objects.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public bool activeSelf { get { return selfActive; } }
        public bool activeInHierarchy { get { return selfActive && (transform.parent is null || transform.parent.gameObject.activeInHierarchy); } }
        internal bool InScene { get { return !destroyed && !transform.Root.gameObject.isAsset; } }

        public void SetActive(bool value)
        {
            if (selfActive == value) return;
            bool was = activeInHierarchy;
            selfActive = value;
            Host.ActiveChanged(this, was);
        }

        public bool CompareTag(string t) { return tag == t; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes<RequireComponent>(true))
                if (r.type == typeof(RectTransform)) { if (!(transform is RectTransform)) Host.UseRectTransform(this); }
                else if (GetComponent(r.type) is null) AddComponent(r.type);
            if (type == typeof(RectTransform)) { Host.UseRectTransform(this); return transform; }
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour mb)
            {
                Host.behaviours.Add(mb);
                if (InScene && activeInHierarchy) mb.Activate();
            }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T t) return t;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in components)
                for (Type t = c.GetType(); t != null; t = t.BaseType) if (t.Name == type) return c;
            return null;
        }

        internal IEnumerable<T> GetComponents<T>() { return components.OfType<T>().ToList(); }

        public void SendMessage(string methodName) { Host.SendMessage(this, methodName, null, false); }
        public void SendMessage(string methodName, object value) { Host.SendMessage(this, methodName, value, true); }

        /// <summary>
        /// Matches the whole name only, whereas Unity's Find reads a name containing '/' as a path
        /// through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) { return Host.objects.FirstOrDefault(g => g.InScene && g.activeInHierarchy && g.name == name); }
        /// <summary>
        /// An undefined tag gives null here, where Unity throws because the tag is not in its tag
        /// list.
        /// </summary>
        public static GameObject FindWithTag(string tag) { return Host.objects.FirstOrDefault(g => g.InScene && g.activeInHierarchy && g.tag == tag); }
        public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
        public static GameObject[] FindGameObjectsWithTag(string tag) { return Host.objects.Where(g => g.InScene && g.activeInHierarchy && g.tag == tag).ToArray(); }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal float wait;
        internal object waitOn;
        internal bool done;
        internal int frame;

        // Runs the routine to its next yield and records what it waits for.
        internal void Advance()
        {
            bool more;
            frame = Host.frame;
            try { more = routine.MoveNext(); }
            catch (Exception e) { Host.Report(owner, "coroutine", e); more = false; }
            if (!more) { done = true; Host.coroutines.Remove(this); return; }
            object y = routine.Current;
            wait = y is WaitForSeconds w ? w.seconds : 0f;
            waitOn = y is AsyncOperation || y is Coroutine ? y : null;
        }

        internal bool Ready(float dt)
        {
            if (waitOn is AsyncOperation op) return op.isDone;
            if (waitOn is Coroutine c) return c.done;
            wait -= dt;
            return wait <= 0f;
        }
    }
}
