// Stand-in for the Unity player loop: the host's side of the engine. Whoever plays the host (the example,
// a test) builds the objects a scene or prefab would give, registers prefabs, sets input and calls Step.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        internal class PendingInvoke { public MonoBehaviour owner; public string method; public float left; }
        class PendingDestroy { public Object target; public float left; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<PendingDestroy> destroys = new List<PendingDestroy>();
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static int frame;

        // Raised once a frame, after Update, with the unscaled frame time (tweens run on it).
        internal static event Action<float> LateTick;
        internal static event Action OnReset;

        // Exceptions thrown by message methods: Unity logs them and goes on with the frame.
        public static readonly List<Exception> Errors = new List<Exception>();

        public static void Reset()
        {
            foreach (GameObject go in objects) { go.destroyed = true; foreach (Component c in go.components) c.destroyed = true; }
            foreach (MonoBehaviour mb in behaviours) mb.destroyed = true;
            objects.Clear(); behaviours.Clear(); invokes.Clear(); coroutines.Clear(); destroys.Clear();
            assets.Clear(); Errors.Clear();
            Time.Reset();
            Input.Reset();
            Screen.width = 1280; Screen.height = 720;
            SceneManager.Reset();
            PlayerPrefs.DeleteAll();
            // Every reset seeds the generator with 0, so runs repeat exactly, whereas Unity starts
            // from a different seed each launch.
            Random.InitState(0);
            OnReset?.Invoke();
        }

        // An asset object: it never gets lifecycle messages. Parent children to it before adding components.
        public static GameObject Prefab(string name)
        {
            return new GameObject(name, false) { isAsset = true };
        }

        public static void Register(string path, Object asset)
        {
            if (asset is GameObject go && !go.isAsset) { objects.Remove(go); go.isAsset = true; }
            assets[path] = asset;
        }

        public static void SetMouse(Vector3 position, bool down, bool up) { Input.Set(position, down, up); }
        public static void PressKey(KeyCode key) { Input.pendingKeys.Add(key); }

        public static void Run(float seconds, float dt = 1f / 30f)
        {
            for (float t = 0; t < seconds - 1e-4f; t += dt) Step(dt);
        }

        public static void Step(float dt)
        {
            frame++;
            Time.Advance(dt);
            Input.Latch();

            // Start runs once, before a behaviour's first Update; behaviours made by a Start also start now.
            for (bool again = true; again;)
            {
                again = false;
                foreach (MonoBehaviour mb in behaviours.ToList())
                    if (!mb.started && Live(mb))
                    {
                        mb.started = again = true;
                        Send(mb, "Start");
                    }
            }
            foreach (MonoBehaviour mb in behaviours.ToList())
                if (mb.started && Live(mb)) Send(mb, "Update");

            foreach (PendingInvoke inv in invokes.ToList())
            {
                if (inv.owner.destroyed) { invokes.Remove(inv); continue; }
                inv.left -= Time.deltaTime;
                if (inv.left > 0f || !invokes.Remove(inv)) continue;
                Send(inv.owner, inv.method);
            }
            foreach (Coroutine co in coroutines.ToList())
                if (!co.done && co.frame < frame && Live(co.owner) && co.Ready(Time.deltaTime)) co.Advance();

            // Trigger entries are sent here, after Update, Invoke and coroutines. In Unity,
            // OnTriggerEnter comes from the physics step, which runs before Update.
            Physics.CheckTriggers();
            LateTick?.Invoke(dt);

            foreach (PendingDestroy d in destroys.ToList())
            {
                d.left -= Time.deltaTime;
                if (d.left <= 0f && destroys.Remove(d)) DestroyNow(d.target);
            }
            SceneManager.EndOfFrame();
            Input.Clear();
        }

        static bool Live(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.enabled && mb.awoken && mb.gameObject.InScene && mb.gameObject.activeInHierarchy;
        }

        internal static IEnumerable<T> AllComponents<T>()
        {
            return objects.Where(g => g.InScene).SelectMany(g => g.components.OfType<T>()).ToList();
        }

        internal static void Report(Object owner, string what, Exception e)
        {
            if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
            Errors.Add(e);
            Console.Error.WriteLine("Exception in " + owner?.GetType().Name + "." + what + ": " + e.GetType().Name + ": " + e.Message
                + " " + e.StackTrace?.Split('\n').FirstOrDefault()?.Trim());
        }

        // The runtime class's own method of that name (any access, no parameters) hides the base's.
        static MethodInfo Find(Type type, string name, Type arg)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 0 || (arg != null && ps.Length == 1 && ps[0].ParameterType.IsAssignableFrom(arg))) return m;
                }
            return null;
        }

        internal static bool Send(MonoBehaviour mb, string name, object arg = null, bool withArg = false)
        {
            MethodInfo m;
            var key = (mb.GetType(), withArg ? name + "(" + arg?.GetType() : name);
            if (!methods.TryGetValue(key, out m)) methods[key] = m = Find(mb.GetType(), name, withArg ? arg?.GetType() ?? typeof(object) : null);
            if (m == null) return false;
            try { m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (Exception e) { Report(mb, name, e); }
            return true;
        }

        internal static void SendMessage(GameObject go, string name, object arg, bool withArg)
        {
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>()) Send(mb, name, arg, withArg);
        }

        // Called after activeSelf or the parent changed: Awake/OnEnable or OnDisable down the hierarchy.
        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActive || !go.InScene) return;
            Walk(go.transform, now, true);
        }

        // The object that was switched is walked even when its own activeSelf is now false (OnDisable).
        static void Walk(Transform t, bool activate, bool root = false)
        {
            if (!root && !t.gameObject.activeSelf) return;
            foreach (MonoBehaviour mb in t.gameObject.GetComponents<MonoBehaviour>())
                if (activate) mb.Activate(); else mb.Deactivate();
            foreach (Transform c in t.children.ToList()) Walk(c, activate);
        }

        internal static void UseRectTransform(GameObject go)
        {
            Transform old = go.transform;
            var rt = new RectTransform { go = go, localPosition = old.localPosition, localRotation = old.localRotation, localScale = old.localScale };
            rt.parentT = old.parentT;
            if (!(old.parentT is null)) old.parentT.children[old.parentT.children.IndexOf(old)] = rt;
            foreach (Transform c in old.children) { c.parentT = rt; rt.children.Add(c); }
            go.components[0] = rt;
        }

        internal static void QueueDestroy(Object obj, float t)
        {
            if (obj is null || obj.destroyed || !(obj is GameObject || obj is Component)) return;
            destroys.Add(new PendingDestroy { target = obj, left = t });
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour mb) Remove(mb);
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                return;
            }
            // Unlike Unity, which refuses to destroy a Transform component and logs an error, a
            // Transform reaching this point takes its whole GameObject and children down with it.
            GameObject go = obj as GameObject ?? ((Component)obj).gameObject;
            go.transform.parentT?.children.Remove(go.transform);
            go.transform.parentT = null;
            Tear(go);
        }

        static void Tear(GameObject go)
        {
            foreach (Component c in go.components.ToList())
            {
                if (c is MonoBehaviour mb) Remove(mb);
                c.destroyed = true;
            }
            go.destroyed = true;
            objects.Remove(go);
            foreach (Transform child in go.transform.children.ToList()) Tear(child.gameObject);
        }

        static void Remove(MonoBehaviour mb)
        {
            if (mb.onEnabled) { mb.onEnabled = false; Send(mb, "OnDisable"); }
            if (mb.awoken) Send(mb, "OnDestroy");
            behaviours.Remove(mb);
            invokes.RemoveAll(i => i.owner == (object)mb);
            coroutines.RemoveAll(co => co.owner == (object)mb);
        }

        internal static void DestroyScene()
        {
            foreach (GameObject go in objects.Where(g => g.transform.parentT is null && !g.dontDestroy && !g.isAsset).ToList())
                DestroyNow(go);
            destroys.RemoveAll(d => d.target.destroyed);
        }

        // Instantiate: clones the hierarchy with its components, then places it, then wakes it up.
        internal static Object Clone(Object original, Transform parent, bool worldPose, Tuple<Vector3, Quaternion> pose)
        {
            GameObject src = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(src, map);
            Func<Object, Object> remap = o => o is null ? null : map.TryGetValue(o, out Object r) ? r : o;
            foreach (KeyValuePair<Object, Object> pair in map.ToList())
                if (pair.Key is Component sc) ((Component)pair.Value).CopyFrom(sc, remap);
            copy.name = src.name + "(Clone)";

            Transform t = copy.transform;
            if (!(parent is null)) { t.parentT = parent; parent.children.Add(t); }
            if (worldPose) { t.position = pose.Item1; t.rotation = pose.Item2; }

            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Value is GameObject g) objects.Add(g);
                else if (pair.Value is MonoBehaviour mb) behaviours.Add(mb);
            if (copy.InScene && copy.activeInHierarchy) Walk(t, true);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, false) { tag = src.tag, layer = src.layer };
            if (!src.activeSelf) go.SetActive(false);
            if (src.transform is RectTransform) UseRectTransform(go);
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (Component c in src.components.Skip(1))
            {
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.go = go;
                go.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in src.transform.children)
            {
                GameObject cg = CloneTree(child.gameObject, map);
                cg.transform.parentT = go.transform;
                go.transform.children.Add(cg.transform);
            }
            return go;
        }
    }

    /// <summary>
    /// Only two key codes exist, and Escape is 1 here where Unity's is 27, so casting a key code to
    /// or from int does not match Unity.
    /// </summary>
    public enum KeyCode { None, Escape }

    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float dt)
        {
            // Unity caps deltaTime by Time.maximumDeltaTime; here whatever dt the host passes is
            // used as is, only scaled by timeScale.
            deltaTime = dt * timeScale;
            time += deltaTime;
        }

        internal static void Reset() { deltaTime = time = 0f; timeScale = 1f; }
    }

    public static class Input
    {
        static bool pendingDown, pendingUp, down, up;
        internal static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }
        /// <summary>
        /// Only button 0 is ever reported; buttons 1 and 2 always give false, unlike Unity.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }

        internal static void Set(Vector3 position, bool isDown, bool isUp) { mousePosition = position; pendingDown |= isDown; pendingUp |= isUp; }

        internal static void Latch()
        {
            down = pendingDown; up = pendingUp; pendingDown = pendingUp = false;
            keys.UnionWith(pendingKeys); pendingKeys.Clear();
        }

        internal static void Clear() { down = up = false; keys.Clear(); }
        internal static void Reset() { Clear(); pendingDown = pendingUp = false; pendingKeys.Clear(); mousePosition = Vector3.zero; }
    }

    public static class Screen
    {
        /// <summary>
        /// The size stays 1280 by 720 unless the host sets it, while Unity reports the real window
        /// size.
        /// </summary>
        public static int width { get; internal set; } = 1280;
        public static int height { get; internal set; } = 720;
    }

    public static class Resources
    {
        // A path nobody registered gives a blank placeholder (missing art), the same one each time.
        public static Object Load(string path)
        {
            // Unity gives null for a path with no asset. Here the first such call creates a
            // GameObject asset named after the text following the last '/' and keeps it, so
            // Load<T> for a type a GameObject is not still gives null.
            if (!Host.assets.TryGetValue(path, out Object asset))
                Host.assets[path] = asset = Host.Prefab(path.Substring(path.LastIndexOf('/') + 1));
            return asset;
        }

        public static T Load<T>(string path) where T : Object { return Load(path) as T; }
    }

    public class AsyncOperation : YieldInstruction
    {
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
    }

    /// <summary>
    /// Only the one-type constructor exists; Unity's attribute also takes two or three types.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type type;
        public RequireComponent(Type requiredComponent) { type = requiredComponent; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public abstract class PropertyAttribute : Attribute { }

    /// <summary>
    /// These attributes drop their arguments, while Unity's keep them as the header text, the
    /// tooltip text, and the min and max.
    /// </summary>
    public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    public class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
    public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public class SceneManager
    {
        static string active = "";
        static string pending;
        static AsyncOperation pendingOp;

        // Raised after a scene load, so the host can build that scene's objects.
        public static event Action<Scene> sceneLoaded;

        public static Scene GetActiveScene() { return new Scene { name = active }; }
        public static void LoadScene(string sceneName) { pending = sceneName; }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            pendingOp = new AsyncOperation();
            pending = null;
            asyncName = sceneName;
            return pendingOp;
        }

        static string asyncName;

        // Loads report progress over a few frames up to 0.9, then the scene is switched and the load is done.
        internal static void EndOfFrame()
        {
            if (pendingOp != null)
            {
                pendingOp.progress = Math.Min(0.9f, pendingOp.progress + 0.3f);
                if (pendingOp.progress >= 0.9f && pending == null) { pending = asyncName; pendingOp.isDone = true; pendingOp.progress = 1f; pendingOp = null; }
            }
            if (pending == null) return;
            string name = pending;
            pending = null;
            Host.DestroyScene();
            active = name;
            sceneLoaded?.Invoke(GetActiveScene());
        }

        internal static void Reset() { active = ""; pending = null; pendingOp = null; sceneLoaded = null; }
    }
}
