/*
 * Moves a capsule-collider enemy by simple force integration. Each movement call builds input
 * force, gravity and quadratic drag, integrates them over Time.fixedDeltaTime, hands the velocity
 * to the collider, then rotates toward the ground or world up. DefaultUpdateMovement integrates
 * from the collider's current velocity, with input clamping and ground friction. UpdatedMovement,
 * which the aggro module calls, keeps its own accumulated external force and adds an unclamped
 * input term each step. UpdateController caches the last ground normal and the last good velocity
 * direction, and the getters expose tuning values to modules.
 */
using UnityEngine;

public class EnemyAIGrounded : EnemyAIControllerBase
{
    #region SERIALIZED PROPERTIES
    [SerializeField] private float m_WalkForce;
    [SerializeField] private float m_WalkForceApplyLimit;
    [SerializeField] private float m_StoppingForce; 
    [SerializeField] private float m_AirControl;
    [SerializeField] private float m_AirForceApplyLimit;
    [SerializeField] private float m_DragConstant;
    [SerializeField] private float m_Gravity;
    [SerializeField] private bool m_ApplyGravityOnGround;
    [SerializeField] private bool m_ApplyGravityIntoGroundNormal;
    [SerializeField] private float m_FrictionConstant;
    [SerializeField] private bool m_AlignRotationToGroundedNormal;
    #endregion

    private Vector2 m_LastGroundedNormal;
    private Vector2 m_externalForces;


    /// <summary>
    /// Unity calls Reset when the component is added or reset in the Inspector, which fills in
    /// these defaults.
    /// </summary>
    private void Reset()
    {
        m_WalkForce = 90f;
        m_WalkForceApplyLimit = 18f;
        m_StoppingForce = 100f;
        m_AirControl = 0.6f;
        m_AirForceApplyLimit = 18f;
        m_DragConstant = 0f;
        m_Gravity = 50f;
        m_ApplyGravityOnGround = true;
        m_ApplyGravityIntoGroundNormal = true;
        m_FrictionConstant = 8f;
        m_AlignRotationToGroundedNormal = false;
    }
    protected override void UpdateController()
    {
        // The ground normal is cached only while grounded, so the last value survives jumps and
        // falls.
        if (m_ControlledCollider.IsGrounded())
        {
            m_LastGroundedNormal = m_ControlledCollider.GetGroundedInfo().GetNormal();
        }
        // Only horizontal speeds of at least 0.9 update the stored direction, so a near-stop keeps
        // the previous heading.
        if (Mathf.Abs(GetCollider().GetVelocity().x) >= 0.9f)
        {
            m_LastGoodVelocityDirection = GetCollider().GetVelocity().normalized;
        }
    }
    public void LaunchCharacter(Vector2 a_LaunchVelocity, bool a_OverridePreviousVelocity = true)
    {
        // With the override flag the launch replaces the current velocity; otherwise it is added,
        // so a current (3,0) plus a launch of (0,10) gives (3,10).
        Vector2 velocity = a_OverridePreviousVelocity ? Vector2.zero : m_ControlledCollider.GetVelocity();
        velocity += a_LaunchVelocity;
        m_ControlledCollider.SetVelocity(velocity);
    }
    public void TryAligningWithGround()
    {
        // With ground alignment on, the enemy tilts to the ground normal when grounded and rights
        // itself to world up in the air; with it off, it is kept upright in both cases.
        if (m_AlignRotationToGroundedNormal)
        {
            if (m_ControlledCollider.IsGrounded())
            {
                m_ControlledCollider.RotateToAlignWithNormal(m_ControlledCollider.GetGroundedInfo().GetNormal(), RotateMethod.FromBottom);
            }
            else
            {
                m_ControlledCollider.RotateToAlignWithNormal(Vector3.up, RotateMethod.FromBottom);
            }
        }
        else
        {
            m_ControlledCollider.RotateToAlignWithNormal(Vector3.up, RotateMethod.FromBottom);
        }
        
    }
    /// <summary>
    /// Grounded speed is ten times the walk force and airborne speed is the walk force scaled by
    /// air control; with the Reset defaults, 90 becomes 900 on ground and 54 in the air.
    /// </summary>
    public float GetMoveSpeed()
    {
        float speed = m_WalkForce;
        if (!m_ControlledCollider.IsGrounded())
        {
            speed *= m_AirControl;
        }
        else
        {
            speed *= 10f;
        }
        return speed;
    }
    public float GetInputForceApplyLimit()
    {
        return m_ControlledCollider.IsGrounded() ? m_WalkForceApplyLimit : m_AirForceApplyLimit;
    }
    /*
    Get the total stopping force to bring the velocity to zero
    just caps the force if its bigger then the velocity
    */
    public Vector2 GetStoppingForce(Vector2 a_Velocity, float a_StoppingForce)
    {
        Vector2 stopDirection = -m_ControlledCollider.GetGroundedInfo().GetWalkDirection(a_Velocity);
        Vector2 stopForce = stopDirection * a_StoppingForce * Time.fixedDeltaTime;
        // velPerFrame is the speed component against the stop direction. Returning the smaller of
        // the two lets the result cancel that component but never reverse it: a stopping force of
        // 100 at dt 0.02 gives 2, so a speed of 1 is cut to exactly zero.
        Vector2 velPerFrame = Mathf.Abs(Vector2.Dot(a_Velocity, stopDirection)) * stopDirection;
        if (velPerFrame.magnitude > stopForce.magnitude)
        {
            return stopForce;
        }
        return velPerFrame;
    }
    public Vector2 GetFriction(Vector2 a_Velocity, Vector2 a_CurrentForce, float a_FrictionConstant)
    {
       // Friction acts only on ground and uses the same cap as GetStoppingForce, so it brings
       // along-ground speed to zero without pushing it backwards.
       if (m_ControlledCollider.IsGrounded())
       {
           Vector2 frictionDirection = -m_ControlledCollider.GetGroundedInfo().GetWalkDirection(a_Velocity);
           Vector2 frictionForce = frictionDirection * a_FrictionConstant * Time.fixedDeltaTime;
           Vector2 velPerFrame = Mathf.Abs(Vector2.Dot(a_Velocity, frictionDirection)) * frictionDirection;
           if (velPerFrame.magnitude > frictionForce.magnitude)
           {
               return frictionForce;
           }
           return velPerFrame;
       }
       return Vector2.zero;
    }
    /*
        Uses the dot product to calculate if the a_InputVelocity will bring us above the limit
    */
    public Vector2 ClampInputVelocity(Vector2 a_InputMovement, Vector2 a_Velocity, float a_Limit)
    {
        // Only the part of the velocity along the input direction counts. With a limit of 18,
        // moving at 20 in the input's direction drops the input, while moving the opposite way
        // gives a negative dot and keeps it, so the enemy can still brake or turn.
        if (Vector2.Dot(a_InputMovement.normalized, a_Velocity) > a_Limit)
        {
            a_InputMovement = Vector2.zero;
        }

        return a_InputMovement;
    }
    public override void DefaultUpdateMovement(Vector2 _movementDirection)
    {
        // Vertical input is discarded, so only gravity and drag act vertically.
        _movementDirection.y = 0;
        Vector2 currentVelocity = m_ControlledCollider.GetVelocity();
        Vector2 inputMovement = _movementDirection * GetMoveSpeed();
        inputMovement = ClampInputVelocity(inputMovement, currentVelocity, GetInputForceApplyLimit());
        Vector2 gravity = GetGravity();
        // Drag grows with the square of speed and points against velocity; a zero velocity
        // normalises to zero, so it produces no drag.
        Vector2 drag = -0.5f * currentVelocity.sqrMagnitude * m_DragConstant * currentVelocity.normalized;
        Vector2 totalForce = inputMovement + gravity + drag;
        Vector2 finalVelocity = currentVelocity + totalForce * Time.fixedDeltaTime;
        // Friction is computed on the already integrated velocity, so it trims this step's result
        // rather than the previous one.
        if (m_ControlledCollider.IsGrounded())
        {
            Vector2 friction = GetFriction(finalVelocity, totalForce, m_FrictionConstant);
            finalVelocity += friction;
        }
        
        m_ControlledCollider.UpdateWithVelocity(finalVelocity);
        TryAligningWithGround();
        return;
    }
    public void UpdatedMovement(Vector2 _movementDirection)
    {
        _movementDirection.y = 0;
        // Unlike DefaultUpdateMovement, the input is neither clamped nor reduced by friction.
        // After multiplying by fixedDeltaTime it acts as a per-step velocity: 900 times 0.02 gives
        // 18 units per second on ground.
        Vector2 inputMovement = _movementDirection * GetMoveSpeed() ;
        Vector2 gravity = GetGravity();
        // Gravity and drag are integrated into m_externalForces, which carries over between calls,
        // and drag is taken from that accumulated value rather than from the collider's velocity.
        Vector2 drag = -0.5f * m_externalForces.sqrMagnitude * m_DragConstant * m_externalForces.normalized; 
        m_externalForces += (drag + gravity) * Time.fixedDeltaTime;
        
        Vector2 finalVelocity = inputMovement * Time.fixedDeltaTime + m_externalForces;
        
        m_ControlledCollider.UpdateWithVelocity(finalVelocity);
        TryAligningWithGround();
        return;
    }
    public float GetWalkForce()
    {
        return m_WalkForce;
    }
    public float GetWalkForceLimit()
    {
        return m_WalkForceApplyLimit;
    }
    public void SetWalkForceLimit(float _newWalkForceLimit)
    {
        // Changes the ground cap that ClampInputVelocity uses in DefaultUpdateMovement.
        m_WalkForceApplyLimit = _newWalkForceLimit;
    }
    public float GetStoppingForceConstant()
    {
        return m_StoppingForce;
    }
    public float GetDragConstant()
    {
        return m_DragConstant;
    }
    public Vector2 GetGravity()
    {
        Vector2 gravity = Vector2.down * m_Gravity;
        // Pointing gravity into the ground normal pushes into a slope instead of straight down; on
        // flat ground a normal of (0,1) gives (0,-50) with the defaults, the same as world down.
        if (m_ApplyGravityIntoGroundNormal)
        {
            gravity = -1 * m_ControlledCollider.GetGroundedInfo().GetNormal() * m_Gravity;
        }
        // This check runs last, so turning off gravity on ground overrides either direction
        // choice.
        if (m_ControlledCollider.IsGrounded() && !m_ApplyGravityOnGround)
        {
            gravity = Vector2.zero;
        }

        return gravity;
    }
    public float GetFrictionConstant()
    {
        return m_FrictionConstant;
    }
    public bool GetAlignsToGround()
    {
        return m_AlignRotationToGroundedNormal;
    }

    protected override string GetCurrentSpriteStateForDefault()
    {
        return "Idle";
    }
}
