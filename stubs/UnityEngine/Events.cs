// Plain stand-in for the Unity engine API (UnityEngine.Events), so the game's scripts run without Unity.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public abstract class UnityEventBase
    {
        // An inspector ("persistent") listener: a method found by name on a target object.
        internal class Persistent
        {
            public Object m_Target;
            public string m_Method;
            public object m_Argument;
        }

        internal List<Persistent> m_Persistent = new List<Persistent>();
        [NonSerialized] internal List<Delegate> m_Runtime = new List<Delegate>();

        // Host side (not Unity API): adds a listener as the inspector would; _argument is the inspector's fixed argument, if any.
        public void AddPersistentListener(Object _target, string _methodName, object _argument = null)
        {
            m_Persistent.Add(new Persistent { m_Target = _target, m_Method = _methodName, m_Argument = _argument });
        }

        public int GetPersistentEventCount() => m_Persistent.Count;

        public void RemoveAllListeners() { m_Runtime.Clear(); }

        protected void AddDelegate(Delegate _call) { m_Runtime.Add(_call); }
        /// <summary>
        /// List.Remove takes out only the first equal delegate, so a listener added twice still
        /// runs once after one RemoveListener; Unity's RemoveListener removes every runtime call
        /// with that target and method.
        /// </summary>
        protected void RemoveDelegate(Delegate _call) { m_Runtime.Remove(_call); }

        protected void InvokePersistent(params object[] _args)
        {
            foreach (Persistent p in m_Persistent.ToArray())
            {
                if (!p.m_Target) continue;
                MethodInfo m = FindMethod(p.m_Target.GetType(), p.m_Method, p.m_Argument != null ? new[] { p.m_Argument } : _args);
                if (m == null && p.m_Argument == null) m = FindMethod(p.m_Target.GetType(), p.m_Method, new object[0]);
                if (m == null) { Debug.LogError("UnityEvent: no method " + p.m_Method + " on " + p.m_Target); continue; }
                object[] args = m.GetParameters().Length == 0 ? null : p.m_Argument != null ? new[] { p.m_Argument } : _args;
                try { m.Invoke(p.m_Target, args); }
                catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
        }

        // The method of that name whose parameters take the arguments (overloads are told apart by type).
        static MethodInfo FindMethod(Type _type, string _name, object[] _args)
        {
            for (Type t = _type; t != null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (m.Name != _name || ps.Length != _args.Length) continue;
                    bool fits = true;
                    for (int i = 0; i < ps.Length; i++)
                        fits &= _args[i] == null ? !ps[i].ParameterType.IsValueType : ps[i].ParameterType.IsInstanceOfType(_args[i]);
                    if (fits) return m;
                }
            return null;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction _call) { AddDelegate(_call); }
        public void RemoveListener(UnityAction _call) { RemoveDelegate(_call); }
        public void Invoke()
        {
            InvokePersistent();
            foreach (UnityAction a in m_Runtime.ToArray()) a();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> _call) { AddDelegate(_call); }
        public void RemoveListener(UnityAction<T0> _call) { RemoveDelegate(_call); }
        public void Invoke(T0 _arg0)
        {
            InvokePersistent(_arg0);
            foreach (UnityAction<T0> a in m_Runtime.ToArray()) a(_arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> _call) { AddDelegate(_call); }
        public void RemoveListener(UnityAction<T0, T1> _call) { RemoveDelegate(_call); }
        public void Invoke(T0 _arg0, T1 _arg1)
        {
            InvokePersistent(_arg0, _arg1);
            foreach (UnityAction<T0, T1> a in m_Runtime.ToArray()) a(_arg0, _arg1);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> _call) { AddDelegate(_call); }
        public void RemoveListener(UnityAction<T0, T1, T2> _call) { RemoveDelegate(_call); }
        public void Invoke(T0 _arg0, T1 _arg1, T2 _arg2)
        {
            InvokePersistent(_arg0, _arg1, _arg2);
            foreach (UnityAction<T0, T1, T2> a in m_Runtime.ToArray()) a(_arg0, _arg1, _arg2);
        }
    }
}

