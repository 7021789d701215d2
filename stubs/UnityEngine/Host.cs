// Host side, NOT Unity API: drives the plain Unity stand-in (frames, input, inspector values, prefabs, world reset).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        public static event Action OnReset;
        // What lives outside the scenes (the game's backend, the chain, the wallet) clears on Reset, not on LoadScene.
        public static event Action OnBackendReset;

        // Exceptions thrown by scripts during messages, coroutines and Invoke (Unity logs them and carries on).
        public static readonly List<Exception> Exceptions = new List<Exception>();

        public static void Reset()
        {
            LoadScene();
            OnBackendReset?.Invoke();
        }

        // Clears the scene's objects and state, as loading another scene does.
        public static void LoadScene()
        {
            Engine.Reset();
            Time.Reset();
            Input.Reset();
            Random.InitState(Random.Seed);
            Exceptions.Clear();
            OnReset?.Invoke();
        }

        public static void Step(int _frames = 1)
        {
            for (int i = 0; i < _frames; i++) Engine.Frame();
        }

        public static void StepSeconds(float _seconds) { Step((int)Math.Ceiling(_seconds / Time.FrameDelta - 1e-3)); }

        public static void PressKey(KeyCode _key) { Input.Press(Input.Key(_key)); }
        public static void ReleaseKey(KeyCode _key) { Input.Release(Input.Key(_key)); }
        public static void TapKey(KeyCode _key) { PressKey(_key); Step(); ReleaseKey(_key); }
        public static void PressButton(string _name) { Input.Press(_name); }
        public static void ReleaseButton(string _name) { Input.Release(_name); }
        public static void TapButton(string _name) { PressButton(_name); Step(); ReleaseButton(_name); }
        public static void SetAxis(string _name, float _value) { Input.s_Axes[_name] = _value; }

        // Sets a field the way the inspector does: by name, private ones and base classes included.
        public static void Set(Object _target, string _fieldName, object _value)
        {
            FieldInfo f = FindField(_target, _fieldName);
            f.SetValue(_target, Convert(_value, f.FieldType));
        }

        public static T Get<T>(Object _target, string _fieldName) => (T)FindField(_target, _fieldName).GetValue(_target);

        static FieldInfo FindField(Object _target, string _name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = _target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(_name, flags) ?? t.GetField("<" + _name + ">k__BackingField", flags);
                if (f != null) return f;
            }
            throw new MissingFieldException(_target.GetType().Name, _name);
        }

        static object Convert(object _value, Type _type)
        {
            if (_value == null || _type.IsInstanceOfType(_value)) return _value;
            if (_value is IEnumerable items && !(_value is string))
            {
                Type et = _type.IsArray ? _type.GetElementType() : _type.GetGenericArguments()[0];
                var list = new List<object>();
                foreach (object o in items) list.Add(Convert(o, et));
                if (_type.IsArray)
                {
                    Array arr = Array.CreateInstance(et, list.Count);
                    for (int i = 0; i < list.Count; i++) arr.SetValue(list[i], i);
                    return arr;
                }
                var typed = (IList)Activator.CreateInstance(_type);
                foreach (object o in list) typed.Add(o);
                return typed;
            }
            if (_type.IsEnum) return Enum.ToObject(_type, _value);
            foreach (MethodInfo m in _type.GetMethods(BindingFlags.Public | BindingFlags.Static))
                if (m.Name == "op_Implicit" && m.ReturnType == _type && m.GetParameters()[0].ParameterType == _value.GetType()) return m.Invoke(null, new[] { _value });
            return System.Convert.ChangeType(_value, _type, CultureInfo.InvariantCulture);
        }

        public static void CallReset(MonoBehaviour _script) { Engine.Send(_script, "Reset"); }

        // Turns a built object (and its children) into a prefab asset: out of the scene, no messages, not found by Find*.
        public static GameObject MakePrefab(GameObject _root)
        {
            _root.m_Transform.m_Parent?.m_Children.Remove(_root.m_Transform);
            _root.m_Transform.m_Parent = null;
            Engine.MoveToAssets(_root);
            _root.m_ActiveSelf = true;
            return _root;
        }

        public static void SendAnimationEvent(GameObject _target, string _method, object _arg = null) { _target.SendMessage(_method, _arg); }

        public static void SendParticleCollision(GameObject _particleSystemObject, GameObject _other)
        {
            _other.SendMessage("OnParticleCollision", _particleSystemObject);
        }
    }
}
