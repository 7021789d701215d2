// Plain stand-in for the character-physics package of the engine side (ControlledCapsuleCollider), so the game's scripts run without it.
using UnityEngine;

public enum CapsuleResizeMethod { None, FromBottom }

// The capsule's place in the world: the character's position.
public class CapsuleTransform
{
    private Transform m_Transform;

    public CapsuleTransform(Transform _transform) { m_Transform = _transform; }

    public Vector3 GetPosition() { return m_Transform.position; }
}

// Its shape is the CapsuleCollider on the same object (centre, height along y).
public class ControlledCapsuleCollider : ControlledCollider
{
    private CapsuleCollider m_Capsule;
    private float m_DefaultLength;
    private CapsuleTransform m_CapsuleTransform;

    private CapsuleCollider GetCapsule()
    {
        if (m_Capsule == null)
        {
            m_Capsule = GetComponent<CapsuleCollider>();
            m_DefaultLength = m_Capsule.height;
        }
        return m_Capsule;
    }

    protected override Vector3 GetCenter() { return transform.position + GetCapsule().center; }
    protected override float GetHalfLength() { return GetCapsule().height * 0.5f; }

    public CapsuleTransform GetCapsuleTransform()
    {
        if (m_CapsuleTransform == null)
        {
            m_CapsuleTransform = new CapsuleTransform(transform);
        }
        return m_CapsuleTransform;
    }

    public float GetDefaultLength()
    {
        GetCapsule();
        return m_DefaultLength;
    }

    // FromBottom keeps the bottom where it is; None keeps the centre.
    public void SetLength(float _length, CapsuleResizeMethod _method, CapsuleResizeMethod _otherMethod)
    {
        CapsuleCollider capsule = GetCapsule();
        if (_method == CapsuleResizeMethod.FromBottom)
        {
            capsule.center += Vector3.up * ((_length - capsule.height) * 0.5f);
        }
        capsule.height = _length;
    }
}
