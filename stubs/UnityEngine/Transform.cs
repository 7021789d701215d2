// Plain stand-in for the Unity engine API (Transform, RectTransform), so the game's scripts run without Unity.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Vector3 m_LocalPosition;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();

        public Transform parent { get => m_Parent; set => SetParent(value, true); }
        public Transform root { get { Transform t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }
        public int childCount => m_Children.Count;
        public Transform GetChild(int _index) => m_Children[_index];
        public IEnumerator GetEnumerator() => m_Children.ToArray().GetEnumerator();

        public void SetParent(Transform _parent) { SetParent(_parent, true); }

        public void SetParent(Transform _parent, bool _worldPositionStays)
        {
            if (_parent == m_Parent) return;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool was = m_GameObject.IsLive;
            m_Parent?.m_Children.Remove(this);
            m_Parent = _parent;
            _parent?.m_Children.Add(this);
            if (_worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = _parent != null ? _parent.lossyScale : Vector3.one;
                m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            if (_parent != null && m_GameObject.m_InScene && !_parent.m_GameObject.m_InScene) Engine.MoveToAssets(m_GameObject);
            Engine.LiveChanged(m_GameObject, was);
        }

        static float Div(float _a, float _b) => _b == 0 ? 0 : _a / _b;

        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value; }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
        public Vector3 localEulerAngles { get => m_LocalRotation.eulerAngles; set => m_LocalRotation = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition);
            set => m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get
            {
                Quaternion q = m_LocalRotation;
                for (Transform t = m_Parent; t != null; t = t.m_Parent) q = t.m_LocalRotation * q;
                return q;
            }
            set => m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

        public Vector3 lossyScale
        {
            get
            {
                Vector3 s = m_LocalScale;
                for (Transform t = m_Parent; t != null; t = t.m_Parent) s = Vector3.Scale(s, t.m_LocalScale);
                return s;
            }
        }

        public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }
        public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
        /// <summary>
        /// This is read-only here, while Unity's Transform.forward also has a setter that turns the
        /// object to face the given direction.
        /// </summary>
        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 TransformPoint(Vector3 _point)
        {
            for (Transform t = this; t != null; t = t.m_Parent) _point = t.m_LocalRotation * Vector3.Scale(_point, t.m_LocalScale) + t.m_LocalPosition;
            return _point;
        }

        public Vector3 InverseTransformPoint(Vector3 _point)
        {
            if (m_Parent != null) _point = m_Parent.InverseTransformPoint(_point);
            _point = Quaternion.Inverse(m_LocalRotation) * (_point - m_LocalPosition);
            return new Vector3(Div(_point.x, m_LocalScale.x), Div(_point.y, m_LocalScale.y), Div(_point.z, m_LocalScale.z));
        }

        public Vector3 TransformDirection(Vector3 _direction) => rotation * _direction;

        public void LookAt(Transform _target) { LookAt(_target.position); }
        public void LookAt(Vector3 _worldPosition) { rotation = Quaternion.LookRotation(_worldPosition - position, Vector3.up); }

        // AddComponent<RectTransform> swaps the object's plain Transform for the new one.
        internal void ReplaceWith(Transform _new)
        {
            GameObject go = m_GameObject;
            _new.m_GameObject = go;
            _new.m_LocalPosition = m_LocalPosition;
            _new.m_LocalRotation = m_LocalRotation;
            _new.m_LocalScale = m_LocalScale;
            _new.m_Parent = m_Parent;
            if (m_Parent != null) m_Parent.m_Children[m_Parent.m_Children.IndexOf(this)] = _new;
            foreach (Transform c in m_Children) { c.m_Parent = _new; _new.m_Children.Add(c); }
            m_Children.Clear();
            go.m_Components[0] = _new;
            go.m_Transform = _new;
            m_IsDestroyed = true;
        }
    }

    // The anchored position is the pivot's offset from the anchor point: the point between the anchors (weighted by
    // the pivot) in the parent's rect, which spans the parent's sizeDelta around its pivot.
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f), pivot = new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition { get => anchoredPosition3D; set => anchoredPosition3D = new Vector3(value.x, value.y, m_LocalPosition.z); }
        /// <summary>
        /// Local position is what gets stored, so changing this object's anchors or pivot, or the
        /// parent's size or pivot, changes anchoredPosition and leaves the object where it is.
        /// Unity stores anchoredPosition and moves the object instead.
        /// </summary>
        public Vector3 anchoredPosition3D { get => m_LocalPosition - AnchorPoint(); set => m_LocalPosition = value + AnchorPoint(); }

        /// <summary>
        /// The parent's rect is its sizeDelta alone, as if its anchors met at one point. For a
        /// stretched parent, Unity also adds its anchored share of the grandparent's rect.
        /// </summary>
        Vector3 AnchorPoint() => m_Parent is RectTransform p ? (anchorMin + (anchorMax - anchorMin) * pivot - p.pivot) * p.sizeDelta : Vector2.zero;
    }
}
