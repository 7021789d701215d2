/*
 * Movement for a flying enemy, driven by EnemyAIControllerBase. DefaultUpdateMovement integrates
 * velocity each fixed step from input acceleration minus quadratic drag. It adds braking when the
 * input no longer points along the motion, then passes the result to the ControlledCollider.
 * LaunchCharacter and ClampInputVelocity set or filter velocity directly.
 */
using UnityEngine;

public class EnemyAIAir : EnemyAIControllerBase
{
    [SerializeField]
    private float m_moveSpeed;
    [SerializeField]
    private float m_DragConstant;
    [SerializeField]
    private float m_StoppingPower;
    protected override void UpdateController()
    {
        // This is the same rule as the base UpdateLastGoodDirection and runs just before it.
        // Horizontal speed below 0.9 keeps the previous direction.
        if (Mathf.Abs(this.GetCollider().GetVelocity().x) >= 0.9f)
        {
            m_LastGoodVelocityDirection = this.GetCollider().GetVelocity().normalized;
        }

    }
    public Vector2 ClampInputVelocity(Vector2 a_InputMovement, Vector2 a_Velocity, float a_Limit)
    {
        // The input is dropped entirely when the velocity already exceeds the limit along the
        // input direction. For example, input (1,0), velocity (5,0) and limit 4 give a dot of 5,
        // so the result is zero.
        if(Vector2.Dot(a_InputMovement.normalized, a_Velocity) > a_Limit)
        {
            a_InputMovement = Vector2.zero;
        }
        return a_InputMovement;
    }
    public void LaunchCharacter(Vector2 a_LaunchVelocity, bool a_OverridePreviousVelocity = true)
    {
        Vector2 velocity = m_ControlledCollider.GetVelocity();
        if (a_OverridePreviousVelocity) // if characters gets launched, without this the applying the velocity twice re launches the character
        {
            velocity = Vector2.zero;
        }
        // With the override off, the launch is added to the current velocity.
        velocity += a_LaunchVelocity;
        m_ControlledCollider.SetVelocity(velocity);
    }
    public override void DefaultUpdateMovement(Vector2 _movementDirection)
    {
        Vector2 vel = m_ControlledCollider.GetVelocity();
        Vector2 accel = _movementDirection * m_moveSpeed;
        // Drag is 0.5·|v|²·k against the motion. For example, vel (4,0) with k 0.1 gives -0.8 on
        // x.
        Vector2 drag = -0.5f * vel.sqrMagnitude * m_DragConstant * vel.normalized;
        // This uses fixedDeltaTime, so it matches being called once per physics step.
        Vector2 velocity = vel + (accel + drag) * Time.fixedDeltaTime;
        // A zero input direction gives a dot of 0, so an idle enemy also brakes.
        if (Vector2.Dot(_movementDirection, velocity) <= 0.0f)
        {
            Vector2 brakingForce = -velocity.normalized * m_StoppingPower * Time.fixedDeltaTime;
            // Braking can stop the enemy but not reverse it. A speed of 0.2 against a braking step
            // of 0.5 becomes exactly zero.
            if (brakingForce.magnitude >= velocity.magnitude)
            {
                brakingForce = -velocity;
            }
            velocity += brakingForce;
        }
        m_ControlledCollider.UpdateWithVelocity(velocity);
    }
    protected override string GetCurrentSpriteStateForDefault()
    {
        return "Idle";
    }
    public float GetMoveSpeed()
    {
        return m_moveSpeed;
    }
    public void SetMoveSpeed(float _newMoveSpeed)
    {
        m_moveSpeed = _newMoveSpeed;
    }
}
