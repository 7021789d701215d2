// Plain stand-in for the Unity engine API (UnityEngine.GameObject), so the game's scripts run without Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_InScene;
        string m_Tag = "Untagged";

        /// <summary>
        /// Any int is stored as the layer here, while Unity accepts only 0 to 31 and logs an error
        /// for other values.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string _name) : this(_name, typeof(Transform), true) { }
        public GameObject(string _name, params Type[] _components) : this(_name)
        {
            foreach (Type t in _components) AddComponent(t);
        }

        internal GameObject(string _name, Type _transformType, bool _inScene)
        {
            m_Name = _name;
            m_Transform = (Transform)Activator.CreateInstance(_transformType, true);
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            m_InScene = _inScene;
            if (_inScene) Engine.s_Scene.Add(this);
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is taken as a tag here, and CompareTag and FindGameObjectWithTag only match
        /// it, while Unity reports an error for a tag that isn't defined in the project's tag list.
        /// </summary>
        public string tag { get => m_Tag; set => m_Tag = value; }
        public bool CompareTag(string _tag) => m_Tag == _tag;

        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; t != null; t = t.m_Parent) if (!t.m_GameObject.m_ActiveSelf) return false;
                return true;
            }
        }

        // In the scene, not destroyed and active: receives messages.
        internal bool IsLive => m_InScene && !m_IsDestroyed && activeInHierarchy;

        public void SetActive(bool _value)
        {
            if (m_ActiveSelf == _value) return;
            bool was = IsLive;
            m_ActiveSelf = _value;
            Engine.LiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type _type)
        {
            foreach (RequireComponent r in _type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type req in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (req != null && GetComponent(req) == null) AddComponent(req);
            if (typeof(Transform).IsAssignableFrom(_type))
            {
                if (_type.IsInstanceOfType(m_Transform)) return null;
                m_Transform.ReplaceWith((Transform)Activator.CreateInstance(_type, true));
                return m_Transform;
            }
            Component c = Cloner.Construct(_type);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (IsLive) Engine.AwakeAndEnable(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components) if (c is T t) return t;
            return default;
        }

        public Component GetComponent(Type _type)
        {
            foreach (Component c in m_Components) if (_type.IsInstanceOfType(c)) return c;
            return null;
        }

        public bool TryGetComponent<T>(out T _component)
        {
            _component = GetComponent<T>();
            return _component != null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in m_Components) if (c is T t) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool _includeInactive = false)
        {
            if (!_includeInactive && !activeInHierarchy) return default;
            T own = GetComponent<T>();
            if (own != null) return own;
            foreach (Transform child in m_Transform.m_Children)
            {
                if (!_includeInactive && !child.m_GameObject.m_ActiveSelf) continue;
                T found = child.m_GameObject.GetComponentInChildren<T>(_includeInactive);
                if (found != null) return found;
            }
            return default;
        }

        public T[] GetComponentsInChildren<T>(bool _includeInactive = false)
        {
            var list = new List<T>();
            CollectInChildren(list, _includeInactive);
            return list.ToArray();
        }

        void CollectInChildren<T>(List<T> _list, bool _includeInactive)
        {
            if (!_includeInactive && !activeInHierarchy) return;
            foreach (Component c in m_Components) if (c is T t) _list.Add(t);
            foreach (Transform child in m_Transform.m_Children) child.m_GameObject.CollectInChildren(_list, _includeInactive);
        }

        public T GetComponentInParent<T>(bool _includeInactive = false)
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                if (!_includeInactive && !t.m_GameObject.activeInHierarchy) continue;
                T found = t.m_GameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        public void SendMessage(string _methodName, object _value = null)
        {
            // A name that no script answers is silently ignored here, while Unity's SendMessage by
            // default logs an error that the message has no receiver.
            if (!activeInHierarchy || m_IsDestroyed) return;
            foreach (Component c in m_Components.ToArray())
                if (c is MonoBehaviour mb && !mb.m_IsDestroyed) Engine.SendNamed(mb, _methodName, _value);
        }

        public static GameObject FindGameObjectWithTag(string _tag)
        {
            foreach (GameObject go in Engine.s_Scene)
                if (!go.m_IsDestroyed && go.m_Tag == _tag && go.activeInHierarchy) return go;
            return null;
        }
    }
}
