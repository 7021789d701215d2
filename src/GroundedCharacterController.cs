/*
 * UpdateController records facing, velocity direction and the Jump press time each step, before
 * modules are chosen. DefaultUpdateMovement builds this step's velocity from input, gravity and
 * drag, and on the ground it also applies stopping, friction and a cached jump. It then hands the
 * result to the collider. Public getters and force helpers expose the same constants and math to
 * ability modules such as the double jump.
 */
using UnityEngine;

/// <summary>
/// Ground-bound player movement with the physics of EnemyAIGrounded: walk input, gravity and drag
/// are forces scaled by Time.fixedDeltaTime; friction and stopping are velocity changes capped so
/// they can't reverse motion. A Jump press is cached for m_JumpCacheTime and jumps once grounded.
/// </summary>
public class GroundedCharacterController : CharacterControllerBase
{
    [SerializeField] private float m_WalkForce = 30f;
    /// <summary>
    /// Walk input is dropped for a step once the grounded velocity along the input direction
    /// exceeds this.
    /// </summary>
    [SerializeField] private float m_WalkForceApplyLimit = 18f;
    [SerializeField] private float m_StoppingForce = 100f;
    /// <summary>
    /// Multiplies m_WalkForce in the air; on the ground GetMoveSpeed uses ten times m_WalkForce
    /// instead.
    /// </summary>
    [SerializeField] private float m_AirControl = 0.6f;
    [SerializeField] private float m_AirForceApplyLimit = 18f;
    [SerializeField] private float m_DragConstant = 0f;
    [SerializeField] private float m_Gravity = 50f;
    [SerializeField] private bool m_ApplyGravityOnGround = true;
    /// <summary>
    /// When set, gravity points against the grounded normal instead of straight down.
    /// </summary>
    [SerializeField] private bool m_ApplyGravityIntoGroundNormal = true;
    [SerializeField] private float m_FrictionConstant = 8f;
    [SerializeField] private bool m_AlignRotationToGroundedNormal = false;
    [SerializeField] private float m_JumpVelocity = 15f;
    [SerializeField] private float m_JumpCacheTime = 0.15f;

    private Vector2 m_LastGoodInputDirection = Vector2.right;
    private Vector2 m_LastGoodVelocityDirection = Vector2.right;
    /// <summary>
    /// Negative infinity means no cached press: Time.time minus it is infinite, so it is never
    /// within the cache time.
    /// </summary>
    private float m_LastJumpPressTime = float.NegativeInfinity;

    protected override void UpdateController()
    {
        float inputX = GetDirectedInputMovement().x;
        // Zero input keeps the previous direction, so facing persists after the stick is released.
        if (inputX != 0)
        {
            m_LastGoodInputDirection = inputX > 0 ? Vector2.right : Vector2.left;
        }
        // As for the enemy: refreshed only at horizontal speed 0.9 or above.
        if (Mathf.Abs(m_ControlledCollider.GetVelocity().x) >= 0.9f)
        {
            m_LastGoodVelocityDirection = m_ControlledCollider.GetVelocity().normalized;
        }
        if (m_PlayerInput.GetButton("Jump").m_WasJustPressed)
        {
            // The press time is stamped here and consumed in DefaultUpdateMovement, so a press
            // made shortly before landing still jumps.
            m_LastJumpPressTime = Time.time;
        }
    }

    protected override void DefaultUpdateMovement()
    {
        Vector2 currentVelocity = m_ControlledCollider.GetVelocity();
        Vector2 inputDirection = new Vector2(GetDirectedInputMovement().x, 0);
        // With the defaults on the ground the input force is 300. It is dropped entirely when the
        // speed along the input exceeds 18. For example, moving right at 19 gives no walk force
        // that step.
        Vector2 inputMovement = ClampInputVelocity(inputDirection * GetMoveSpeed(), currentVelocity, GetInputForceApplyLimit());
        // Drag opposes velocity with magnitude 0.5 * speed² * m_DragConstant, which is zero by
        // default. At zero velocity, normalized is zero, so drag is zero.
        Vector2 drag = -0.5f * currentVelocity.sqrMagnitude * m_DragConstant * currentVelocity.normalized;
        Vector2 totalForce = inputMovement + GetGravity() + drag;
        Vector2 finalVelocity = currentVelocity + totalForce * Time.fixedDeltaTime;
        if (m_ControlledCollider.IsGrounded())
        {
            // Stopping applies only when there is no horizontal input; walking is slowed by
            // friction alone.
            if (inputDirection.x == 0)
            {
                finalVelocity += GetStoppingForce(finalVelocity, m_StoppingForce);
            }
            // Friction is computed on the velocity already reduced by stopping, so the two
            // together still cannot reverse motion.
            finalVelocity += GetFriction(finalVelocity, totalForce, m_FrictionConstant);

            if (GetJumpIsCached())
            {
                finalVelocity.y = m_JumpVelocity;
                // Cleared so the same press cannot trigger a second jump on the next grounded
                // step.
                m_LastJumpPressTime = float.NegativeInfinity;
            }
        }

        m_ControlledCollider.UpdateWithVelocity(finalVelocity);
        TryAligningWithGround();
    }

    public void LaunchCharacter(Vector2 a_LaunchVelocity, bool a_OverridePreviousVelocity = true)
    {
        // Overriding discards the current velocity. Otherwise the launch adds to it, for example
        // (5,0) plus (0,10) gives (5,10).
        Vector2 velocity = a_OverridePreviousVelocity ? Vector2.zero : m_ControlledCollider.GetVelocity();
        velocity += a_LaunchVelocity;
        m_ControlledCollider.SetVelocity(velocity);
    }

    public void TryAligningWithGround()
    {
        if (m_AlignRotationToGroundedNormal && m_ControlledCollider.IsGrounded())
        {
            m_ControlledCollider.RotateToAlignWithNormal(m_ControlledCollider.GetGroundedInfo().GetNormal(), RotateMethod.FromBottom);
        }
        else
        {
            // When airborne, or when alignment is off, the collider is turned back upright.
            m_ControlledCollider.RotateToAlignWithNormal(Vector3.up, RotateMethod.FromBottom);
        }
    }

    /// <summary>
    /// The "Move" input as it stands this step.
    /// </summary>
    public Vector2 GetDirectedInputMovement()
    {
        return m_PlayerInput.GetDirInput("Move").m_Vector;
    }

    /// <summary>
    /// Left or right: the side of the last non-zero horizontal input (right at start).
    /// </summary>
    public Vector2 GetLastGoodInputDirection()
    {
        return m_LastGoodInputDirection;
    }

    public Vector2 GetLastGoodVelocityDirection()
    {
        return m_LastGoodVelocityDirection;
    }

    /// <summary>
    /// A Jump press not yet used by a jump, made within the last m_JumpCacheTime seconds.
    /// </summary>
    public bool GetJumpIsCached()
    {
        // For example, a press at 2.00 s with a cache time of 0.15 stays cached through 2.15 s.
        return Time.time - m_LastJumpPressTime <= m_JumpCacheTime;
    }

    private float GetMoveSpeed()
    {
        // With the defaults this is 300 on the ground and 30 * 0.6 = 18 in the air.
        return m_ControlledCollider.IsGrounded() ? m_WalkForce * 10f : m_WalkForce * m_AirControl;
    }

    private float GetInputForceApplyLimit()
    {
        return m_ControlledCollider.IsGrounded() ? m_WalkForceApplyLimit : m_AirForceApplyLimit;
    }

    private Vector2 ClampInputVelocity(Vector2 a_InputMovement, Vector2 a_Velocity, float a_Limit)
    {
        // Past the limit along the input direction, the whole input is dropped.
        if (Vector2.Dot(a_InputMovement.normalized, a_Velocity) > a_Limit)
        {
            return Vector2.zero;
        }
        return a_InputMovement;
    }

    public Vector2 GetStoppingForce(Vector2 a_Velocity, float a_StoppingForce)
    {
        return CappedAgainstWalk(a_Velocity, a_StoppingForce);
    }

    public Vector2 GetFriction(Vector2 a_Velocity, Vector2 a_CurrentForce, float a_FrictionConstant)
    {
        if (m_ControlledCollider.IsGrounded())
        {
            return CappedAgainstWalk(a_Velocity, a_FrictionConstant);
        }
        return Vector2.zero;
    }

    // A change against the walk direction of a_Constant per second, capped at the velocity along it.
    private Vector2 CappedAgainstWalk(Vector2 a_Velocity, float a_Constant)
    {
        Vector2 direction = -m_ControlledCollider.GetGroundedInfo().GetWalkDirection(a_Velocity);
        Vector2 force = direction * a_Constant * Time.fixedDeltaTime;
        // Velocity component along the opposing direction, taken as a positive amount so it points
        // the same way as force.
        Vector2 velPerFrame = Mathf.Abs(Vector2.Dot(a_Velocity, direction)) * direction;
        // For example, with a fixed step of 0.02 and a constant of 100 the change is 2 per step. A
        // speed of 1.5 along the walk direction gets only 1.5 back, so motion stops exactly
        // instead of reversing.
        return velPerFrame.magnitude > force.magnitude ? force : velPerFrame;
    }

    public Vector2 GetGravity()
    {
        Vector2 gravity = Vector2.down * m_Gravity;
        if (m_ApplyGravityIntoGroundNormal)
        {
            gravity = -1 * m_ControlledCollider.GetGroundedInfo().GetNormal() * m_Gravity;
        }
        // The grounded check comes last, so it overrides either gravity direction when gravity is
        // off on the ground.
        if (m_ControlledCollider.IsGrounded() && !m_ApplyGravityOnGround)
        {
            gravity = Vector2.zero;
        }
        return gravity;
    }

    public float GetJumpVelocity()
    {
        return m_JumpVelocity;
    }

    public float GetDragConstant()
    {
        return m_DragConstant;
    }

    public float GetStoppingForceConstant()
    {
        return m_StoppingForce;
    }

    public float GetFrictionConstant()
    {
        return m_FrictionConstant;
    }

    protected override string GetCurrentSpriteStateForDefault()
    {
        if (!m_ControlledCollider.IsGrounded())
        {
            // Airborne, rising shows Jump, and zero or falling vertical speed shows Falling.
            return m_ControlledCollider.GetVelocity().y > 0 ? "Jump" : "Falling";
        }
        // Grounded, the state follows input, not velocity, so sliding without input shows Idle.
        return GetDirectedInputMovement().x != 0 ? "Run" : "Idle";
    }
}
