// Plain stand-in for the game engine's object model (UnityEngine): objects, game objects,
// components, behaviours, transforms, coroutines and scenes. Only what the scripts use; Host (not
// an engine member) is the frame loop that the start and the tests drive.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed, bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object o) => o == null ? destroyed : ReferenceEquals(this, o);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        public static void Destroy(Object obj, float t = 0)
        {
            if (obj != null) Host.destroys.Add((obj, Time.time + t));
        }

        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            go.transform.root.gameObject.scene = -1;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in Host.objects.ToList())
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (c is T t && !c.destroyed) return t;
            return null;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Host.Clone(original, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Host.Clone(original, position, rotation);
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal int scene;
        internal bool prefab;
        public bool activeSelf { get; internal set; } = true;
        public string tag = "Untagged";
        public int layer;
        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            components.Add(types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            components[0].gameObject = this;
            prefab = Host.MakingPrefabs;
            scene = Host.activeScene;
            if (!prefab) Host.objects.Add(this);
            foreach (Type t in types)
                if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            activeSelf = value;
            // Activation only sends Awake to behaviours that have not yet had it. This stub never
            // sends OnEnable or OnDisable, whereas Unity sends them whenever a behaviour is
            // enabled or disabled, including when its object is activated or deactivated.
            if (value && activeInHierarchy && !prefab && !Host.loading) Host.WakeHierarchy(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            if (c is Behaviour b && !prefab)
            {
                Host.behaviours.Add(b);
                if (Host.loading) Host.toWake.Add(b);
                else if (activeInHierarchy) Host.Wake(b);
            }
            return c;
        }

        public T GetComponent<T>() => (T)(object)components.FirstOrDefault(c => c is T && !c.destroyed);

        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy) return default;
            T found = GetComponent<T>();
            if (found != null) return found;
            foreach (Transform child in transform)
            {
                found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public new string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

        // Clears what a copy must not share with its original.
        internal virtual void OnCloned() { }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        internal bool awoken, started;
        internal bool Live => !destroyed && awoken && enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // This stub starts the routine and runs it to its first yield even when the game
            // object is inactive. The next Tick then ends it. Unity instead logs an error and does
            // not start a coroutine on an inactive object.
            Coroutine c = new Coroutine { owner = this };
            c.stack.Push(routine);
            Host.coroutines.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.done = true;
        }

        public static void print(object message) => Debug.Log(message);
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal float resumeAt = float.NegativeInfinity;
        internal Coroutine waitFor;
        internal bool done;

        internal void Step()
        {
            while (!done && stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                if (!top.MoveNext()) { stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                if (y is WaitForSeconds w) resumeAt = Time.time + w.seconds;
                else if (y is Coroutine c) waitFor = c;
                return;
            }
            done = true;
        }

        internal void Tick()
        {
            if (done) return;
            if (owner.destroyed || !owner.gameObject.activeInHierarchy) { done = true; return; }
            if (Time.time < resumeAt || (waitFor != null && !waitFor.done)) return;
            waitFor = null;
            Step();
        }
    }

    public class Transform : Component, IEnumerable
    {
        Vector3 lp;
        Quaternion lr = Quaternion.identity;
        Vector3 ls = Vector3.one;
        Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }
        public Vector3 lossyScale => parentTransform == null ? ls : Vector3.Scale(parentTransform.lossyScale, ls);
        public Quaternion rotation
        {
            get => parentTransform == null ? lr : parentTransform.rotation * lr;
            set => lr = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }
        public Vector3 position
        {
            get => parentTransform == null ? lp : parentTransform.TransformPoint(lp);
            set => lp = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 up => rotation * Vector3.up;
        public Transform parent { get => parentTransform; set => SetParent(value); }
        public Transform root => parentTransform == null ? this : parentTransform.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public int GetSiblingIndex() => parentTransform == null ? 0 : parentTransform.children.IndexOf(this);

        /// <summary>
        /// The point is scaled by the single lossy scale vector and then rotated. Unity uses the
        /// full local-to-world matrix, so the two can differ when a rotated child sits under a
        /// parent scaled unevenly on its axes.
        /// </summary>
        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale, v = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
        }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                ls = new Vector3(ps.x == 0 ? scale.x : scale.x / ps.x, ps.y == 0 ? scale.y : scale.y / ps.y, ps.z == 0 ? scale.z : scale.z / ps.z);
            }
            if (p != null && !p.gameObject.prefab && gameObject.activeInHierarchy && !Host.loading) Host.WakeHierarchy(gameObject);
        }

        public void SetAsFirstSibling() { if (parentTransform != null) { parentTransform.children.Remove(this); parentTransform.children.Insert(0, this); } }
        public void SetAsLastSibling() { if (parentTransform != null) { parentTransform.children.Remove(this); parentTransform.children.Add(this); } }

        public void Translate(Vector3 translation, Space relativeTo = Space.Self) =>
            position += relativeTo == Space.World ? translation : rotation * translation;

        public void Rotate(Vector3 eulers) => lr = lr * Quaternion.Euler(eulers);

        /// <summary>
        /// Enumeration walks a copy of the child list, so reparenting or destroying children inside
        /// a foreach skips none of them. Unity's transform enumerator reads the live child list by
        /// index instead.
        /// </summary>
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// Here the anchored position is just the local x and y, and anchors and pivot are ignored.
        /// In Unity it is measured from the anchors' reference point, so it can differ from the
        /// local position.
        /// </summary>
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeScale = 1;
        public static int frameCount { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    namespace SceneManagement
    {
        public enum LoadSceneMode { Single, Additive }

        public static class SceneManager
        {
            public static int sceneCount => Host.loadedScenes.Count;
            public static void LoadScene(int index, LoadSceneMode mode = LoadSceneMode.Single) => Host.pendingLoads.Add((index, mode));
        }
    }

    /// <summary>The host's side of the engine stand-in: scenes, the frame loop and input.</summary>
    public static class Host
    {
        public const float FrameTime = 1f / 60f;
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Behaviour> behaviours = new List<Behaviour>();
        internal static List<Behaviour> toWake = new List<Behaviour>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<(Object obj, float at)> destroys = new List<(Object, float)>();
        internal static List<(int index, SceneManagement.LoadSceneMode mode)> pendingLoads = new List<(int, SceneManagement.LoadSceneMode)>();
        internal static List<int> loadedScenes = new List<int>();
        internal static Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        internal static int activeScene;
        internal static bool loading;
        static Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>While set, new game objects are prefabs: they are in no scene and never wake.</summary>
        public static bool MakingPrefabs;

        public static IEnumerable<GameObject> Objects => objects.Where(o => !o.destroyed).ToList();

        public static void RegisterScene(int index, Action builder) => scenes[index] = builder;

        /// <summary>Loads a scene at once, as the device does at launch.</summary>
        public static void LoadScene(int index, SceneManagement.LoadSceneMode mode = SceneManagement.LoadSceneMode.Single)
        {
            if (mode == SceneManagement.LoadSceneMode.Single)
            {
                foreach (GameObject go in objects.ToList())
                    if (go.scene != -1 && go.transform.parent == null) DestroyNow(go);
                loadedScenes.Clear();
            }
            loadedScenes.Add(index);
            int previous = activeScene;
            activeScene = index;
            loading = true;
            try { scenes[index](); }
            finally { loading = false; }
            if (mode == SceneManagement.LoadSceneMode.Additive) activeScene = previous;
            List<Behaviour> wake = toWake.ToList();
            toWake.Clear();
            foreach (Behaviour b in wake)
                if (!b.destroyed && b.gameObject.activeInHierarchy) Wake(b);
        }

        /// <summary>Drops every object, tween, coroutine and scene, as a fresh launch would.</summary>
        public static void Reset(int seed = 0)
        {
            objects.Clear(); behaviours.Clear(); toWake.Clear(); coroutines.Clear(); destroys.Clear();
            pendingLoads.Clear(); loadedScenes.Clear(); scenes.Clear();
            Resources.assets.Clear();
            DG.Tweening.DOTween.Reset();
            PlayerPrefs.Reload();
            Input.Reset();
            GUI.labels.Clear();
            Physics2D.touching.Clear();
            Time.time = 0; Time.timeScale = 1; Time.frameCount = 0;
            Random.generator = new System.Random(seed);
            activeScene = 0;
        }

        internal static MethodInfo Message(Type type, string name)
        {
            if (messages.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name);
            return messages[(type, name)] = m;
        }

        internal static void Send(Behaviour b, string name, params object[] args)
        {
            MethodInfo m = Message(b.GetType(), name);
            if (m == null) return;
            object result = null;
            if (Guard($"{b.GetType().Name}.{name} on {b.gameObject.name}", () => result = m.Invoke(b, m.GetParameters().Length == 0 ? null : args))
                && result is IEnumerator routine && b is MonoBehaviour mb) mb.StartCoroutine(routine);
        }

        /// <summary>Runs script code; an exception is logged and the frame goes on, as in the engine.</summary>
        public static bool Guard(string where, Action action)
        {
            try { action(); return true; }
            catch (Exception e)
            {
                Console.WriteLine($"Exception in {where}: {(e is TargetInvocationException t ? t.InnerException : e)}");
                return false;
            }
        }

        internal static void Wake(Behaviour b)
        {
            if (b.awoken) return;
            b.awoken = true;
            Send(b, "Awake");
        }

        internal static void WakeHierarchy(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.components.ToList())
                if (c is Behaviour b && !b.destroyed) Wake(b);
            foreach (Transform child in go.transform) WakeHierarchy(child.gameObject);
        }

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            bool wasLoading = loading;
            loading = true;
            GameObject copy;
            try { copy = CloneHierarchy(source, map); }
            finally { loading = wasLoading; }
            foreach (Object o in map.Values)
                if (o is Component c && !(c is Transform)) Repoint(c, map);
            copy.name = source.name + "(Clone)";
            if (position.HasValue) copy.transform.position = position.Value;
            if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            foreach (Object o in map.Values) if (o is Behaviour b) toWake.Remove(b);
            if (!wasLoading) WakeHierarchy(copy);
            else foreach (Object o in map.Values) if (o is Behaviour b) toWake.Add(b);
            return map[original];
        }

        static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            bool rect = source.transform is RectTransform;
            GameObject copy = rect ? new GameObject(source.name, typeof(RectTransform)) : new GameObject(source.name);
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.activeSelf = source.activeSelf;
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            if (rect) ((RectTransform)copy.transform).anchoredPosition = ((RectTransform)source.transform).anchoredPosition;
            foreach (Component c in source.components.Skip(1))
            {
                if (c.destroyed) continue;
                // Every instance field is copied as it stands, private and non-serialized ones
                // included. Reference fields other than engine objects, arrays and generic lists
                // stay shared with the original. Unity's Instantiate copies only serialized fields
                // and leaves the others at their initial values.
                Component cc = (Component)MemberwiseCopy(c);
                cc.destroyed = false;
                cc.gameObject = copy;
                if (cc is Behaviour b) { b.awoken = false; b.started = false; if (!copy.prefab) behaviours.Add(b); }
                cc.OnCloned();
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform)
                CloneHierarchy(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        static object MemberwiseCopy(object o) => memberwiseClone.Invoke(o, null);

        // Fields that point inside the copied hierarchy are pointed at the copies; lists and arrays
        // are copied, as a deserialized copy would hold its own.
        static void Repoint(Component c, Dictionary<Object, Object> map)
        {
            for (Type t = c.GetType(); t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(c);
                    if (v is Object o && map.TryGetValue(o, out Object mapped)) f.SetValue(c, mapped);
                    else if (v is Array a && !(v is string))
                    {
                        Array na = (Array)a.Clone();
                        for (int i = 0; i < na.Length; i++)
                            if (na.GetValue(i) is Object e && map.TryGetValue(e, out Object me)) na.SetValue(me, i);
                        f.SetValue(c, na);
                    }
                    else if (v is IList list && v.GetType().IsGenericType)
                    {
                        IList nl = (IList)Activator.CreateInstance(v.GetType());
                        foreach (object e in list) nl.Add(e is Object eo && map.TryGetValue(eo, out Object me) ? me : e);
                        f.SetValue(c, nl);
                    }
                }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToList()) DestroyNow(c);
                go.destroyed = true;
                go.transform.parent?.children.Remove(go.transform);
                objects.Remove(go);
            }
            else if (obj is Component c)
            {
                if (c is Transform) { c.destroyed = true; return; }
                c.destroyed = true;
                if (c is Behaviour b)
                {
                    behaviours.Remove(b);
                    toWake.Remove(b);
                    // Only OnDestroy is sent here, with no OnDisable before it as Unity sends for
                    // an enabled behaviour on an active object.
                    if (b.awoken) Send(b, "OnDestroy");
                }
                if (!c.gameObject.destroyed) c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        /// <summary>Runs one frame of the engine at 60 frames a second.</summary>
        public static void Frame()
        {
            foreach (var load in pendingLoads.ToList()) { pendingLoads.Remove(load); LoadScene(load.index, load.mode); }

            Time.unscaledDeltaTime = FrameTime;
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.frameCount++;

            foreach (Behaviour b in behaviours.ToList())
                if (b.Live && !b.started) { b.started = true; Send(b, "Start"); }
            // FixedUpdate runs exactly once per frame here, with no fixed time step of its own.
            // Unity calls it zero or more times a frame at its fixed interval.
            Each("FixedUpdate");
            Physics2D.Step();
            Each("Update");
            foreach (Coroutine c in coroutines.ToList())
                if (!Guard("coroutine of " + c.owner.GetType().Name, c.Tick)) c.done = true;
            coroutines.RemoveAll(c => c.done);
            DG.Tweening.DOTween.Step(Time.deltaTime, Time.unscaledDeltaTime);
            foreach (GameObject go in objects.ToList())
                if (!go.destroyed && go.activeInHierarchy) foreach (TrailRenderer tr in go.components.OfType<TrailRenderer>()) tr.Tick();
            Each("LateUpdate");
            GUI.labels.Clear();
            // OnGUI is sent once per frame here. Unity calls it several times a frame, once for
            // each GUI event such as layout and repaint.
            Each("OnGUI");
            DestroyDue();
        }

        /// <summary>Carries out the destroys that are due: at the end of a frame, or of a tap between frames.</summary>
        internal static void DestroyDue()
        {
            foreach (var d in destroys.ToList())
                if (d.at <= Time.time) { destroys.Remove(d); DestroyNow(d.obj); }
        }

        static void Each(string message)
        {
            foreach (Behaviour b in behaviours.ToList())
                if (b.started && b.Live)
                {
                    if (message == "OnGUI") GUI.owner = b.gameObject.name;
                    Send(b, message);
                }
        }

        /// <summary>Runs frames for the given seconds of real time.</summary>
        public static void Run(float seconds)
        {
            for (int i = 0, n = (int)Math.Round(seconds / FrameTime); i < n; i++) Frame();
        }
    }
}
