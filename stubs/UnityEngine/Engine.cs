// Stand-in for the Unity player loop: the frame runner, messages found by name, coroutines, destroy queue,
// scene loading through builders registered by the host, Instantiate and blank placeholders for missing art.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly List<string> sceneNames = new List<string>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<Action> mainThreadQueue = new List<Action>();
        static readonly List<KeyValuePair<float, Action>> timed = new List<KeyValuePair<float, Action>>();
        static List<Component> deferred;
        static string pendingScene;
        static AsyncOperation pendingOperation;
        internal static bool buildingAsset;

        /// <summary>
        /// The game's own leaf components (labels, say) that its scenes and prefabs carry wherever a field names
        /// them; the host lists them, and they get blank placeholders as engine components do.
        /// </summary>
        public static readonly HashSet<Type> PlaceholderTypes = new HashSet<Type>();

        /// <summary>Frames run so far.</summary>
        public static int frameCount { get; private set; }

        /// <summary>Registers the code that builds a scene's objects; the order gives the scene index.</summary>
        public static void RegisterScene(string name, Action build)
        {
            if (!scenes.ContainsKey(name)) sceneNames.Add(name);
            scenes[name] = build;
        }

        /// <summary>Destroys every object and forgets the loaded scene, as a fresh start of the player.</summary>
        public static void Reset()
        {
            foreach (GameObject g in objects.ToList()) DestroyNow(g);
            objects.Clear();
            destroyQueue.Clear();
            timed.Clear();
            pendingScene = null;
            pendingOperation = null;
            Application.loadedLevelName = null;
            Application.loadedLevel = -1;
            Application.hasQuit = false;
            Time.time = 0f;
            Input.Clear();
        }

        /// <summary>Runs one frame of dt seconds of game time.</summary>
        public static void Step(float dt = 1f / 30f)
        {
            frameCount++;
            Time.deltaTime = dt;
            Time.time += dt;
            RunMainThreadQueue();
            foreach (KeyValuePair<float, Action> due in timed.Where(t => t.Key <= Time.time).ToList()) { timed.Remove(due); Guarded(due.Value); }
            foreach (MonoBehaviour mb in Behaviours().Where(b => !b.started).ToList())
                if (mb && mb.isActiveAndEnabled && !mb.started) { mb.started = true; Send(mb, "Start"); }
            // One list serves the rest of the frame: what is added later runs its first Update and its
            // coroutines' next steps in the next frame, as in Unity.
            List<MonoBehaviour> live = Behaviours().ToList();
            // Only Start and Update are sent here; Unity also calls FixedUpdate on its fixed time
            // step and LateUpdate after every Update, and this frame runner calls neither.
            foreach (MonoBehaviour mb in live)
                if (mb.started && mb && mb.isActiveAndEnabled) Send(mb, "Update");
            foreach (MonoBehaviour mb in live)
                foreach (Coroutine co in mb.coroutines.ToList())
                    if (co.lastFrame != frameCount) Advance(co);
            foreach (MonoBehaviour mb in live) mb.coroutines.RemoveAll(c => c.done);
            FlushDestroyQueue();
            if (pendingScene != null) LoadNow();
            Input.EndFrame();
        }

        /// <summary>Runs frames of a fixed step until the given game time has passed.</summary>
        public static void Run(float seconds, float dt = 1f / 30f)
        {
            for (int n = (int)Math.Ceiling(seconds / dt - 1e-3); n > 0; n--) Step(dt);
        }

        /// <summary>Runs an action at the start of the first frame after the given game time.</summary>
        internal static void After(float seconds, Action action) { timed.Add(new KeyValuePair<float, Action>(Time.time + seconds, action)); }

        /// <summary>Runs an action on the frame thread at the start of the next frame.</summary>
        public static void Post(Action action) { lock (mainThreadQueue) mainThreadQueue.Add(action); }

        static void RunMainThreadQueue()
        {
            List<Action> actions;
            lock (mainThreadQueue) { actions = mainThreadQueue.ToList(); mainThreadQueue.Clear(); }
            foreach (Action a in actions) Guarded(a);
        }

        /// <summary>Runs the game's code for a tap, a callback or a timer; an exception is logged and the frames go on, as in Unity.</summary>
        internal static void Guarded(Action action)
        {
            try { action(); }
            catch (Exception ex) { Debug.LogException(ex); }
        }

        internal static IEnumerable<GameObject> LiveObjects() { return objects.Where(g => g && !g.isAsset).ToList(); }

        static IEnumerable<MonoBehaviour> Behaviours()
        {
            return LiveObjects().SelectMany(g => g.components).OfType<MonoBehaviour>().Where(m => m && m.awoken);
        }

        internal static void Register(GameObject go) { objects.Add(go); }

        /// <summary>Sends Awake (once) and OnEnable to a component of an object that is now active.</summary>
        internal static void Activate(Component c)
        {
            if (deferred != null) { deferred.Add(c); return; }
            if (!(c is Behaviour b) || !c) return;
            if (!b.awoken) { b.awoken = true; Send(b, "Awake"); }
            if (b.enabled && b.gameObject.activeInHierarchy) Send(b, "OnEnable");
        }

        /// <summary>Calls a message method by name, private ones included; exceptions are logged, as Unity does.</summary>
        public static object Send(Component target, string name, params object[] args)
        {
            if (!(target is MonoBehaviour) || !target) return null;
            args = args ?? new object[] { null };
            MethodInfo m = FindMethod(target.GetType(), name, args.Length);
            if (m == null && args.Length == 1 && args[0] == null) { m = FindMethod(target.GetType(), name, 0); args = new object[0]; }
            if (m == null) return null;
            try
            {
                object result = m.Invoke(target, args);
                if (result is IEnumerator e) return ((MonoBehaviour)target).StartCoroutine(e);
                return result;
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); return null; }
        }

        static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            lock (methods)
            {
                if (methods.TryGetValue((type, name + argCount), out MethodInfo cached)) return cached;
                MethodInfo found = null;
                for (Type t = type; t != null && found == null; t = t.BaseType)
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(mi => mi.Name == name && mi.GetParameters().Length == argCount);
                methods[(type, name + argCount)] = found;
                return found;
            }
        }

        internal static void Advance(Coroutine co)
        {
            co.lastFrame = frameCount;
            while (!co.done)
            {
                if (!Ready(co)) return;
                co.waitFor = null;
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); co.done = true; return; }
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) co.done = true;
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested) { co.stack.Push(nested); continue; }
                if (current is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
                co.waitFor = current ?? co;
                return;
            }
        }

        static bool Ready(Coroutine co)
        {
            object w = co.waitFor;
            // A coroutine that yields WaitForEndOfFrame resumes in the next frame's coroutine
            // pass. Unity resumes it at the end of the same frame, after rendering.
            if (w == null || w == co || w is WaitForEndOfFrame) return true;
            if (w is WaitForSeconds) return Time.time >= co.resumeAt - 1e-4f;
            if (w is Coroutine other) return other.done;
            if (w is AsyncOperation op) return op.isDone;
            if (w is WWW www) return www.isDone;
            return true;
        }

        internal static void QueueDestroy(Object obj) { if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj); }

        static void FlushDestroyQueue()
        {
            List<Object> queue = destroyQueue.ToList();
            destroyQueue.Clear();
            foreach (Object o in queue) DestroyNow(o);
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                List<Transform> all = go.transform.SelfAndDescendants().ToList();
                bool live = go.activeInHierarchy && !go.isAsset;
                foreach (Transform t in all)
                    foreach (Component c in t.gameObject.components.ToList()) DestroyComponent(c, live);
                foreach (Transform t in all) { t.gameObject.destroyed = true; objects.Remove(t.gameObject); }
                go.transform.parent = null;
            }
            else if (obj is Component c && !(c is Transform))
            {
                DestroyComponent(c, c.gameObject.activeInHierarchy && !c.gameObject.isAsset);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c, bool live)
        {
            if (c is MonoBehaviour mb && mb.awoken)
            {
                mb.StopAllCoroutines();
                if (live && mb.enabled) Send(mb, "OnDisable");
                Send(mb, "OnDestroy");
            }
            c.destroyed = true;
        }

        /// <summary>Sends a message to every live behaviour, as Unity does for application events.</summary>
        public static void Broadcast(string name, params object[] args)
        {
            foreach (MonoBehaviour mb in Behaviours().ToList())
                if (mb && mb.gameObject.activeInHierarchy) Send(mb, name, args);
        }

        internal static void RequestLoad(string name, AsyncOperation op)
        {
            if (!scenes.ContainsKey(name)) { Debug.LogError("Level '" + name + "' couldn't be loaded"); return; }
            pendingScene = name;
            pendingOperation = op;
        }

        internal static string SceneName(int index) { return sceneNames[index]; }

        static void LoadNow()
        {
            string name = pendingScene;
            AsyncOperation op = pendingOperation;
            pendingScene = null;
            pendingOperation = null;
            foreach (GameObject g in objects.Where(g => g && !g.isAsset && g.transform.parent == null && !g.keepOnLoad).ToList())
                DestroyNow(g);
            bool first = Application.loadedLevelName == null;
            Application.loadedLevelName = name;
            Application.loadedLevel = sceneNames.IndexOf(name);
            Build(scenes[name]);
            if (op != null) op.isDone = true;
            if (!first) Broadcast("OnLevelWasLoaded", Application.loadedLevel);
        }

        /// <summary>
        /// Builds objects as a scene or prefab would: messages wait until the builder has set its references and
        /// the still-empty serialized engine fields have their blank placeholders.
        /// </summary>
        public static void Build(Action build)
        {
            List<Component> outer = deferred;
            deferred = new List<Component>();
            int first = objects.Count;
            try
            {
                build();
                foreach (GameObject g in objects.Skip(first).ToList())
                    foreach (Component c in g.components.ToList()) FillPlaceholders(c, new Dictionary<string, int>());
            }
            finally
            {
                List<Component> toActivate = deferred;
                deferred = outer;
                foreach (Component c in toActivate)
                    if (!c.gameObject.isAsset && c.gameObject.activeInHierarchy) Activate(c);
            }
        }

        /// <summary>
        /// Gives each serialized field that Unity would fill a value: an engine-object field a blank child
        /// of that name carrying that component, arrays of the given length (else empty), strings "".
        /// A tk2d button is a blank button: its collider and its sprite.
        /// </summary>
        public static void FillPlaceholders(Component c, IDictionary<string, int> lengths)
        {
            if (!(c is MonoBehaviour) || c.GetType().Assembly == typeof(Engine).Assembly) return;
            for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsInitOnly || f.IsNotSerialized) continue;
                    object value = f.GetValue(c);
                    Type ft = f.FieldType;
                    if (ft == typeof(string)) { if (value == null) f.SetValue(c, ""); continue; }
                    if (ft.IsArray)
                    {
                        Type et = ft.GetElementType();
                        lengths.TryGetValue(f.Name, out int n);
                        Array arr = value as Array;
                        if (arr == null || arr.Length < n)
                        {
                            Array grown = Array.CreateInstance(et, Math.Max(n, arr?.Length ?? 0));
                            arr?.CopyTo(grown, 0);
                            arr = grown;
                        }
                        for (int i = 0; i < arr.Length; i++)
                            if (arr.GetValue(i) == null || arr.GetValue(i) is Object o && !o)
                                arr.SetValue(Placeholder(c, f.Name + i, et), i);
                        f.SetValue(c, arr);
                        continue;
                    }
                    if (value is Object existing && existing) continue;
                    if (value != null && !(value is Object)) continue;
                    object made = Placeholder(c, f.Name, ft);
                    if (made != null) f.SetValue(c, made);
                }
        }

        static object Placeholder(Component owner, string name, Type type)
        {
            if (type == typeof(GameObject) || IsEngineComponent(type) || PlaceholderTypes.Contains(type))
            {
                GameObject child = new GameObject(name);
                child.isAsset = owner.gameObject.isAsset;
                child.transform.parent = owner.transform;
                if (type == typeof(GameObject)) return child;
                if (type == typeof(Transform)) return child.transform;
                Component made = child.AddComponent(type);
                FillPlaceholders(made, new Dictionary<string, int>());
                if (made is tk2dUIItem)
                {
                    child.AddComponent<BoxCollider>();
                    GameObject sprite = new GameObject("Sprite") { isAsset = child.isAsset };
                    sprite.transform.parent = child.transform;
                    sprite.AddComponent<tk2dSprite>();
                }
                return made;
            }
            if (type.IsValueType || typeof(Object).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface) return null;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (type.IsDefined(typeof(SerializableAttribute)) && type.GetConstructor(Type.EmptyTypes) != null && !typeof(Delegate).IsAssignableFrom(type))
                return Activator.CreateInstance(type);
            return null;
        }

        static bool IsEngineComponent(Type type)
        {
            return typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && type.Assembly == typeof(Engine).Assembly;
        }

        internal static Object Clone(Object original)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (!source) throw new ArgumentException("The Object you want to instantiate is null.");
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<Component> outer = deferred;
            deferred = new List<Component>();
            bool wasAsset = buildingAsset;
            buildingAsset = false;
            GameObject root;
            try { root = CloneTree(source, null, map); }
            finally { buildingAsset = wasAsset; }
            foreach (KeyValuePair<Object, Object> pair in map.ToList())
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
            List<Component> toActivate = deferred;
            deferred = outer;
            foreach (Component c in toActivate) if (c.gameObject.activeInHierarchy) Activate(c);
            return original is GameObject ? root : map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(parent == null ? src.name + "(Clone)" : src.name) { tag = src.tag };
            if (!src.activeSelf) copy.SetActive(false);
            copy.transform.parent = parent;
            copy.transform.localPosition = src.transform.localPosition;
            copy.transform.localScale = src.transform.localScale;
            // Only rotation is copied, so the clone's eulerAngles starts at zero. In Unity the
            // Euler angles follow from the rotation and carry over to the instance.
            copy.transform.rotation = src.transform.rotation;
            map[src] = copy;
            map[src.transform] = copy.transform;
            foreach (Component c in src.components.Skip(1)) map[c] = copy.AddComponent(c.GetType());
            foreach (Transform child in src.transform.children.ToList()) CloneTree(child.gameObject, copy.transform, map);
            return copy;
        }

        /// <summary>Copies what Unity serializes: every field of an engine component, the public and [SerializeField] ones of the game's.</summary>
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour fb) ((Behaviour)to).enabledRaw = fb.enabled;
            bool engine = from.GetType().Assembly == typeof(Engine).Assembly;
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && (engine || f.IsPublic && !f.IsNotSerialized || f.IsDefined(typeof(SerializeField))))
                        f.SetValue(to, Remap(f.GetValue(from), map));
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            if (value is Array arr)
            {
                Array copy = (Array)arr.Clone();
                if (copy.Rank == 1) for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType && !(value is Delegate))
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }

        /// <summary>Makes a prefab: an object outside the scene that gets no messages until it is instantiated.</summary>
        public static GameObject BuildAsset(Func<GameObject> build)
        {
            bool was = buildingAsset;
            buildingAsset = true;
            try { return build(); }
            finally { buildingAsset = was; }
        }
    }
}
