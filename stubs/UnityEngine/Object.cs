// Plain stand-in for the Unity engine API (UnityEngine.Object), so the game's scripts run without Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;
        internal string m_Name = "";
        internal bool m_IsDestroyed;
        int m_InstanceId = ++s_NextId;

        public string name
        {
            get => this is Component c ? c.gameObject.m_Name : m_Name;
            set { if (this is Component c) c.gameObject.m_Name = value; else m_Name = value; }
        }

        public int GetInstanceID() => m_InstanceId;

        // Unity's null: a destroyed object equals null and is false.
        static bool IsNull(Object _o) => ReferenceEquals(_o, null) || _o.m_IsDestroyed;
        public static implicit operator bool(Object _o) => !IsNull(_o);
        public static bool operator ==(Object _a, Object _b)
        {
            bool an = IsNull(_a), bn = IsNull(_b);
            return an || bn ? an && bn : ReferenceEquals(_a, _b);
        }
        public static bool operator !=(Object _a, Object _b) => !(_a == _b);
        public override bool Equals(object _other) => _other is Object o ? this == o : _other == null && m_IsDestroyed;
        public override int GetHashCode() => m_InstanceId;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        internal Object ShallowCopy()
        {
            var copy = (Object)MemberwiseClone();
            copy.m_InstanceId = ++s_NextId;
            return copy;
        }

        public static void Destroy(Object _obj) { Destroy(_obj, 0f); }
        public static void Destroy(Object _obj, float _t)
        {
            if (IsNull(_obj)) return;
            Engine.s_DestroyQueue.Add(new KeyValuePair<Object, double>(_obj, Time.s_Time + _t));
        }
        public static void DestroyImmediate(Object _obj) { if (!IsNull(_obj)) Engine.DestroyNow(_obj); }
        /// <summary>
        /// This does nothing here, while Unity keeps the target alive when a new scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object _target) { }

        public static T Instantiate<T>(T _original) where T : Object => (T)Cloner.Instantiate(_original, null, false, default, default);
        public static T Instantiate<T>(T _original, Transform _parent) where T : Object => (T)Cloner.Instantiate(_original, _parent, false, default, default);
        public static T Instantiate<T>(T _original, Vector3 _position, Quaternion _rotation) where T : Object => (T)Cloner.Instantiate(_original, null, true, _position, _rotation);
        public static T Instantiate<T>(T _original, Vector3 _position, Quaternion _rotation, Transform _parent) where T : Object => (T)Cloner.Instantiate(_original, _parent, true, _position, _rotation);

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (GameObject go in Engine.s_Scene)
            {
                if (go.m_IsDestroyed || !go.activeInHierarchy) continue;
                if (go is T g) found.Add(g);
                foreach (Component c in go.m_Components) if (c is T t && !c.m_IsDestroyed) found.Add(t);
            }
            return found.ToArray();
        }
    }
}
