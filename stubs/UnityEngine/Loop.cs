// Stand-in for the Unity engine (UnityEngine): the player loop (Engine), messages, coroutines, Time, Input, GUILayout and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal enum Msg
    {
        Awake, OnEnable, Start, Update, FixedUpdate, LateUpdate, OnDisable, OnDestroy, OnGUI,
        OnApplicationFocus, OnTriggerEnter, OnTriggerExit, OnCollisionEnter
    }

    public static class Engine
    {
        public static Action<string> Output = Console.WriteLine;
        public static float fixedStep = 1f / 60f;

        internal static readonly List<Transform> s_Roots = new List<Transform>();
        internal static readonly List<Component> s_Components = new List<Component>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Collider> s_Colliders = new List<Collider>();
        internal static readonly List<Camera> s_Cameras = new List<Camera>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static readonly List<AsyncOperation> s_Loads = new List<AsyncOperation>();
        internal static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        static readonly List<KeyValuePair<Object, double>> s_Destroys = new List<KeyValuePair<Object, double>>();
        static readonly Dictionary<Type, MethodInfo[]> s_Methods = new Dictionary<Type, MethodInfo[]>();
        static readonly HashSet<MethodInfo> s_NoArgs = new HashSet<MethodInfo>();
        static readonly string[] s_MsgNames = Enum.GetNames(typeof(Msg));
        internal static bool s_Building;
        static bool s_Dirty;

        public static void Step(float dt)
        {
            Time.s_Frame++;
            Time.s_Time += dt;
            Time.s_Delta = dt;
            for (int i = 0; i < s_Loads.Count; i++)
            {
                AsyncOperation op = s_Loads[i];
                if (op.m_Progress < 0.9f) op.m_Progress = Math.Min(0.9f, op.m_Progress + 0.3f);
                else if (op.allowSceneActivation)
                {
                    s_Loads.RemoveAt(i--);
                    LoadScene(op.m_Scene);
                    op.m_Progress = 1f;
                    op.m_Done = true;
                }
            }
            RunStarts();
            // FixedUpdate runs exactly once per Step, whatever dt is, and Time.deltaTime inside it
            // is dt. Unity runs FixedUpdate zero or more times per frame, once per fixed timestep
            // that fits the elapsed time, and reports fixedDeltaTime there.
            Phase(Msg.FixedUpdate);
            Physics.Simulate();
            RunStarts();
            Phase(Msg.Update);
            int count = s_Coroutines.Count;
            for (int i = 0; i < count && i < s_Coroutines.Count; i++)
            {
                Coroutine c = s_Coroutines[i];
                if (!c.m_Done && c.Ready()) c.Advance();
            }
            Phase(Msg.LateUpdate);
            GUILayout.BeginPass();
            // OnGUI is sent once per Step. Unity calls it at least twice per frame, for a Layout
            // and a Repaint event, plus once for each input event. A button handler here therefore
            // runs in only one pass.
            Phase(Msg.OnGUI);
            GUILayout.EndPass();
            for (int i = 0; i < s_Destroys.Count; i++)
            {
                if (s_Destroys[i].Value > Time.s_Time + 1e-6) continue;
                Object obj = s_Destroys[i].Key;
                s_Destroys.RemoveAt(i--);
                DestroyNow(obj, true);
            }
            Input.EndFrame();
            s_Coroutines.RemoveAll(c => c.m_Done);
            if (s_Dirty) Compact();
        }

        public static void Run(float seconds)
        {
            double end = Time.s_Time + seconds - 1e-6;
            while (Time.s_Time < end) Step(fixedStep);
        }

        public static void Reset()
        {
            foreach (Transform root in s_Roots.ToArray()) DestroyGameObject(root.m_GameObject, false);
            s_Roots.Clear();
            s_Components.Clear();
            s_Behaviours.Clear();
            s_Colliders.Clear();
            s_Cameras.Clear();
            s_Coroutines.Clear();
            s_Loads.Clear();
            s_Destroys.Clear();
            s_Building = false;
            s_Dirty = false;
            Time.s_Time = 0;
            Time.s_Delta = 0f;
            Time.s_Frame = 0;
            Input.Clear();
            GUILayout.Clear();
            Physics.Clear();
            EventSystems.EventSystem.pointerOverUI = false;
            Application.s_CameraGranted = false;
        }

        public static void SendFocus(bool focus)
        {
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
                if (b.isActiveAndEnabled) Send(b, Msg.OnApplicationFocus, focus);
        }

        public static T Prefab<T>(T obj) where T : Object
        {
            GameObject go = obj as GameObject ?? (obj as Component).m_GameObject;
            go.m_Prefab = true;
            RefreshTree(go);
            return obj;
        }

        public static List<GameObject> SceneObjects(bool includeInactive)
        {
            List<GameObject> list = new List<GameObject>();
            foreach (Transform root in s_Roots)
                if (!root.m_GameObject.m_Prefab) Walk(root.m_GameObject, list, includeInactive);
            return list;
        }

        static void Walk(GameObject go, List<GameObject> list, bool includeInactive)
        {
            if (go.m_Destroyed || (!includeInactive && !go.activeInHierarchy)) return;
            list.Add(go);
            foreach (Transform child in go.m_Transform.m_Children) Walk(child.m_GameObject, list, includeInactive);
        }

        internal static void Print(object message)
        {
            Action<string> output = Output;
            if (output != null) output(message == null ? "Null" : message.ToString());
        }

        internal static void LogException(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Print(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        // ---- registration and lifecycle ----

        internal static void Register(GameObject go, Component c)
        {
            c.m_GameObject = go;
            go.m_Components.Add(c);
            s_Components.Add(c);
            if (c is MonoBehaviour mb) s_Behaviours.Add(mb);
            else if (c is Collider col) s_Colliders.Add(col);
            else if (c is Camera cam) s_Cameras.Add(cam);
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            Register(go, c);
            if (c is Behaviour b) Refresh(b);
            return c;
        }

        // Brings a behaviour's Awake/OnEnable/OnDisable state in line with its object's activity and its enabled flag.
        internal static void Refresh(Behaviour b)
        {
            GameObject go = b.m_GameObject;
            if (s_Building || b.m_Destroyed || (object)go == null) return;
            if (!go.activeInHierarchy)
            {
                if (b.m_EnableCalled)
                {
                    b.m_EnableCalled = false;
                    b.EngineDisable();
                }
                if (b is MonoBehaviour mb) mb.StopAllCoroutines();
                return;
            }
            if (!b.m_Awake)
            {
                b.m_Awake = true;
                b.EngineAwake();
                if (b.m_Destroyed || !go.activeInHierarchy) return;
            }
            if (b.enabled && !b.m_EnableCalled)
            {
                b.m_EnableCalled = true;
                b.EngineEnable();
            }
            else if (!b.enabled && b.m_EnableCalled)
            {
                b.m_EnableCalled = false;
                b.EngineDisable();
            }
        }

        internal static void RefreshTree(GameObject go)
        {
            if (s_Building || go.m_Destroyed) return;
            foreach (Component c in go.m_Components.ToArray())
                if (c is Behaviour b) Refresh(b);
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                RefreshTree(child.m_GameObject);
        }

        static void RefreshAll()
        {
            foreach (Component c in s_Components.ToArray())
                if (c is Behaviour b) Refresh(b);
        }

        static void RunStarts()
        {
            for (int i = 0; i < s_Behaviours.Count; i++)
            {
                MonoBehaviour b = s_Behaviours[i];
                if (b.m_Started || !b.isActiveAndEnabled) continue;
                b.m_Started = true;
                Send(b, Msg.Start);
            }
        }

        static void Phase(Msg msg)
        {
            int count = s_Behaviours.Count;
            for (int i = 0; i < count && i < s_Behaviours.Count; i++)
            {
                MonoBehaviour b = s_Behaviours[i];
                if (b.m_Started && b.isActiveAndEnabled) Send(b, msg);
            }
        }

        // Calls the most-derived method of that name (public, protected or private), if the script has one.
        internal static void Send(MonoBehaviour target, Msg msg, object arg = null)
        {
            MethodInfo method = Methods(target.GetType())[(int)msg];
            if (method == null) return;
            try
            {
                object result = method.Invoke(target, (int)msg < (int)Msg.OnApplicationFocus || s_NoArgs.Contains(method) ? null : new[] { arg });
                if (msg == Msg.Start && result is IEnumerator routine) target.StartCoroutine(routine);
            }
            catch (Exception e)
            {
                LogException(e);
            }
        }

        static MethodInfo[] Methods(Type type)
        {
            MethodInfo[] methods;
            if (s_Methods.TryGetValue(type, out methods)) return methods;
            methods = new MethodInfo[s_MsgNames.Length];
            for (int m = 0; m < s_MsgNames.Length; m++)
                for (Type t = type; t != typeof(MonoBehaviour) && methods[m] == null; t = t.BaseType)
                    foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (mi.Name == s_MsgNames[m] && mi.GetParameters().Length <= 1 && !mi.IsGenericMethod)
                        {
                            methods[m] = mi;
                            if (mi.GetParameters().Length == 0) s_NoArgs.Add(mi);
                            break;
                        }
            s_Methods[type] = methods;
            return methods;
        }

        // ---- destruction ----

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (Object.IsNull(obj)) return;
            s_Destroys.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + t));
        }

        internal static void DestroyNow(Object obj, bool messages)
        {
            if (Object.IsNull(obj)) return;
            if (obj is GameObject go) DestroyGameObject(go, messages);
            else if (obj is Transform) Print("Can't destroy Transform component of '" + obj.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead. Destroying the transform component is not allowed.");
            else if (obj is Component c)
            {
                if (c is Behaviour b && messages)
                {
                    if (b.m_EnableCalled)
                    {
                        b.m_EnableCalled = false;
                        b.EngineDisable();
                    }
                    if (b.m_Awake) b.EngineDestroy();
                }
                if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                c.m_Destroyed = true;
                c.m_GameObject.m_Components.Remove(c);
            }
            else obj.m_Destroyed = true;
            s_Dirty = true;
        }

        static void DestroyGameObject(GameObject root, bool messages)
        {
            if (root.m_Destroyed) return;
            List<GameObject> all = new List<GameObject>();
            Collect(root, all);
            if (messages)
                foreach (GameObject go in all)
                    foreach (Component c in go.m_Components.ToArray())
                        if (c is Behaviour b && b.m_EnableCalled && !b.m_Destroyed)
                        {
                            b.m_EnableCalled = false;
                            b.EngineDisable();
                        }
            foreach (GameObject go in all)
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                    if (messages && c is Behaviour b && b.m_Awake && !b.m_Destroyed) b.EngineDestroy();
                    c.m_Destroyed = true;
                }
                go.m_Destroyed = true;
            }
            root.m_Transform.Detach();
            s_Dirty = true;
        }

        static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform child in go.m_Transform.m_Children) Collect(child.m_GameObject, all);
        }

        static void Compact()
        {
            s_Components.RemoveAll(c => c.m_Destroyed);
            s_Behaviours.RemoveAll(c => c.m_Destroyed);
            s_Colliders.RemoveAll(c => c.m_Destroyed);
            s_Cameras.RemoveAll(c => c.m_Destroyed);
            s_Dirty = false;
        }

        // ---- scenes ----

        internal static void LoadScene(string name)
        {
            Action build;
            if (!s_Scenes.TryGetValue(name, out build))
            {
                Print("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return;
            }
            foreach (Transform root in s_Roots.ToArray())
                if (!root.m_GameObject.m_Prefab) DestroyGameObject(root.m_GameObject, true);
            s_Building = true;
            try
            {
                build();
            }
            finally
            {
                s_Building = false;
            }
            RefreshAll();
        }
    }

    public static class Time
    {
        internal static double s_Time;
        internal static float s_Delta;
        internal static int s_Frame;

        public static float time { get { return (float)s_Time; } }
        public static float deltaTime { get { return s_Delta; } }
        /// <summary>
        /// This stub has no timeScale, so the unscaled delta always equals deltaTime. In Unity the
        /// two differ whenever Time.timeScale is not 1.
        /// </summary>
        public static float unscaledDeltaTime { get { return s_Delta; } }
    }

    public static class Input
    {
        static bool s_Held, s_Down, s_Up;
        static Vector3 s_Position;

        public static Vector3 mousePosition { get { return s_Position; } }
        /// <summary>
        /// Only button 0 is tracked here, so any other button index always reads false. Unity
        /// reports the right and middle buttons too.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && s_Held; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && s_Down; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && s_Up; }

        public static void SetMouse(Vector3 screenPosition, bool held)
        {
            s_Position = screenPosition;
            if (held == s_Held) return;
            s_Held = held;
            if (held) s_Down = true;
            else s_Up = true;
        }

        internal static void EndFrame() { s_Down = s_Up = false; }

        internal static void Clear()
        {
            s_Held = s_Down = s_Up = false;
            s_Position = Vector3.zero;
        }
    }

    public static class GUILayout
    {
        static readonly List<string> s_Pending = new List<string>();
        static readonly List<string> s_Pass = new List<string>();

        public static void Press(string label) { s_Pending.Add(label); }

        /// <summary>
        /// Nothing is drawn. This returns true only for a label queued by Press before this frame's
        /// GUI pass, and it consumes that press, so a second Button with the same text in the pass
        /// gets false. Unity's GUILayout.Button draws a button and returns true when the user
        /// clicks it.
        /// </summary>
        public static bool Button(string text)
        {
            int i = s_Pass.IndexOf(text);
            if (i < 0) return false;
            s_Pass.RemoveAt(i);
            return true;
        }

        internal static void BeginPass()
        {
            s_Pass.AddRange(s_Pending);
            s_Pending.Clear();
        }

        internal static void EndPass() { s_Pass.Clear(); }

        internal static void Clear()
        {
            s_Pending.Clear();
            s_Pass.Clear();
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return m_Predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal string m_Scene;
        internal float m_Progress;
        internal bool m_Done;

        internal AsyncOperation() { }

        public bool isDone { get { return m_Done; } }
        public float progress { get { return m_Progress; } }
        public bool allowSceneActivation { get; set; } = true;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        object m_Wait;
        int m_WaitFrame;
        double m_WaitStart;
        List<Coroutine> m_Waiters;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Stack.Push(routine);
        }

        internal bool Ready()
        {
            if (m_Wait is Coroutine awaited) return awaited.m_Done;
            if (m_WaitFrame >= Time.s_Frame) return false;
            if (m_Wait is WaitForSeconds w) return Time.s_Time - m_WaitStart >= w.m_Seconds - 1e-5;
            if (m_Wait is AsyncOperation op) return op.m_Done;
            return true;
        }

        // Runs the routine up to its next yield; nested enumerators run at once, a finished Coroutine lets it go on.
        internal void Advance()
        {
            while (!m_Done)
            {
                IEnumerator top = m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Engine.LogException(e);
                    Finish(false);
                    return;
                }
                if (m_Done) return;
                if (!more)
                {
                    m_Stack.Pop();
                    if (m_Stack.Count == 0)
                    {
                        Finish(true);
                        return;
                    }
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    m_Stack.Push(nested);
                    continue;
                }
                if (yielded is Coroutine awaited)
                {
                    if (awaited.m_Done) continue;
                    if (awaited.m_Waiters == null) awaited.m_Waiters = new List<Coroutine>();
                    awaited.m_Waiters.Add(this);
                    m_Wait = awaited;
                    return;
                }
                m_Wait = yielded;
                m_WaitFrame = Time.s_Frame;
                m_WaitStart = Time.s_Time;
                return;
            }
        }

        // Ends the coroutine; a routine that ran to its end resumes its waiters at once, a stopped one lets them go on next frame.
        internal void Finish(bool completed)
        {
            if (m_Done) return;
            m_Done = true;
            m_Owner.m_Coroutines.Remove(this);
            List<Coroutine> waiters = m_Waiters;
            m_Waiters = null;
            if (waiters == null) return;
            foreach (Coroutine w in waiters)
            {
                if (w.m_Done || w.m_Wait != this) continue;
                w.m_Wait = null;
                w.m_WaitFrame = completed ? int.MinValue : Time.s_Frame;
                if (completed) w.Advance();
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void Register(string name, Action build) { Engine.s_Scenes[name] = build; }

        /// <summary>
        /// The old scene's objects are destroyed and the new scene is built before this call
        /// returns. Unity's SceneManager.LoadScene finishes loading on the next frame instead.
        /// </summary>
        public static void LoadScene(string sceneName) { Engine.LoadScene(sceneName); }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (!Engine.s_Scenes.ContainsKey(sceneName))
            {
                Engine.LoadScene(sceneName);
                return null;
            }
            AsyncOperation op = new AsyncOperation();
            op.m_Scene = sceneName;
            Engine.s_Loads.Add(op);
            return op;
        }
    }
}
