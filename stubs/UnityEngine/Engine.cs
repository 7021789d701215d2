// Plain stand-in for the Unity engine's player loop (messages, coroutines, Invoke, Destroy), so the game's scripts run without Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    // Host side (not Unity API): other stand-ins register their per-frame work here from a [ModuleInitializer].
    public static class EngineHooks
    {
        public static Action FixedStep;
        public static Action LateFrame;
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal double m_ResumeAt;
        internal int m_YieldFrame;
        internal bool m_Done;
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float _seconds) { m_Seconds = _seconds; }
    }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly double m_End;
        public WaitForSecondsRealtime(float _time) { m_End = Time.s_UnscaledTime + _time - 1e-6; }
        public override bool keepWaiting => Time.s_UnscaledTime < m_End;
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    internal static class Engine
    {
        internal class Invocation
        {
            public MonoBehaviour m_Owner;
            public string m_Method;
            public double m_At;
            public float m_Repeat;
            public bool m_Cancelled;
        }

        internal static readonly List<GameObject> s_Scene = new List<GameObject>();
        internal static readonly List<KeyValuePair<Object, double>> s_DestroyQueue = new List<KeyValuePair<Object, double>>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> s_Invokes = new List<Invocation>();
        static readonly List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly Dictionary<(Type, string), MethodInfo[]> s_Named = new Dictionary<(Type, string), MethodInfo[]>();
        const double Eps = 1e-6;

        internal static void Reset()
        {
            // Unloading the scene destroys its objects: OnDisable and OnDestroy reach their scripts.
            foreach (GameObject go in s_Scene.ToArray()) DestroyNow(go);
            foreach (GameObject go in s_Scene)
            {
                go.m_IsDestroyed = true;
                foreach (Component c in go.m_Components) c.m_IsDestroyed = true;
            }
            s_Scene.Clear();
            s_DestroyQueue.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_PendingStart.Clear();
        }

        // ---- messages ----

        static MethodInfo Find(Type _type, string _name)
        {
            if (s_Methods.TryGetValue((_type, _name), out MethodInfo m)) return m;
            for (Type t = _type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                m = t.GetMethod(_name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            s_Methods[(_type, _name)] = m;
            return m;
        }

        internal static bool HasMethod(Object _target, string _name) => Find(_target.GetType(), _name) != null;

        internal static void Send(Object _target, string _name)
        {
            MethodInfo m = Find(_target.GetType(), _name);
            if (m != null) Call(_target, m, null);
        }

        static void Call(Object _target, MethodInfo _method, object[] _args)
        {
            try
            {
                object result = _method.Invoke(_target, _args);
                if (result is IEnumerator e && _target is MonoBehaviour mb) StartCoroutine(mb, e);
            }
            catch (TargetInvocationException ex) { Report(ex.InnerException); }
        }

        internal static void Report(Exception _ex)
        {
            Host.Exceptions.Add(_ex);
            Debug.LogException(_ex);
        }

        // SendMessage: a method by name with no parameter or one.
        internal static void SendNamed(MonoBehaviour _target, string _name, object _value)
        {
            Type type = _target.GetType();
            if (!s_Named.TryGetValue((type, _name), out MethodInfo[] methods))
            {
                var list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == _name && m.GetParameters().Length <= 1) list.Add(m);
                s_Named[(type, _name)] = methods = list.ToArray();
            }
            foreach (MethodInfo m in methods)
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0) { Call(_target, m, null); return; }
                if (_value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(_value)) { Call(_target, m, new[] { _value }); return; }
            }
        }

        // ---- activation ----

        internal static void AwakeAndEnable(Component _c)
        {
            if (!_c.m_Awoken)
            {
                _c.m_Awoken = true;
                _c.OnEngineAwake();
                if (_c is MonoBehaviour) Send(_c, "Awake");
            }
            if (_c is MonoBehaviour mb) UpdateEnabled(mb);
        }

        internal static void UpdateEnabled(MonoBehaviour _mb)
        {
            bool should = _mb.m_Enabled && _mb.m_Awoken && !_mb.m_IsDestroyed && _mb.m_GameObject.IsLive;
            if (should == _mb.m_EnabledSent) return;
            _mb.m_EnabledSent = should;
            if (should && !_mb.m_Started) s_PendingStart.Add(_mb);
            Send(_mb, should ? "OnEnable" : "OnDisable");
        }

        internal static void LiveChanged(GameObject _go, bool _was)
        {
            bool now = _go.IsLive;
            if (now && !_was) Activate(_go);
            else if (_was && !now) Deactivate(_go);
        }

        static void Activate(GameObject _go)
        {
            foreach (Component c in _go.m_Components.ToArray())
            {
                if (!_go.IsLive) return;
                if (!c.m_IsDestroyed) AwakeAndEnable(c);
            }
            foreach (Transform child in _go.m_Transform.m_Children.ToArray())
                if (child.m_GameObject.IsLive) Activate(child.m_GameObject);
        }

        static void Deactivate(GameObject _go)
        {
            foreach (Transform child in _go.m_Transform.m_Children.ToArray())
                if (child.m_GameObject.m_ActiveSelf) Deactivate(child.m_GameObject);
            foreach (Component c in _go.m_Components.ToArray())
                if (c is MonoBehaviour mb)
                {
                    StopCoroutines(mb);
                    UpdateEnabled(mb);
                }
        }

        internal static void ActivateNew(GameObject _root)
        {
            if (_root.IsLive) Activate(_root);
        }

        internal static void MoveToAssets(GameObject _go)
        {
            _go.m_InScene = false;
            s_Scene.Remove(_go);
            foreach (Component c in _go.m_Components)
                if (c is MonoBehaviour mb)
                {
                    StopCoroutines(mb);
                    CancelInvokes(mb, null);
                    mb.m_EnabledSent = false;
                }
            foreach (Transform child in _go.m_Transform.m_Children) MoveToAssets(child.m_GameObject);
        }

        // ---- destruction ----

        internal static void DestroyNow(Object _obj)
        {
            if (_obj.m_IsDestroyed) return;
            if (_obj is GameObject go)
            {
                if (go.IsLive) DisableTree(go);
                DestroyTree(go, go.m_InScene);
                go.m_Transform.m_Parent?.m_Children.Remove(go.m_Transform);
                go.m_Transform.m_Parent = null;
            }
            else if (_obj is Transform) Debug.LogError("Can't destroy Transform component of " + _obj.name);
            else if (_obj is Component c)
            {
                if (c is MonoBehaviour mb) { mb.m_Enabled = false; UpdateEnabled(mb); }
                if (c.m_Awoken && c.m_GameObject.m_InScene) DestroyComponent(c);
                c.m_GameObject.m_Components.Remove(c);
                c.m_IsDestroyed = true;
            }
            else if (_obj is ScriptableObject so)
            {
                Send(so, "OnDisable");
                Send(so, "OnDestroy");
                so.m_IsDestroyed = true;
            }
            else _obj.m_IsDestroyed = true;
        }

        static void DisableTree(GameObject _go)
        {
            foreach (Transform child in _go.m_Transform.m_Children.ToArray()) DisableTree(child.m_GameObject);
            foreach (Component c in _go.m_Components.ToArray())
                if (c is MonoBehaviour mb && mb.m_EnabledSent) { mb.m_EnabledSent = false; Send(mb, "OnDisable"); }
        }

        static void DestroyTree(GameObject _go, bool _messages)
        {
            foreach (Component c in _go.m_Components.ToArray())
                if (_messages && c.m_Awoken) DestroyComponent(c);
            foreach (Component c in _go.m_Components) c.m_IsDestroyed = true;
            _go.m_IsDestroyed = true;
            s_Scene.Remove(_go);
            foreach (Transform child in _go.m_Transform.m_Children.ToArray()) DestroyTree(child.m_GameObject, _messages);
        }

        static void DestroyComponent(Component _c)
        {
            if (_c is MonoBehaviour mb)
            {
                StopCoroutines(mb);
                CancelInvokes(mb, null);
                Send(mb, "OnDestroy");
            }
            _c.OnEngineDestroy();
        }

        static void ProcessDestroys()
        {
            for (int round = 0; round < 100 && s_DestroyQueue.Count > 0; round++)
            {
                var due = new List<Object>();
                for (int i = s_DestroyQueue.Count - 1; i >= 0; i--)
                    if (s_DestroyQueue[i].Value <= Time.s_Time + Eps) { due.Insert(0, s_DestroyQueue[i].Key); s_DestroyQueue.RemoveAt(i); }
                if (due.Count == 0) break;
                foreach (Object o in due) DestroyNow(o);
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour _owner, IEnumerator _routine)
        {
            if (_routine == null) return null;
            if (!_owner.m_GameObject.IsLive)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + _owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_Owner = _owner, m_Root = _routine };
            c.m_Stack.Push(_routine);
            s_Coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour _owner)
        {
            foreach (Coroutine c in s_Coroutines) if (c.m_Owner == (object)_owner) c.m_Done = true;
        }

        static void Advance(Coroutine _c)
        {
            while (!_c.m_Done)
            {
                if (_c.m_Stack.Count == 0) { _c.m_Done = true; break; }
                IEnumerator top = _c.m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { Report(ex); _c.m_Done = true; break; }
                if (_c.m_Done) break;
                if (!more) { _c.m_Stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { _c.m_Stack.Push(nested); continue; }
                _c.m_Wait = y;
                _c.m_YieldFrame = Time.frameCount;
                if (y is WaitForSeconds w) _c.m_ResumeAt = Time.s_Time + w.m_Seconds;
                break;
            }
        }

        static bool Ready(Coroutine _c)
        {
            if (_c.m_YieldFrame == Time.frameCount) return false;
            switch (_c.m_Wait)
            {
                case WaitForSeconds _: return Time.s_Time + Eps >= _c.m_ResumeAt;
                case Coroutine other: return other.m_Done;
                case CustomYieldInstruction cy: return !cy.keepWaiting;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        static void RunCoroutines()
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (c.m_Owner.m_IsDestroyed) c.m_Done = true;
                if (!c.m_Done && Ready(c)) Advance(c);
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour _owner, string _method, float _time, float _repeat)
        {
            s_Invokes.Add(new Invocation { m_Owner = _owner, m_Method = _method, m_At = Time.s_Time + _time, m_Repeat = _repeat });
        }

        internal static void CancelInvokes(MonoBehaviour _owner, string _method)
        {
            foreach (Invocation i in s_Invokes)
                if (i.m_Owner == (object)_owner && (_method == null || i.m_Method == _method)) i.m_Cancelled = true;
        }

        static void RunInvokes()
        {
            foreach (Invocation i in s_Invokes.ToArray())
            {
                if (i.m_Cancelled || i.m_Owner.m_IsDestroyed) { i.m_Cancelled = true; continue; }
                if (Time.s_Time + Eps < i.m_At) continue;
                if (i.m_Repeat > 0) i.m_At += i.m_Repeat; else i.m_Cancelled = true;
                MethodInfo m = Find(i.m_Owner.GetType(), i.m_Method);
                if (m == null) Debug.LogError("Trying to Invoke method: " + i.m_Owner.GetType().Name + "." + i.m_Method + " couldn't be called.");
                else Call(i.m_Owner, m, null);
            }
            s_Invokes.RemoveAll(i => i.m_Cancelled);
        }

        // ---- frame loop ----

        static void RunStarts()
        {
            for (int round = 0; round < 20 && s_PendingStart.Count > 0; round++)
            {
                MonoBehaviour[] pending = s_PendingStart.ToArray();
                s_PendingStart.Clear();
                foreach (MonoBehaviour mb in pending)
                {
                    if (mb.m_Started || !mb.m_EnabledSent || mb.m_IsDestroyed) continue;
                    mb.m_Started = true;
                    Send(mb, "Start");
                }
            }
        }

        // The per-frame messages of a script, bound once as delegates.
        internal class Loop
        {
            public Action m_FixedUpdate, m_Update, m_LateUpdate;
        }

        static Action Bind(MonoBehaviour _mb, string _name)
        {
            MethodInfo m = Find(_mb.GetType(), _name);
            if (m == null) return null;
            if (m.ReturnType == typeof(void)) return (Action)Delegate.CreateDelegate(typeof(Action), _mb, m);
            // A FixedUpdate, Update or LateUpdate that returns an enumerator is called here every
            // frame and starts a new coroutine each time, while Unity reports that these messages
            // can't be coroutines.
            return () => Call(_mb, m, null);
        }

        static void Broadcast(int _message)
        {
            foreach (GameObject go in s_Scene.ToArray())
            {
                List<Component> comps = go.m_Components;
                for (int i = 0; i < comps.Count; i++)
                    if (comps[i] is MonoBehaviour mb && mb.m_EnabledSent && mb.m_Started)
                    {
                        Loop l = mb.m_Loop ??= new Loop { m_FixedUpdate = Bind(mb, "FixedUpdate"), m_Update = Bind(mb, "Update"), m_LateUpdate = Bind(mb, "LateUpdate") };
                        Action a = _message == 0 ? l.m_FixedUpdate : _message == 1 ? l.m_Update : l.m_LateUpdate;
                        if (a == null) continue;
                        try { a(); }
                        catch (Exception ex) { Report(ex); }
                    }
            }
        }

        internal static void Frame()
        {
            Time.frameCount++;
            Time.s_UnscaledDeltaTime = Time.FrameDelta;
            Time.s_DeltaTime = Time.FrameDelta * Time.timeScale;
            Time.s_Time += Time.s_DeltaTime;
            Time.s_UnscaledTime += Time.FrameDelta;
            Input.BeginFrame();
            RunStarts();
            // Fixed steps catch up to the frame's scaled time with no limit on how many run in one
            // frame, unlike Unity, which caps the time a frame may advance by
            // Time.maximumDeltaTime.
            while (Time.fixedDeltaTime > 0 && Time.s_FixedTime + Time.fixedDeltaTime <= Time.s_Time + Eps)
            {
                Time.s_FixedTime += Time.fixedDeltaTime;
                Time.s_InFixedStep = true;
                try
                {
                    RunStarts();
                    Broadcast(0);
                    EngineHooks.FixedStep?.Invoke();
                }
                finally { Time.s_InFixedStep = false; }
            }
            RunStarts();
            Broadcast(1);
            RunCoroutines();
            RunInvokes();
            Broadcast(2);
            EngineHooks.LateFrame?.Invoke();
            ProcessDestroys();
        }
    }
}
