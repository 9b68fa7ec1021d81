// Stand-in for Unity's UnityEngine (engine): the host-side engine (not Unity's API) that owns the scene objects,
// sends the messages (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, OnMouse*) and runs the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum PointerEventKind
    {
        Click,
        Enter,
        Exit,
        Down,
        Up
    }

    public static class Engine
    {
        private static readonly List<GameObject> gameObjects = new List<GameObject>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<(Object obj, double due)> pendingDestroys = new List<(Object, double)>();
        private static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();
        private static readonly HashSet<GameObject> pointerOver = new HashSet<GameObject>();
        private static readonly EngineSynchronizationContext context = new EngineSynchronizationContext();
        private static GameObject mouseOver;
        private static GameObject mouseDownOn;
        private static string persistentDataPath;

        /// <summary>Every Debug.Log* and logged exception, also written to the Console.</summary>
        public static readonly List<(LogType type, string message)> Logs = new List<(LogType type, string message)>();

        /// <summary>Raised once per Step, after Start calls and mouse messages, before Update.</summary>
        public static event Action Frame;

        public static bool QuitRequested { get; internal set; }

        public static string PersistentDataPath
        {
            get
            {
                if (persistentDataPath == null)
                {
                    string env = Environment.GetEnvironmentVariable("HOLO_DATA_PATH");
                    persistentDataPath = string.IsNullOrEmpty(env) ? Path.Combine(Path.GetTempPath(), "holodrill-data") : env;
                }
                return persistentDataPath;
            }
            set => persistentDataPath = value;
        }

        public static SynchronizationContext Context => context;

        // ------------------------------------------------------------------ frame loop

        /// <summary>Runs exactly one frame.</summary>
        public static void Step(float deltaTime = 1f / 60f)
        {
            SynchronizationContext.SetSynchronizationContext(context);
            Time.Advance(deltaTime);
            Input.NextFrame();

            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (!mb.m_Destroyed && mb.m_Awoken && !mb.m_Started && mb.m_Enabled && mb.m_GameObject.IsLive)
                {
                    mb.m_Started = true;
                    CallMessage(mb, "Start");
                }
            }

            SendMouseMessages();

            Action frame = Frame;
            if (frame != null)
            {
                foreach (Action handler in frame.GetInvocationList())
                {
                    try
                    {
                        handler();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }

            context.Drain();

            // Each step sends only Start, the OnMouse messages, Update and LateUpdate, with
            // coroutines resumed between the last two; unlike Unity's player loop, there is no
            // FixedUpdate, OnGUI or rendering callback.
            SendToRunning("Update");
            RunCoroutines();
            SendToRunning("LateUpdate");
            ProcessDestroys();
            behaviours.RemoveAll(b => b.m_Destroyed);
        }

        /// <summary>Steps until `seconds` of (unscaled) engine time have passed.</summary>
        public static void Run(float seconds, float deltaTime = 1f / 60f)
        {
            int steps = (int)Math.Ceiling(seconds / deltaTime - 1e-4);
            for (int i = 0; i < steps; i++) Step(deltaTime);
        }

        /// <summary>Steps until done() holds (true) or maxSeconds have passed (false).</summary>
        public static bool RunUntil(Func<bool> done, float maxSeconds = 30f, float deltaTime = 1f / 60f)
        {
            if (done()) return true;
            int steps = (int)Math.Ceiling(maxSeconds / deltaTime - 1e-4);
            for (int i = 0; i < steps; i++)
            {
                Step(deltaTime);
                if (done()) return true;
            }
            return false;
        }

        /// <summary>"Unloads the scene": every scene object is destroyed and the engine state is cleared (Frame subscribers kept).</summary>
        public static void ResetScene()
        {
            SynchronizationContext.SetSynchronizationContext(context);
            // sceneUnloaded is raised here before any scene object is destroyed, whereas Unity
            // raises it once the scene has been unloaded.
            SceneManager.RaiseSceneUnloaded(SceneManager.GetActiveScene());
            foreach (GameObject go in gameObjects.ToArray())
            {
                // Every live root is destroyed, including objects marked DontDestroyOnLoad, which
                // Unity would keep across a scene change.
                if (!go.m_Destroyed && go.m_Transform.m_Parent == null) DestroyNow(go);
            }
            gameObjects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            pendingDestroys.Clear();
            resources.Clear();
            pointerOver.Clear();
            mouseOver = null;
            mouseDownOn = null;
            context.Clear();
            EventSystem.s_Systems.Clear();
            Input.Reset();
            Time.Reset();
            QuitRequested = false;
            Logs.Clear();
        }

        // ------------------------------------------------------------------ host input

        public static void SetKey(KeyCode key, bool held) => Input.SetHeld(key, held);

        public static void SetMouseButton(int button, bool held) => Input.SetHeld(KeyCode.Mouse0 + button, held);

        public static void SetMousePosition(Vector3 screenPosition) => Input.mousePosition = screenPosition;

        /// <summary>Delivers a UI pointer event to every active and enabled handler component on target.</summary>
        public static void Pointer(GameObject target, PointerEventKind kind,
            PointerEventData.InputButton button = PointerEventData.InputButton.Left)
        {
            if (target == null) return;
            var data = new PointerEventData(EventSystem.current)
            {
                button = button,
                position = Input.mousePosition
            };
            switch (kind)
            {
                case PointerEventKind.Enter:
                    data.pointerEnter = target;
                    if (target.activeInHierarchy) pointerOver.Add(target);
                    break;
                case PointerEventKind.Exit:
                    pointerOver.Remove(target);
                    break;
                case PointerEventKind.Down:
                    data.pointerPress = target;
                    data.pressPosition = data.position;
                    data.eligibleForClick = true;
                    break;
                case PointerEventKind.Up:
                    data.pointerPress = target;
                    break;
                case PointerEventKind.Click:
                    data.pointerPress = target;
                    // clickCount is fixed at 1, so repeated clicks are never counted up into a
                    // double click as Unity's input module does.
                    data.clickCount = 1;
                    data.eligibleForClick = true;
                    break;
            }
            foreach (Component c in target.m_Components.ToArray())
            {
                if (c.m_Destroyed || (c is Behaviour b && !b.isActiveAndEnabled)) continue;
                try
                {
                    switch (kind)
                    {
                        case PointerEventKind.Click: (c as IPointerClickHandler)?.OnPointerClick(data); break;
                        case PointerEventKind.Enter: (c as IPointerEnterHandler)?.OnPointerEnter(data); break;
                        case PointerEventKind.Exit: (c as IPointerExitHandler)?.OnPointerExit(data); break;
                        case PointerEventKind.Down: (c as IPointerDownHandler)?.OnPointerDown(data); break;
                        case PointerEventKind.Up: (c as IPointerUpHandler)?.OnPointerUp(data); break;
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        /// <summary>
        /// This is driven only by the Enter and Exit events the host sent through Pointer, not by a
        /// raycast against the UI as in Unity, and objects that became inactive or were destroyed
        /// are dropped first.
        /// </summary>
        internal static bool IsPointerOverUI()
        {
            pointerOver.RemoveWhere(go => go == null || !go.activeInHierarchy);
            return pointerOver.Count > 0;
        }

        // ------------------------------------------------------------------ assets

        public static void RegisterResource(string path, Object asset) => resources[path] = asset;

        internal static Object LoadResource(string path) => path != null && resources.TryGetValue(path, out Object o) && o ? o : null;

        /// <summary>Takes the tree out of the scene: a prefab (no messages, not found by Find*); Instantiate copies it in.</summary>
        public static void MakeAsset(GameObject go)
        {
            if (go == null) return;
            if (go.m_Transform.m_Parent != null) go.m_Transform.Reparent(null);
            if (go.IsLive) LiveChanged(go, false);
            MarkAsset(go.m_Transform, true);
        }

        internal static void MarkAsset(Transform t, bool asset)
        {
            t.m_GameObject.m_IsAsset = asset;
            foreach (Transform child in t.m_Children) MarkAsset(child, asset);
        }

        // ------------------------------------------------------------------ registry

        internal static void RegisterGameObject(GameObject go) => gameObjects.Add(go);

        internal static void RegisterBehaviour(MonoBehaviour mb) => behaviours.Add(mb);

        internal static IEnumerable<GameObject> LiveGameObjects()
        {
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (go.IsLive) yield return go;
            }
        }

        internal static List<GameObject> SceneRoots(bool dontDestroyOnLoad)
        {
            var roots = new List<GameObject>();
            foreach (GameObject go in gameObjects)
            {
                if (!go.m_Destroyed && !go.m_IsAsset && go.m_Transform.m_Parent == null && go.m_DontDestroyOnLoad == dontDestroyOnLoad)
                {
                    roots.Add(go);
                }
            }
            return roots;
        }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (!go.IsLive) continue;
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                    continue;
                }
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
                }
            }
        }

        /// <summary>GameObject.Find: a name, or a "a/b" path matched against the end of the object's path ("/a/b" from a root).</summary>
        internal static GameObject FindGameObject(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool fromRoot = name.StartsWith("/");
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in LiveGameObjects())
            {
                Transform t = go.m_Transform;
                bool match = true;
                for (int i = parts.Length - 1; i >= 0; i--)
                {
                    if (t == null || t.name != parts[i])
                    {
                        match = false;
                        break;
                    }
                    t = t.m_Parent;
                }
                if (match && (!fromRoot || t == null)) return go;
            }
            return null;
        }

        // ------------------------------------------------------------------ messages and activation

        private static MethodInfo FindMessage(Type type, string name)
        {
            if (messageCache.TryGetValue((type, name), out MethodInfo cached)) return cached;
            MethodInfo found = null;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == 0 && !m.IsGenericMethodDefinition && !m.IsAbstract)
                    {
                        found = m;
                        break;
                    }
                }
            }
            messageCache[(type, name)] = found;
            return found;
        }

        /// <summary>Calls the named parameterless method if the object has one; exceptions are logged. IEnumerator results run as coroutines.</summary>
        internal static bool CallMessage(Object target, string name)
        {
            MethodInfo m = FindMessage(target.GetType(), name);
            if (m == null) return false;
            try
            {
                object result = m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
                if (result is IEnumerator routine && target is MonoBehaviour mb) StartCoroutine(mb, routine);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return true;
        }

        private static void SendToRunning(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (!mb.m_Destroyed && mb.m_Started && mb.m_Enabled && mb.m_GameObject.IsLive) CallMessage(mb, message);
            }
        }

        /// <summary>Awake (once) and OnEnable (if enabled) for a behaviour whose object is live.</summary>
        internal static void Awaken(MonoBehaviour mb)
        {
            if (mb.m_Destroyed || !mb.m_GameObject.IsLive) return;
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                CallMessage(mb, "Awake");
            }
            if (mb.m_Enabled && !mb.m_EnableCalled && !mb.m_Destroyed && mb.m_GameObject.IsLive)
            {
                mb.m_EnableCalled = true;
                CallMessage(mb, "OnEnable");
            }
        }

        private static void Disable(MonoBehaviour mb)
        {
            if (!mb.m_EnableCalled) return;
            mb.m_EnableCalled = false;
            CallMessage(mb, "OnDisable");
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || mb.m_Destroyed || mb.m_GameObject == null || !mb.m_GameObject.IsLive) return;
            if (mb.m_Enabled) Awaken(mb);
            else Disable(mb);
        }

        /// <summary>The subtree of go becomes live (Awake/OnEnable) or stops being live (OnDisable, coroutines stopped).</summary>
        internal static void LiveChanged(GameObject go, bool live)
        {
            var objects = new List<GameObject>();
            CollectLive(go, objects);
            foreach (GameObject o in objects)
            {
                foreach (Component c in o.m_Components.ToArray())
                {
                    if (!(c is MonoBehaviour mb)) continue;
                    if (live)
                    {
                        Awaken(mb);
                    }
                    else
                    {
                        Disable(mb);
                        StopAllCoroutines(mb);
                    }
                }
            }
        }

        private static void CollectLive(GameObject go, List<GameObject> list)
        {
            if (!go.IsLive) return;
            list.Add(go);
            foreach (Transform child in go.m_Transform.m_Children) CollectLive(child.m_GameObject, list);
        }

        // ------------------------------------------------------------------ destruction

        internal static void ScheduleDestroy(Object obj, float t)
        {
            foreach ((Object o, double _) in pendingDestroys)
            {
                if (ReferenceEquals(o, obj)) return;
            }
            pendingDestroys.Add((obj, Time.s_Time + Math.Max(0f, t)));
        }

        private static void ProcessDestroys()
        {
            foreach ((Object obj, double due) entry in pendingDestroys.ToArray())
            {
                if (entry.due > Time.s_Time + 1e-6) continue;
                pendingDestroys.Remove(entry);
                DestroyNow(entry.obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            switch (obj)
            {
                case GameObject go:
                    if (go.IsLive) LiveChanged(go, false);
                    var all = new List<GameObject>();
                    CollectAll(go, all);
                    foreach (GameObject o in all)
                    {
                        foreach (Component c in o.m_Components.ToArray())
                        {
                            if (c is MonoBehaviour mb)
                            {
                                StopAllCoroutines(mb);
                                if (mb.m_Awoken && !mb.m_Destroyed) CallMessage(mb, "OnDestroy");
                            }
                        }
                    }
                    foreach (GameObject o in all)
                    {
                        foreach (Component c in o.m_Components) c.m_Destroyed = true;
                        o.m_Destroyed = true;
                        gameObjects.Remove(o);
                    }
                    go.m_Transform.Reparent(null);
                    break;
                case Transform t:
                    Debug.LogError("Destroying the transform component is not allowed; destroy the GameObject " + t.name + " instead.");
                    break;
                case Component c:
                    if (c is MonoBehaviour m)
                    {
                        if (c.m_GameObject.IsLive) Disable(m);
                        StopAllCoroutines(m);
                        if (m.m_Awoken) CallMessage(m, "OnDestroy");
                    }
                    c.m_Destroyed = true;
                    c.m_GameObject.m_Components.Remove(c);
                    break;
                case ScriptableObject so:
                    CallMessage(so, "OnDisable");
                    CallMessage(so, "OnDestroy");
                    so.m_Destroyed = true;
                    break;
                default:
                    obj.m_Destroyed = true;
                    break;
            }
        }

        private static void CollectAll(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform child in go.m_Transform.m_Children) CollectAll(child.m_GameObject, list);
        }

        // ------------------------------------------------------------------ coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                Debug.LogError("StartCoroutine: routine is null");
                return null;
            }
            if (owner.m_Destroyed || !owner.m_GameObject.IsLive)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(owner, routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine co)
        {
            if (co != null) co.Finish();
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.m_Owner == owner && co.m_Routine == routine) co.Finish();
            }
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.m_Owner == owner) co.Finish();
            }
        }

        private static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.m_Done) continue;
                if (co.m_Owner.m_Destroyed || !co.m_Owner.m_GameObject.IsLive)
                {
                    co.Finish();
                    continue;
                }
                if (co.IsReady()) Advance(co);
            }
            coroutines.RemoveAll(c => c.m_Done);
        }

        /// <summary>Runs the coroutine until its next real wait.</summary>
        private static void Advance(Coroutine co)
        {
            co.ClearWait();
            while (!co.m_Done)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.Finish();
                    return;
                }
                if (co.m_Done) return;
                if (!moved)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0) co.Finish();
                    continue;
                }
                object yielded = top.Current;
                switch (yielded)
                {
                    case null:
                        co.WaitFrame();
                        return;
                    case WaitForSeconds w:
                        co.WaitFrame();
                        co.m_ResumeTime = Time.s_Time + w.m_Seconds;
                        return;
                    case Coroutine other:
                        if (other.m_Done) continue;
                        co.m_WaitFor = other;
                        return;
                    case IEnumerator nested:
                        co.m_Stack.Push(nested);
                        continue;
                    default:
                        PropertyInfo isDone = yielded.GetType().GetProperty("isDone", typeof(bool));
                        if (isDone != null)
                        {
                            if ((bool)isDone.GetValue(yielded)) continue;
                            co.m_WaitDone = () => (bool)isDone.GetValue(yielded);
                            return;
                        }
                        co.WaitFrame();
                        return;
                }
            }
        }

        // ------------------------------------------------------------------ mouse messages

        private static void SendMouseMessages()
        {
            GameObject hit = null;
            Camera cam = Camera.main;
            // Only Camera.main is raycast from, whereas Unity's OnMouse handling checks each
            // enabled camera.
            if (cam != null && Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out RaycastHit info, cam.farClipPlane, Physics.DefaultRaycastLayers))
            {
                hit = info.collider.gameObject;
            }
            if (hit != mouseOver)
            {
                GameObject old = mouseOver;
                mouseOver = hit;
                if (old != null) SendMouse(old, "OnMouseExit");
                if (hit != null) SendMouse(hit, "OnMouseEnter");
            }
            if (mouseOver != null) SendMouse(mouseOver, "OnMouseOver");
            if (Input.GetMouseButtonDown(0) && mouseOver != null)
            {
                mouseDownOn = mouseOver;
                SendMouse(mouseDownOn, "OnMouseDown");
            }
            else if (Input.GetMouseButton(0) && mouseDownOn != null)
            {
                SendMouse(mouseDownOn, "OnMouseDrag");
            }
            if (Input.GetMouseButtonUp(0) && mouseDownOn != null)
            {
                GameObject pressed = mouseDownOn;
                mouseDownOn = null;
                SendMouse(pressed, "OnMouseUp");
                if (pressed == mouseOver) SendMouse(pressed, "OnMouseUpAsButton");
            }
        }

        private static void SendMouse(GameObject go, string message)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.m_Destroyed) CallMessage(mb, message);
            }
        }

        // ------------------------------------------------------------------ main-thread synchronization context

        private sealed class EngineSynchronizationContext : SynchronizationContext
        {
            private readonly Queue<(SendOrPostCallback callback, object state)> queue = new Queue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state)
            {
                lock (queue) queue.Enqueue((d, state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                Run(d, state);
            }

            public override SynchronizationContext CreateCopy() => this;

            /// <summary>Runs the callbacks posted before this call; those they post run in the next Step.</summary>
            internal void Drain()
            {
                int count;
                lock (queue) count = queue.Count;
                for (int i = 0; i < count; i++)
                {
                    (SendOrPostCallback callback, object state) item;
                    lock (queue)
                    {
                        if (queue.Count == 0) return;
                        item = queue.Dequeue();
                    }
                    Run(item.callback, item.state);
                }
            }

            internal void Clear()
            {
                lock (queue) queue.Clear();
            }

            private static void Run(SendOrPostCallback d, object state)
            {
                try
                {
                    d(state);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
