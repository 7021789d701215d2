// Plain stand-in for the character-physics package of the engine side (ControlledCollider), so the game's scripts run without it.
using System.Collections.Generic;
using UnityEngine;

public enum RotateMethod { FromBottom }

// One contact of the character: the ground it stands on.
public class CollisionInfo
{
    private Vector2 m_Point;
    private Vector2 m_Normal;
    private Collider m_Collider;

    public CollisionInfo(Vector2 _point, Vector2 _normal, Collider _collider)
    {
        m_Point = _point;
        m_Normal = _normal;
        m_Collider = _collider;
    }

    public Vector2 GetPoint() { return m_Point; }
    public Vector2 GetNormal() { return m_Normal; }
    public Collider GetCollider() { return m_Collider; }

    // Along the surface (perpendicular to the normal), on the side the velocity points to.
    public Vector2 GetWalkDirection(Vector2 _velocity)
    {
        Vector2 walk = new Vector2(m_Normal.y, -m_Normal.x);
        return Vector2.Dot(walk, _velocity) < 0 ? -walk : walk;
    }
}

// Moves its object by a velocity; ground under the shape is found with a ray on the "Level" layer.
public abstract class ControlledCollider : MonoBehaviour
{
    [SerializeField] protected float m_GroundedDistance = 0.1f;

    protected Vector2 m_Velocity;
    protected bool m_IsGrounded;
    protected CollisionInfo m_GroundedInfo = new CollisionInfo(Vector2.zero, Vector2.up, null);
    protected List<CollisionInfo> m_Contacts = new List<CollisionInfo>();

    // World centre of the shape and the distance from it down to the shape's bottom.
    protected abstract Vector3 GetCenter();
    protected abstract float GetHalfLength();

    public Vector2 GetVelocity() { return m_Velocity; }
    public void SetVelocity(Vector2 _velocity) { m_Velocity = _velocity; }
    public void SetPosition(Vector3 _position) { transform.position = _position; }
    public void SetRotation(Quaternion _rotation) { transform.rotation = _rotation; }
    public bool IsGrounded() { return m_IsGrounded; }
    public CollisionInfo GetGroundedInfo() { return m_GroundedInfo; }
    public List<CollisionInfo> GetCollisionInfo() { return m_Contacts; }
    public void ClearColPoints() { m_Contacts.Clear(); }

    public void RotateToAlignWithNormal(Vector2 _normal, RotateMethod _method)
    {
        transform.up = _normal;
    }

    public void UpdateWithVelocity(Vector2 _velocity)
    {
        m_Velocity = _velocity;
        Vector3 move = _velocity * Time.fixedDeltaTime;
        RaycastHit hit;
        // A fall stops on the top of the level below instead of passing through it.
        if (move.y < 0 && CastDown(-move.y, out hit))
        {
            move.y = Mathf.Max(move.y, hit.point.y - GetBottom());
        }
        transform.position += move;
    }

    public void UpdateContextInfo()
    {
        RaycastHit hit;
        m_IsGrounded = CastDown(m_GroundedDistance, out hit);
        m_Contacts.Clear();
        if (!m_IsGrounded)
        {
            m_GroundedInfo = new CollisionInfo(transform.position, Vector2.up, null);
            return;
        }
        m_GroundedInfo = new CollisionInfo(hit.point, hit.normal, hit.collider);
        m_Contacts.Add(m_GroundedInfo);
        if (m_Velocity.y <= 0)
        {
            // Landed: stand on the top and drop the downward speed.
            transform.position += Vector3.up * (hit.point.y - GetBottom());
            m_Velocity.y = 0;
        }
    }

    private float GetBottom()
    {
        return GetCenter().y - GetHalfLength();
    }

    private bool CastDown(float _below, out RaycastHit _hit)
    {
        // Cast from the centre, so a shape that sank into the ground still finds its top.
        return Physics.Raycast(GetCenter(), Vector3.down, out _hit, GetHalfLength() + _below, 1 << LayerMask.NameToLayer("Level"));
    }
}
