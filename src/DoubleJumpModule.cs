using UnityEngine;

public class DoubleJumpModule : GroundedControllerAbilityModule
{
    private bool m_HasJumped;

    protected override void StartModuleImpl()
    {
        m_HasJumped = true;
    }

    public override void FixedUpdateModule()
    {
        Vector2 velocity = m_ControlledCollider.GetVelocity();
        velocity.y = m_CharacterController.GetJumpVelocity();
        m_ControlledCollider.UpdateWithVelocity(velocity);
    }

    public override bool IsApplicable()
    {
        // One Jump press in the air per time off the ground; the jump itself takes one step.
        if (m_ControlledCollider.IsGrounded())
        {
            m_HasJumped = false;
            return false;
        }
        return !m_IsActive && !m_HasJumped && GetButtonInput("Jump").m_WasJustPressed;
    }

    public override string GetSpriteState()
    {
        return "Jump";
    }
}
