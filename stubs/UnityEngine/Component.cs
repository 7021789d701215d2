// Plain stand-in for the Unity engine API (Component, Behaviour, MonoBehaviour, ScriptableObject), so the game's scripts run without Unity.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_Awoken;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject.m_Transform;
        public string tag { get => m_GameObject.tag; set => m_GameObject.tag = value; }
        public bool CompareTag(string _tag) => m_GameObject.CompareTag(_tag);

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public Component GetComponent(Type _type) => m_GameObject.GetComponent(_type);
        public bool TryGetComponent<T>(out T _component) => m_GameObject.TryGetComponent(out _component);
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool _includeInactive = false) => m_GameObject.GetComponentInChildren<T>(_includeInactive);
        public T[] GetComponentsInChildren<T>(bool _includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(_includeInactive);
        public T GetComponentInParent<T>(bool _includeInactive = false) => m_GameObject.GetComponentInParent<T>(_includeInactive);
        public void SendMessage(string _methodName, object _value = null) { m_GameObject.SendMessage(_methodName, _value); }

        // For the engine's own components: called once where Awake would be, and when destroyed.
        internal virtual void OnEngineAwake() { }
        internal virtual void OnEngineDestroy() { }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb) Engine.UpdateEnabled(mb);
            }
        }

        public bool isActiveAndEnabled => m_Enabled && m_GameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Started, m_EnabledSent;
        internal Engine.Loop m_Loop;

        public Coroutine StartCoroutine(IEnumerator _routine) => Engine.StartCoroutine(this, _routine);

        public void StopCoroutine(Coroutine _routine)
        {
            if (_routine != null && _routine.m_Owner == this) _routine.m_Done = true;
        }

        public void StopCoroutine(IEnumerator _routine)
        {
            foreach (Coroutine c in Engine.s_Coroutines) if (c.m_Owner == this && c.m_Root == _routine) c.m_Done = true;
        }

        public void StopAllCoroutines() { Engine.StopCoroutines(this); }

        public void Invoke(string _methodName, float _time) { Engine.AddInvoke(this, _methodName, _time, 0f); }
        public void InvokeRepeating(string _methodName, float _time, float _repeatRate) { Engine.AddInvoke(this, _methodName, _time, _repeatRate); }
        public void CancelInvoke() { Engine.CancelInvokes(this, null); }
        public void CancelInvoke(string _methodName) { Engine.CancelInvokes(this, _methodName); }

        public bool IsInvoking(string _methodName)
        {
            foreach (Engine.Invocation i in Engine.s_Invokes) if (i.m_Owner == this && !i.m_Cancelled && i.m_Method == _methodName) return true;
            return false;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type _type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(_type, true);
            Cloner.FillDefaults(so);
            Engine.Send(so, "Awake");
            Engine.Send(so, "OnEnable");
            return so;
        }
    }
}
