// Stand-in for the Unity player loop (not a Unity API): the scene's objects, the message calls
// (Awake, OnEnable, Start, FixedUpdate, Update, OnAnimatorMove, LateUpdate, OnWillRenderObject,
// OnDisable, OnDestroy, OnLevelWasLoaded), coroutines, Invoke timers, end-of-frame destruction and
// level loads. The host runs frames through RunFrames/RunSeconds, and sends the app's own messages
// (OnApplicationPause, OnApplicationFocus) through SendToAll.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> s_Scene = new List<GameObject>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<Object> s_PendingDestroy = new List<Object>();
        static readonly List<KeyValuePair<float, Object>> s_TimedDestroy = new List<KeyValuePair<float, Object>>();
        static readonly List<AsyncOperation> s_PendingLoads = new List<AsyncOperation>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_Methods = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();
        static float s_FixedAccumulator;

        /// <summary>Unscaled length of one frame in seconds.</summary>
        public const float frameTime = 1f / 30f;
        /// <summary>Builds the named level (scenes are not written: the host stands in for them).</summary>
        public static Action<string> sceneLoader;
        /// <summary>Exceptions thrown by the game's callbacks (Unity logs them and goes on).</summary>
        public static readonly List<Exception> exceptions = new List<Exception>();

        class InvokeEntry { public MonoBehaviour target; public string method; public float time, rate; }

        public static void RunFrames(int frames) { for (int i = 0; i < frames; i++) Step(); }
        public static int RunSeconds(float seconds)
        {
            // Every frame lasts frameTime of unscaled time in this stub, unlike Unity, where a
            // frame's length follows the real frame rate: one second gives 30 - 0.0001, rounded up
            // to 30 frames, and zero or negative seconds still run one frame.
            int frames = Mathf.Max(1, Mathf.CeilToInt(seconds / frameTime - 1e-4f));
            RunFrames(frames);
            return frames;
        }

        /// <summary>Destroys every object, kept or not, and resets the clock: a fresh player.</summary>
        public static void Reset()
        {
            foreach (GameObject go in s_Scene.ToArray()) if (go.transform.parent == null) DestroyNow(go);
            s_Scene.Clear(); s_Coroutines.Clear(); s_Invokes.Clear(); s_PendingDestroy.Clear();
            s_TimedDestroy.Clear(); s_PendingLoads.Clear(); exceptions.Clear(); s_Loading.Clear();
            s_FixedAccumulator = 0;
            Time.Reset();
            Physics.Reset();
            Input.Reset();
        }

        internal static IEnumerable<GameObject> SceneObjects() { return s_Scene.ToArray(); }

        // ---------------------------------------------------------------- scene and prefab files

        static readonly Stack<List<GameObject>> s_Loading = new Stack<List<GameObject>>();

        /// <summary>Objects made from now on wait outside the scene, as a scene file's objects do
        /// while it is read: their fields can be set before Awake.</summary>
        public static void BeginLoading() { s_Loading.Push(new List<GameObject>()); }
        /// <summary>The objects made since BeginLoading.</summary>
        public static IEnumerable<GameObject> LoadingObjects() { return s_Loading.Count > 0 ? s_Loading.Peek().ToArray() : new GameObject[0]; }
        /// <summary>Puts the objects made since BeginLoading into the scene (Awake, OnEnable), or
        /// keeps them out of it as assets (prefabs).</summary>
        public static void EndLoading(bool intoScene)
        {
            List<GameObject> made = s_Loading.Pop();
            if (!intoScene) return;
            foreach (GameObject go in made)
                if (!go.m_InScene && !go.m_Destroyed && (go.transform.parent == null || go.transform.parent.gameObject.m_InScene)) AddToScene(go);
        }

        // ---------------------------------------------------------------- objects and activation

        internal static void AddToScene(GameObject go)
        {
            if (s_Loading.Count > 0) { s_Loading.Peek().Add(go); return; }
            Mark(go);
            ActivateTree(go);
        }
        static void Mark(GameObject go)
        {
            if (go.m_InScene) return;
            go.m_InScene = true;
            s_Scene.Add(go);
            foreach (Transform c in go.transform.m_Children) Mark(c.gameObject);
        }

        internal static void ComponentAdded(Component c)
        {
            if (!c.gameObject.activeInHierarchy) return;
            if (c is Behaviour b) Activate(b);
            else c.OnEngineEnable();
        }

        static void Activate(Behaviour b)
        {
            if (b.m_Destroyed) return;
            if (!b.m_Awoken)
            {
                b.m_Awoken = true;
                Message(b, "Awake");
            }
            if (b.m_Enabled && !b.m_OnEnableCalled && !b.m_Destroyed && b.gameObject.activeInHierarchy)
            {
                b.m_OnEnableCalled = true;
                Message(b, "OnEnable");
                if (b.m_OnEnableCalled) b.OnEngineEnable();
            }
        }
        static void Deactivate(Behaviour b)
        {
            if (b.m_OnEnableCalled)
            {
                b.m_OnEnableCalled = false;
                Message(b, "OnDisable");
                b.OnEngineDisable();
            }
        }

        static void ActivateTree(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (c is Behaviour b) Activate(b);
                else if (!c.m_Destroyed) c.OnEngineEnable();
            }
            foreach (Transform child in go.transform.m_Children.ToArray()) ActivateTree(child.gameObject);
        }
        static void DeactivateTree(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is Behaviour b)
                {
                    Deactivate(b);
                    if (b is MonoBehaviour mb) StopCoroutines(mb, co => true);
                }
                else c.OnEngineDisable();
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
                if (child.gameObject.m_ActiveSelf) DeactivateTree(child.gameObject);
        }

        internal static void ActivationChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActive) return;
            if (now) ActivateTree(go); else DeactivateTree(go);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!b.gameObject.activeInHierarchy) return;
            if (b.m_Enabled) Activate(b); else Deactivate(b);
        }

        // ---------------------------------------------------------------- destruction

        internal static void Destroy(Object obj, float delay)
        {
            if (!obj) return;
            if (delay > 0f) s_TimedDestroy.Add(new KeyValuePair<float, Object>(Time.time + delay, obj));
            else if (!s_PendingDestroy.Contains(obj)) s_PendingDestroy.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.m_Destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) DeactivateTree(go);
                DestroyTree(go);
                if (go.transform.parent != null) go.transform.parent.m_Children.Remove(go.transform);
            }
            else if (obj is Component c)
            {
                // Destroying a Transform takes its whole GameObject with it in this stub, while
                // Unity refuses to destroy a Transform and logs an error instead.
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                if (c is Behaviour b)
                {
                    if (c.gameObject.activeInHierarchy) Deactivate(b);
                    Destroying(b);
                }
                else if (c.gameObject.activeInHierarchy) c.OnEngineDisable();
                c.gameObject.m_Components.Remove(c);
                c.m_Destroyed = true;
            }
            else obj.m_Destroyed = true;
        }
        static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
                if (c is Behaviour b) Destroying(b);
            foreach (Transform child in go.transform.m_Children.ToArray()) DestroyTree(child.gameObject);
            foreach (Component c in go.m_Components) c.m_Destroyed = true;
            go.m_Destroyed = true;
            s_Scene.Remove(go);
        }
        /// <summary>OnDestroy, then the script's coroutines and invokes end.</summary>
        static void Destroying(Behaviour b)
        {
            if (b.m_Awoken) Message(b, "OnDestroy");
            if (b is MonoBehaviour mb) { StopCoroutines(mb, co => true); CancelInvoke(mb, null); }
        }

        // ---------------------------------------------------------------- messages

        static MethodInfo[] Methods(Type type, string name)
        {
            Dictionary<string, MethodInfo[]> byName;
            if (!s_Methods.TryGetValue(type, out byName)) s_Methods[type] = byName = new Dictionary<string, MethodInfo[]>();
            MethodInfo[] found;
            if (byName.TryGetValue(name, out found)) return found;
            var list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsAbstract && !m.ContainsGenericParameters && !list.Exists(x => x.GetBaseDefinition() == m.GetBaseDefinition()))
                        list.Add(m);
            byName[name] = found = list.ToArray();
            return found;
        }

        /// <summary>Calls a message method by name if the type has one; a single argument is passed
        /// when the method takes one, and dropped when it takes none.</summary>
        internal static object Call(Object target, string name, object[] args)
        {
            MethodInfo[] ms = Methods(target.GetType(), name);
            if (ms.Length == 0) return null;
            MethodInfo m = Array.Find(ms, x => x.GetParameters().Length == args.Length) ?? Array.Find(ms, x => x.GetParameters().Length == 0);
            if (m == null)
            {
                m = Array.Find(ms, x => x.GetParameters().Length == 1 && args.Length == 0);
                if (m == null) return null;
                args = new object[] { null };
            }
            if (m.GetParameters().Length == 0) args = new object[0];
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { LogException(e.InnerException); }
            catch (ArgumentException e) { LogException(e); }
            return null;
        }
        internal static bool HasMethod(Object target, string name) { return Methods(target.GetType(), name).Length > 0; }

        internal static void LogException(Exception e)
        {
            exceptions.Add(e);
            Debug.LogException(e);
        }

        static void Message(Behaviour b, string name, params object[] args)
        {
            if (!(b is MonoBehaviour)) return;
            if (Call(b, name, args) is IEnumerator e) StartCoroutine((MonoBehaviour)b, e, null);
        }

        internal static bool Send(GameObject go, string name, object value)
        {
            if (!go.activeInHierarchy) return false;
            bool any = false;
            foreach (Component c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb && !mb.m_Destroyed && HasMethod(mb, name))
                {
                    any = true;
                    Message(mb, name, value == null ? new object[0] : new[] { value });
                }
            return any;
        }

        static void Broadcast(string name, Func<Behaviour, bool> filter, params object[] args)
        {
            foreach (GameObject go in s_Scene.ToArray())
            {
                if (go.m_Destroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.m_Components.ToArray())
                    if (c is Behaviour b && !b.m_Destroyed && b.m_Enabled && go.activeInHierarchy && filter(b)) Message(b, name, args);
            }
        }

        /// <summary>Sends a message to every enabled script of every active object, as the player does
        /// with OnApplicationPause and OnApplicationFocus when the app goes to the background and back.</summary>
        public static void SendToAll(string message, object arg)
        {
            Broadcast(message, b => true, arg);
        }

        /// <summary>The message to the enabled scripts of each active object that has an enabled
        /// T: OnAnimatorMove after the animators run, OnWillRenderObject when an enabled camera
        /// renders the frame.</summary>
        static void SendToObjectsWith<T>(string name) where T : Component
        {
            foreach (GameObject go in s_Scene.ToArray())
            {
                if (go.m_Destroyed || !go.activeInHierarchy) continue;
                T c = go.GetComponent<T>();
                if (c == null || (c is Behaviour cb && !cb.m_Enabled) || (c is Renderer r && !r.enabled)) continue;
                foreach (Component s in go.m_Components.ToArray())
                    if (s is MonoBehaviour mb && mb.m_Enabled && !mb.m_Destroyed && go.activeInHierarchy) Message(mb, name);
            }
        }

        // ---------------------------------------------------------------- the frame

        static void Step()
        {
            Time.Advance(frameTime);
            Input.BeginFrame();
            CallStarts();
            s_FixedAccumulator += Time.deltaTime;
            while (s_FixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
            {
                s_FixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixed = true;
                Broadcast("FixedUpdate", b => b.m_Started);
                Physics.Simulate(Time.fixedDeltaTime);
                Time.inFixed = false;
                RunCoroutines(Phase.Fixed);
            }
            Broadcast("Update", b => b.m_Started);
            RunCoroutines(Phase.Update);
            RunInvokes();
            SendToObjectsWith<Animator>("OnAnimatorMove");
            Broadcast("LateUpdate", b => b.m_Started);
            // OnWillRenderObject goes out once per frame to every active object with an enabled
            // Renderer whenever any enabled camera exists, with no visibility test. Unity calls it
            // once for each camera that renders the object and only while the object is visible to
            // that camera.
            if (Array.Exists(Object.FindObjectsOfType<Camera>(), c => c.enabled)) SendToObjectsWith<Renderer>("OnWillRenderObject");
            RunCoroutines(Phase.EndOfFrame);
            for (int i = s_TimedDestroy.Count - 1; i >= 0; i--)
                if (Time.time >= s_TimedDestroy[i].Key) { Destroy(s_TimedDestroy[i].Value, 0f); s_TimedDestroy.RemoveAt(i); }
            // Pending destruction happens here, after LateUpdate, OnWillRenderObject and the
            // end-of-frame coroutines. Unity destroys such objects after the current Update loop
            // and always before rendering, so objects marked in this frame still get the frame's
            // render-time messages in this stub.
            foreach (Object o in s_PendingDestroy.ToArray()) DestroyNow(o);
            s_PendingDestroy.Clear();
            Input.EndFrame();
            LoadPendingLevels();
        }

        static void CallStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                bool any = false;
                foreach (GameObject go in s_Scene.ToArray())
                {
                    if (go.m_Destroyed || !go.activeInHierarchy) continue;
                    foreach (Component c in go.m_Components.ToArray())
                        if (c is Behaviour b && !b.m_Started && b.m_Enabled && !b.m_Destroyed && go.activeInHierarchy)
                        {
                            b.m_Started = true; any = true;
                            Message(b, "Start");
                        }
                }
                if (!any) break;
            }
        }

        // ---------------------------------------------------------------- coroutines

        enum Phase { Fixed, Update, EndOfFrame }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var co = new Coroutine { m_Owner = owner, m_MethodName = methodName };
            if (routine == null) { co.m_Done = true; return co; }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                co.m_Done = true;
                return co;
            }
            co.m_Routines.Push(routine);
            s_Coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
                if (co.m_Owner == (object)owner && match(co)) { co.m_Done = true; s_Coroutines.Remove(co); }
        }

        static void Advance(Coroutine co)
        {
            while (co.m_Routines.Count > 0 && !co.m_Done)
            {
                IEnumerator top = co.m_Routines.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { LogException(e); co.m_Routines.Clear(); break; }
                if (co.m_Done) return;
                if (!more) { co.m_Routines.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { co.m_Routines.Push(nested); continue; }
                co.m_Wait = y;
                co.m_YieldFrame = Time.frameCount;
                if (y is WaitForSeconds w) co.m_WaitUntil = Time.time + w.m_Seconds;
                return;
            }
            co.m_Done = true;
            s_Coroutines.Remove(co);
            // Coroutines that yielded this one go on at once, as in Unity.
            foreach (Coroutine waiting in s_Coroutines.ToArray())
                if (waiting.m_Wait == co && !waiting.m_Done && waiting.m_Owner && waiting.m_Owner.gameObject.activeInHierarchy) Advance(waiting);
        }

        /// <summary>Every wait but the end of the frame lasts at least until the next frame.</summary>
        static bool Ready(Coroutine co, Phase phase)
        {
            object w = co.m_Wait;
            if (w is WaitForEndOfFrame) return phase == Phase.EndOfFrame;
            // Outside the end of the frame, only the Update pass can resume a coroutine, so the
            // pass run after each fixed step resumes nothing in this stub. Unity resumes
            // coroutines that yield WaitForFixedUpdate after FixedUpdate.
            if (phase != Phase.Update || Time.frameCount <= co.m_YieldFrame) return false;
            if (w is WaitForSeconds) return Time.time >= co.m_WaitUntil;
            if (w is Coroutine other) return other.m_Done;
            if (w is IYieldWait y) return !y.keepWaiting;
            return true;
        }

        static void RunCoroutines(Phase phase)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Done || !s_Coroutines.Contains(co)) continue;
                if (!co.m_Owner || !co.m_Owner.gameObject.activeInHierarchy) { co.m_Done = true; s_Coroutines.Remove(co); continue; }
                if (Ready(co, phase)) Advance(co);
            }
        }

        // ---------------------------------------------------------------- Invoke

        internal static void AddInvoke(MonoBehaviour target, string method, float time, float rate)
        {
            s_Invokes.Add(new InvokeEntry { target = target, method = method, time = Time.time + time, rate = rate });
        }
        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            s_Invokes.RemoveAll(i => i.target == (object)target && (method == null || i.method == method));
        }
        static void RunInvokes()
        {
            foreach (InvokeEntry i in s_Invokes.ToArray())
            {
                if (!s_Invokes.Contains(i) || Time.time < i.time) continue;
                if (!i.target) { s_Invokes.Remove(i); continue; }
                if (i.rate > 0f) i.time += i.rate; else s_Invokes.Remove(i);
                if (i.target.gameObject.activeInHierarchy) Call(i.target, i.method, new object[0]);
            }
        }

        // ---------------------------------------------------------------- levels

        internal static void RequestLoad(AsyncOperation op) { s_PendingLoads.Add(op); }

        static void LoadPendingLevels()
        {
            foreach (AsyncOperation op in s_PendingLoads.ToArray())
            {
                s_PendingLoads.Remove(op);
                if (!op.m_Additive)
                    foreach (GameObject go in s_Scene.ToArray())
                        if (!go.m_Destroyed && go.transform.parent == null && !go.m_DontDestroyOnLoad) DestroyNow(go);
                Application.LevelLoaded(op.m_Level, op.m_Additive, s_PendingLoads.Count > 0);
                if (sceneLoader != null)
                {
                    try { sceneLoader(op.m_Level); }
                    catch (Exception e) { LogException(e); }
                }
                op.m_Done = true;
                Broadcast("OnLevelWasLoaded", b => true, Application.loadedLevel);
            }
        }
    }

    internal interface IYieldWait { bool keepWaiting { get; } }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal string m_MethodName;
        internal readonly Stack<IEnumerator> m_Routines = new Stack<IEnumerator>();
        internal object m_Wait;
        internal int m_YieldFrame;
        internal float m_WaitUntil;
        internal bool m_Done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction, IYieldWait
    {
        internal string m_Level;
        internal bool m_Additive, m_Done;
        public bool isDone { get { return m_Done; } }
        /// <summary>
        /// Progress jumps from 0 to 1 when the level is built at the end of the frame in this stub;
        /// Unity reports values in between while the load runs.
        /// </summary>
        public float progress { get { return m_Done ? 1f : 0f; } }
        bool IYieldWait.keepWaiting { get { return !m_Done; } }
    }
}
