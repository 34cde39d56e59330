// Stand-in for the Unity engine: objects, components, the hierarchy, the frame loop (Awake, Start,
// Update, coroutines, Invoke timers, tweens, end-of-frame destroys) and, on the host side, Engine,
// which runs frames and passes on a user's taps, keys and typing, and prints the screen's texts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }
        public static implicit operator bool(Object o) => o != null && !o.destroyed;
        public override string ToString() => name;

        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Copy(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Copy(original, parent);
        public static void Destroy(Object o) { if (o) Engine.destroyQueue.Add(o); }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool m_Active = true;
        public GameObject(string name = "GameObject")
        {
            this.name = name;
            // A new GameObject gets a RectTransform here, while in Unity a new GameObject gets a
            // plain Transform.
            AddComponent<RectTransform>();
            Engine.roots.Add(this);
        }
        internal GameObject(string name, bool noTransform) { this.name = name; Engine.roots.Add(this); }
        public GameObject gameObject => this;
        public RectTransform transform => (RectTransform)components[0];
        public bool activeSelf => m_Active;
        public bool activeInHierarchy => m_Active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            m_Active = value;
            // Activating calls only Awake, and only on components not yet awoken; unlike Unity,
            // this stub never calls OnEnable or OnDisable.
            if (value) Engine.AwakeTree(this);
            else Engine.StopCoroutines();
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        internal Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            if (activeInHierarchy) Engine.AwakeComponent(c);
            return c;
        }
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        /// <summary>
        /// Inactive children are searched too, unlike Unity, whose GetComponentInChildren skips
        /// inactive objects unless includeInactive is true.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            var own = GetComponent<T>();
            if (own != null) return own;
            foreach (var child in transform.children)
            {
                var found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool m_Enabled = true;
        /// <summary>
        /// Setting enabled only stores the flag; Unity also calls OnEnable or OnDisable when it
        /// changes.
        /// </summary>
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    public class Coroutine
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal object waiting;
        internal float resumeAt;
        internal int frame;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine { owner = this };
            co.stack.Push(routine);
            Engine.coroutines.Add(co);
            Engine.Step(co);
            return co;
        }
        public void StopCoroutine(Coroutine routine) => Engine.coroutines.Remove(routine);
        public void Invoke(string methodName, float time) => Engine.timers.Add((this, methodName, Time.time + time));
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform mParent;
        internal readonly List<Transform> children = new List<Transform>();
        [SerializeField] private Vector3 m_LocalPosition;
        [SerializeField] private Vector3 m_LocalScale = Vector3.one;
        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
        public Transform parent => mParent;
        public Vector3 position
        {
            // Parent positions are simply added, ignoring the parents' localScale, whereas Unity
            // also applies each parent's rotation and scale.
            get => mParent == null ? m_LocalPosition : mParent.position + m_LocalPosition;
            set => m_LocalPosition = mParent == null ? value : value - mParent.position;
        }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            var world = position;
            if (mParent != null) mParent.children.Remove(this); else Engine.roots.Remove(gameObject);
            mParent = p;
            if (p != null) p.children.Add(this); else Engine.roots.Add(gameObject);
            if (worldPositionStays) position = world;
            if (gameObject.activeInHierarchy) Engine.AwakeTree(gameObject);
        }
    }

    public class RectTransform : Transform
    {
        [SerializeField] private Vector2 m_SizeDelta = new Vector2(100, 100);
        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
    }

    public class YieldInstruction { }
    public class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public class AsyncOperation : YieldInstruction { public virtual bool isDone { get; internal set; } }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public enum KeyCode { None, Escape }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed sizes, unlike Unity, which reports the real screen or window size.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    public static class Application
    {
        /// <summary>
        /// Starts at 30 and is never read, since Engine.Tick takes each frame's time from its
        /// caller; Unity's default is -1.
        /// </summary>
        public static int targetFrameRate { get; set; } = 30;
        /// <summary>
        /// Quit only sets QuitRequested and logs, and OpenURL only logs; Unity closes the player
        /// and opens the address in a browser.
        /// </summary>
        public static void Quit() { Engine.QuitRequested = true; Debug.Log("Application.Quit"); }
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL " + url);
    }

    public static class GUIUtility
    {
        /// <summary>
        /// A plain string held in this process, unlike Unity, which reads and writes the system
        /// clipboard.
        /// </summary>
        public static string systemCopyBuffer { get; set; } = "";
    }

    public static class Debug
    {
        /// <summary>
        /// Messages print only while Engine.Verbose is true, and the context is ignored; Unity
        /// always logs them.
        /// </summary>
        public static void Log(object message, Object context = null) { if (Engine.Verbose) Console.WriteLine(message); }
        public static void LogError(object message, Object context = null) { if (Engine.Verbose) Console.WriteLine("ERROR " + message); }
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();
        internal static void Load()
        {
            values.Clear();
            if (Engine.PrefsFile != null && System.IO.File.Exists(Engine.PrefsFile))
                foreach (var line in System.IO.File.ReadAllLines(Engine.PrefsFile))
                {
                    var at = line.IndexOf('=');
                    if (at > 0) values[line.Substring(0, at)] = line.Substring(at + 1);
                }
        }
        static void Save()
        {
            // Each SetString, SetInt and DeleteKey rewrites PrefsFile at once, while Unity writes
            // preferences on PlayerPrefs.Save or on quitting.
            if (Engine.PrefsFile != null) System.IO.File.WriteAllLines(Engine.PrefsFile, values.Select(kv => kv.Key + "=" + kv.Value));
        }
        public static bool HasKey(string key) => values.ContainsKey(key);
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out var v) ? v : defaultValue;
        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) && int.TryParse(v, out var i) ? i : defaultValue;
        public static void SetString(string key, string value) { values[key] = value; Save(); }
        public static void SetInt(string key, int value) => SetString(key, value.ToString());
        public static void DeleteKey(string key) { values.Remove(key); Save(); }
    }

    /// <summary>The host side: what the Player and the tests call to run frames and pass on input.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour owner, string method, float at)> timers = new List<(MonoBehaviour, string, float)>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<Action> posted = new List<Action>();
        public static bool QuitRequested { get; set; }
        public static bool Verbose { get; set; } = true;
        public static string PrefsFile { get; set; }
        public static int Frame { get; private set; }

        /// <summary>Clears the scene, the timers, the input and the prefs (read again from PrefsFile).</summary>
        public static void Reset()
        {
            roots.Clear(); coroutines.Clear(); timers.Clear(); destroyQueue.Clear(); DG.Tweening.DOTween.tweens.Clear();
            lock (posted) posted.Clear();
            Input.down.Clear();
            QuitRequested = false; Time.time = 0; Frame = 0;
            PlayerPrefs.Load();
        }

        /// <summary>Runs an action inside the next frame; callable from any thread.</summary>
        public static void Post(Action action) { lock (posted) posted.Add(action); }

        public static void Tick(float deltaTime)
        {
            Frame++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            List<Action> actions;
            lock (posted) { actions = posted.ToList(); posted.Clear(); }
            foreach (var a in actions) a();
            var live = Behaviours().ToList();
            foreach (var b in live.Where(b => !b.started && b.isActiveAndEnabled)) { b.started = true; Call(b, "Start"); }
            // Only Awake, Start, Update and Invoke targets are ever called in this stub; Unity
            // also sends LateUpdate, FixedUpdate, OnDestroy and other messages.
            foreach (var b in live.Where(b => b.started && b.isActiveAndEnabled)) Call(b, "Update");
            foreach (var t in timers.Where(t => t.at <= Time.time).ToList())
            {
                timers.Remove(t);
                if (t.owner) Call(t.owner, t.method);
            }
            foreach (var co in coroutines.ToList())
            {
                if (!coroutines.Contains(co) || co.frame >= Frame) continue;
                if (co.waiting is WaitForSeconds && Time.time < co.resumeAt) continue;
                if (co.waiting is AsyncOperation op && !op.isDone) continue;
                Step(co);
            }
            DG.Tweening.DOTween.Update(deltaTime);
            foreach (var o in destroyQueue.ToList()) Kill(o);
            destroyQueue.Clear();
            Input.down.Clear();
        }

        /// <summary>Taps the active button or toggle at PATH; false when there is none or it can't be tapped.</summary>
        public static bool Tap(string path)
        {
            var go = Find(path);
            var selectable = go?.GetComponent<UI.Selectable>();
            if (selectable == null || !selectable.IsInteractable()) return false;
            if (selectable is UI.Button button) button.onClick.Invoke();
            else if (selectable is UI.Toggle toggle) toggle.isOn = toggle.group != null || !toggle.isOn;
            return true;
        }

        public static bool Type(string path, string text)
        {
            var field = Find(path)?.GetComponent<UI.InputField>();
            if (field == null || !field.IsInteractable()) return false;
            field.text = text;
            return true;
        }

        /// <summary>The key counts as pressed during the next frame.</summary>
        public static void Press(KeyCode key) => Input.down.Add(key);

        /// <summary>The renderer's stand-in: each active Text, with its path.</summary>
        public static string Show()
        {
            var sb = new StringBuilder();
            foreach (var (go, path) in Walk())
                foreach (var text in go.components.OfType<UI.Text>())
                    if (text.enabled && !string.IsNullOrEmpty(text.text)) sb.AppendLine(path + ": " + text.text);
            return sb.ToString();
        }

        /// <summary>The first active object whose path ends with PATH; "name[k]" picks the k-th of same-named siblings.</summary>
        public static GameObject Find(string path)
        {
            foreach (var (go, full) in Walk())
                if (full == path || full.EndsWith("/" + path)) return go;
            return null;
        }

        static IEnumerable<(GameObject, string)> Walk()
        {
            foreach (var root in roots.ToList())
                foreach (var item in Walk(root, root.name)) yield return item;
        }

        static IEnumerable<(GameObject, string)> Walk(GameObject go, string path)
        {
            if (!go.activeSelf || go.destroyed) yield break;
            yield return (go, path);
            var kids = go.transform.children.ToList();
            foreach (var child in kids)
            {
                var name = child.gameObject.name;
                var same = kids.Where(k => k.gameObject.name == name).ToList();
                var label = same.Count > 1 ? name + "[" + same.IndexOf(child) + "]" : name;
                foreach (var item in Walk(child.gameObject, path + "/" + label)) yield return item;
            }
        }

        static IEnumerable<MonoBehaviour> Behaviours()
        {
            foreach (var (go, _) in Walk())
                foreach (var b in go.components.OfType<MonoBehaviour>()) yield return b;
        }

        internal static void AwakeTree(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (var c in go.components.ToList()) AwakeComponent(c);
            foreach (var child in go.transform.children.ToList()) AwakeTree(child.gameObject);
        }

        internal static void AwakeComponent(Component c)
        {
            if (c is MonoBehaviour b && !b.awoken && b.gameObject.activeInHierarchy)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
        }

        internal static void StopCoroutines()
        {
            coroutines.RemoveAll(co => !co.owner.gameObject.activeInHierarchy);
        }

        internal static void Step(Coroutine co)
        {
            co.frame = Frame;
            while (co.stack.Count > 0)
            {
                var top = co.stack.Peek();
                if (!top.MoveNext()) { co.stack.Pop(); continue; }
                if (top.Current is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.waiting = top.Current;
                if (co.waiting is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
                return;
            }
            coroutines.Remove(co);
        }

        static readonly Dictionary<(System.Type, string), MethodInfo> methods = new Dictionary<(System.Type, string), MethodInfo>();

        internal static void Call(MonoBehaviour b, string name)
        {
            var key = (b.GetType(), name);
            if (!methods.TryGetValue(key, out var m))
            {
                for (var t = b.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
                methods[key] = m;
            }
            m?.Invoke(b, null);
        }

        static void Kill(Object o)
        {
            if (o is GameObject go)
            {
                foreach (var child in go.transform.children.ToList()) Kill(child.gameObject);
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform); else roots.Remove(go);
                foreach (var c in go.components) c.destroyed = true;
            }
            else if (o is Component c) c.gameObject.components.Remove(c);
            o.destroyed = true;
            coroutines.RemoveAll(co => !co.owner);
        }

        /// <summary>Instantiate: copies the hierarchy and its components' serialized fields, pointing
        /// references into the copied hierarchy at the copies; events start with no listeners.</summary>
        internal static Object Copy(Object original, Transform parent)
        {
            var source = original is Component oc ? oc.gameObject : (GameObject)original;
            var map = new Dictionary<Object, Object>();
            var copy = Clone(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component from)
                    for (var t = from.GetType(); t != typeof(Object); t = t.BaseType)
                        foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                            if (f.IsPublic || f.IsDefined(typeof(SerializeField)))
                                f.SetValue(pair.Value, Remap(f.GetValue(from), map));
            copy.transform.SetParent(parent, false);
            return original is Component ? map[original] : copy;
        }

        static GameObject Clone(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, true);
            map[source] = go;
            foreach (var c in source.components)
            {
                var cc = (Component)Activator.CreateInstance(c.GetType());
                cc.gameObject = go;
                go.components.Add(cc);
                map[c] = cc;
            }
            go.m_Active = source.m_Active;
            foreach (var child in source.transform.children)
            {
                var cg = Clone(child.gameObject, map);
                roots.Remove(cg);
                cg.transform.mParent = go.transform;
                go.transform.children.Add(cg.transform);
            }
            return go;
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            // Each event is replaced by a new empty instance, so even listeners set up in the
            // Inspector are dropped; Unity's Instantiate keeps those persistent listeners.
            if (value is Events.UnityEventBase) return Activator.CreateInstance(value.GetType());
            if (value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            if (value is IList list && value.GetType().IsGenericType && typeof(Object).IsAssignableFrom(value.GetType().GetGenericArguments()[0]))
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list) copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }
    }
}
