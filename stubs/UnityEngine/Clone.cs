// Plain stand-in for the Unity engine's serializer as Instantiate uses it, so the game's scripts run without Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        const int MaxDepth = 10;
        static readonly object Skip = new object();
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        // The engine's own types (their state is native in Unity) copy every field; scripts follow Unity's serializer rules.
        static bool IsEngine(Type _t) => _t.Assembly == typeof(Object).Assembly && _t.Namespace != null && (_t.Namespace.StartsWith("UnityEngine") || _t.Namespace == "TMPro");

        static bool IsCoreBase(Type _t) => _t == typeof(Object) || _t == typeof(Component) || _t == typeof(Behaviour) || _t == typeof(MonoBehaviour)
            || _t == typeof(ScriptableObject) || _t == typeof(Transform) || _t == typeof(object) || _t == typeof(ValueType);

        // The fields that are copied for a type, base classes included.
        static FieldInfo[] SerializedFields(Type _type)
        {
            if (s_Fields.TryGetValue(_type, out FieldInfo[] cached)) return cached;
            var list = new List<FieldInfo>();
            for (Type t = _type; t != null && !IsCoreBase(t); t = t.BaseType)
            {
                bool engine = IsEngine(t);
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!engine && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || !IsSerializable(f.FieldType))) continue;
                    list.Add(f);
                }
            }
            return s_Fields[_type] = list.ToArray();
        }

        static bool IsSerializable(Type _t)
        {
            if (_t.IsArray) return _t.GetArrayRank() == 1 && IsElement(_t.GetElementType());
            if (_t.IsGenericType && _t.GetGenericTypeDefinition() == typeof(List<>)) return IsElement(_t.GetGenericArguments()[0]);
            return IsElement(_t);
        }

        static bool IsElement(Type _t)
        {
            if (_t.IsPrimitive || _t.IsEnum || _t == typeof(string) || typeof(Object).IsAssignableFrom(_t)) return true;
            if (_t.IsArray || _t.IsInterface || _t.IsAbstract || _t == typeof(object) || typeof(Delegate).IsAssignableFrom(_t)) return false;
            if (_t.IsGenericType && _t.GetGenericTypeDefinition() == typeof(List<>)) return false;
            // Library types marked [Serializable], such as DateTime or Dictionary, pass this test
            // here, so Instantiate writes those fields on the clone and FillDefaults gives a null
            // Dictionary a new empty one. In the example of a DateTime, the clone keeps the
            // original's value; in the example of a Dictionary, the clone gets a new empty one,
            // because none of its private fields count as serialized. Unity serializes neither
            // type and leaves such fields as the clone's constructor set them.
            return IsEngine(_t) || _t.IsDefined(typeof(SerializableAttribute), false);
        }

        static bool NeedsDefault(Type _t) => _t == typeof(string) || _t.IsArray || (!_t.IsValueType && !typeof(Object).IsAssignableFrom(_t));

        static object NewDefault(Type _t, int _depth)
        {
            if (_t == typeof(string)) return "";
            if (_t.IsArray) return Array.CreateInstance(_t.GetElementType(), 0);
            if (_depth >= MaxDepth || _t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
            object o = Activator.CreateInstance(_t, true);
            if (!IsEngine(_t)) Fill(o, _depth + 1);
            return o;
        }

        // Like Unity's serializer, a script's serialized fields are never null (except object references).
        internal static void FillDefaults(object _obj) { Fill(_obj, 0); }

        static void Fill(object _obj, int _depth)
        {
            foreach (FieldInfo f in SerializedFields(_obj.GetType()))
            {
                if (IsEngine(f.DeclaringType)) continue;
                Type ft = f.FieldType;
                if (NeedsDefault(ft))
                {
                    if (f.GetValue(_obj) == null) f.SetValue(_obj, NewDefault(ft, _depth));
                }
                else if (ft.IsValueType && !ft.IsPrimitive && !ft.IsEnum && !IsEngine(ft) && _depth < MaxDepth)
                {
                    object boxed = f.GetValue(_obj);
                    Fill(boxed, _depth + 1);
                    f.SetValue(_obj, boxed);
                }
            }
        }

        internal static Component Construct(Type _type)
        {
            var c = (Component)Activator.CreateInstance(_type, true);
            if (!IsEngine(_type)) FillDefaults(c);
            return c;
        }

        // ---- Instantiate ----

        class Context
        {
            public readonly Dictionary<object, object> m_Map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
        }

        internal static Object Instantiate(Object _original, Transform _parent, bool _placed, Vector3 _position, Quaternion _rotation)
        {
            if (!_original) throw new ArgumentException("The Object you want to instantiate is null.");
            var ctx = new Context();
            if (_original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                ctx.m_Map[so] = copy;
                CopyFields(so, copy, ctx, 0);
                copy.m_Name = so.m_Name + "(Clone)";
                Engine.Send(copy, "Awake");
                Engine.Send(copy, "OnEnable");
                return copy;
            }
            if (!(_original is GameObject) && !(_original is Component))
            {
                Object copy = _original.ShallowCopy();
                ctx.m_Map[_original] = copy;
                CopyFields(_original, copy, ctx, 0);
                copy.m_Name = _original.m_Name + "(Clone)";
                return copy;
            }

            GameObject src = _original is Component oc ? oc.gameObject : (GameObject)_original;
            bool inScene = _parent == null || _parent.m_GameObject.m_InScene;
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CloneTree(src, ctx, pairs);
            root.m_Name = src.m_Name + "(Clone)";
            foreach (var p in pairs) CopyComponent(p.Key, p.Value, ctx);

            Transform rt = root.m_Transform, st = src.m_Transform;
            if (_parent == null)
            {
                rt.m_LocalPosition = _placed ? _position : st.position;
                rt.m_LocalRotation = _placed ? _rotation : st.rotation;
            }
            else
            {
                rt.m_Parent = _parent;
                _parent.m_Children.Add(rt);
                if (_placed) { rt.position = _position; rt.rotation = _rotation; }
            }
            if (inScene) Register(root);
            Engine.ActivateNew(root);
            return _original is Component ? (Object)ctx.m_Map[_original] : root;
        }

        static void Register(GameObject _go)
        {
            _go.m_InScene = true;
            Engine.s_Scene.Add(_go);
            foreach (Transform c in _go.m_Transform.m_Children) Register(c.m_GameObject);
        }

        static GameObject CloneTree(GameObject _src, Context _ctx, List<KeyValuePair<Component, Component>> _pairs)
        {
            var go = new GameObject(_src.m_Name, _src.m_Transform.GetType(), false);
            go.m_ActiveSelf = _src.m_ActiveSelf;
            go.tag = _src.tag;
            go.layer = _src.layer;
            _ctx.m_Map[_src] = go;
            Transform st = _src.m_Transform, t = go.m_Transform;
            t.m_LocalPosition = st.m_LocalPosition;
            t.m_LocalRotation = st.m_LocalRotation;
            t.m_LocalScale = st.m_LocalScale;
            _ctx.m_Map[st] = t;
            _pairs.Add(new KeyValuePair<Component, Component>(st, t));
            for (int i = 1; i < _src.m_Components.Count; i++)
            {
                Component sc = _src.m_Components[i];
                Component c = (Component)Activator.CreateInstance(sc.GetType(), true);
                c.m_GameObject = go;
                go.m_Components.Add(c);
                _ctx.m_Map[sc] = c;
                _pairs.Add(new KeyValuePair<Component, Component>(sc, c));
            }
            foreach (Transform child in st.m_Children)
            {
                GameObject cc = CloneTree(child.m_GameObject, _ctx, _pairs);
                cc.m_Transform.m_Parent = t;
                t.m_Children.Add(cc.m_Transform);
            }
            return go;
        }

        static void CopyComponent(Component _src, Component _dst, Context _ctx)
        {
            if (_src is Behaviour sb) ((Behaviour)_dst).m_Enabled = sb.m_Enabled;
            CopyFields(_src, _dst, _ctx, 0);
        }

        static void CopyFields(object _src, object _dst, Context _ctx, int _depth)
        {
            foreach (FieldInfo f in SerializedFields(_src.GetType()))
            {
                object v = CopyValue(f.GetValue(_src), f.FieldType, IsEngine(f.DeclaringType), _ctx, _depth);
                if (v != Skip) f.SetValue(_dst, v);
            }
        }

        static object CopyValue(object _v, Type _declared, bool _engine, Context _ctx, int _depth)
        {
            if (_v == null) return _engine || !NeedsDefault(_declared) ? null : NewDefault(_declared, _depth);
            Type t = _v.GetType();
            if (t.IsPrimitive || t.IsEnum || _v is string || _v is decimal) return _v;
            if (_v is Object o) return _ctx.m_Map.TryGetValue(o, out object mapped) ? mapped : o;
            if (_v is Delegate || _depth >= MaxDepth) return Skip;
            if (_engine && _ctx.m_Map.TryGetValue(_v, out object seen)) return seen;
            if (_v is UnityEventBase ev)
            {
                var copy = (UnityEventBase)Activator.CreateInstance(t, true);
                foreach (UnityEventBase.Persistent p in ev.m_Persistent)
                    copy.m_Persistent.Add(new UnityEventBase.Persistent
                    {
                        m_Target = (Object)CopyValue(p.m_Target, typeof(Object), true, _ctx, _depth + 1),
                        m_Method = p.m_Method,
                        m_Argument = p.m_Argument is Object ao ? CopyValue(ao, typeof(Object), true, _ctx, _depth + 1) : p.m_Argument,
                    });
                return copy;
            }
            if (t.IsArray)
            {
                var src = (Array)_v;
                Type et = t.GetElementType();
                Array arr = Array.CreateInstance(et, src.Length);
                if (_engine) _ctx.m_Map[_v] = arr;
                for (int i = 0; i < src.Length; i++)
                {
                    object e = CopyValue(src.GetValue(i), et, _engine, _ctx, _depth + 1);
                    arr.SetValue(e == Skip ? null : e, i);
                }
                return arr;
            }
            if (_v is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(t);
                if (_engine) _ctx.m_Map[_v] = copy;
                Type et = t.GetGenericArguments()[0];
                foreach (object item in list) { object e = CopyValue(item, et, _engine, _ctx, _depth + 1); copy.Add(e == Skip ? null : e); }
                return copy;
            }
            if (_engine && _v is IDictionary dict)
            {
                var copy = (IDictionary)Activator.CreateInstance(t);
                _ctx.m_Map[_v] = copy;
                foreach (DictionaryEntry e in dict) copy[e.Key] = CopyValue(e.Value, typeof(object), true, _ctx, _depth + 1);
                return copy;
            }
            if (t.IsValueType)
            {
                if (!_engine && !IsElement(t)) return Skip;
                object box = RuntimeHelpers.GetObjectValue(_v);
                CopyFields(_v, box, _ctx, _depth + 1);
                return box;
            }
            if (!_engine && !IsElement(t)) return Skip;
            object obj = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            if (_engine) _ctx.m_Map[_v] = obj;
            CopyFields(_v, obj, _ctx, _depth + 1);
            return obj;
        }
    }
}
