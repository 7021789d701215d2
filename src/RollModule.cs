/*
 * Runs a timed dodge roll. Starting it sets the horizontal speed from the last input direction,
 * grants immunity for slightly less than the roll length, and plays a sound. Each physics step
 * then applies doubled quadratic drag, gravity and friction to the velocity. The roll ends when
 * its length timer completes, or earlier once the minimum length has passed and the input points
 * against the motion. The cooldown timer starts only when the roll ends, so it is measured from
 * the roll's end.
 */
using UnityEngine;

public class RollModule : GroundedControllerAbilityModule
{
    [SerializeField]
    private CooldownTimer m_RollLength = new CooldownTimer();

    [SerializeField]
    private CooldownTimer m_RollCooldown = new CooldownTimer();

    [SerializeField]
    private CooldownTimer m_MinRollLength = new CooldownTimer();

    [SerializeField]
    private float m_StartSpeed;

    [SerializeField]
    private SO_SoundEffect m_rollSFX;

    public override void InitModule(CharacterControllerBase a_CharacterController)
    {
        base.InitModule(a_CharacterController);
        // Fetched after base initialisation; StartModuleImpl uses m_Player for immunity.
        m_Player = m_CharacterController.GetComponent<Player>();
    }

    protected override void StartModuleImpl()
    {
        if (m_ControlledCollider != null)
        {
            m_ControlledCollider.UpdateContextInfo();
        }
        m_RollLength.SetLastUse();
        m_MinRollLength.SetLastUse();

        // Immunity stops 0.1 s before the roll does. For example, a 0.5 s roll gives 0.4 s of
        // immunity.
        m_Player.SetImmunity(m_RollLength.CooldownInSeconds - 0.1f);

        Roll();
        m_rollSFX.Play();
    }

    protected override void EndModuleImpl()
    {
        if (m_ControlledCollider != null)
        {
            m_ControlledCollider.UpdateContextInfo();
        }
        m_RollCooldown.SetLastUse();
    }

    public override void FixedUpdateModule()
    {
        Vector2 currentVelocity = m_ControlledCollider.GetVelocity();
        // Quadratic drag opposes the motion. For example, with velocity (4,0) and a drag constant
        // of 0.1, this gives -0.5*16*0.1 = -0.8 along x, which the next line doubles to -1.6.
        Vector2 dragAcceleration = -0.5f * currentVelocity.sqrMagnitude * m_CharacterController.GetDragConstant() * currentVelocity.normalized;
        dragAcceleration *= 2.0f; // We boost it for a little more control, when being influenced by in-air external forces
        Vector2 externalForceAcceleration = m_CharacterController.GetGravity();
        Vector2 totalAcceleration = dragAcceleration + externalForceAcceleration;

        Vector2 newVelocity = currentVelocity + totalAcceleration * Time.fixedDeltaTime;
        // Friction is computed from the velocity after drag and gravity, then added to it.
        Vector2 friction = m_CharacterController.GetFriction(newVelocity, totalAcceleration, 8.0f);
        newVelocity += friction;

        m_ControlledCollider.UpdateWithVelocity(newVelocity);
        m_CharacterController.TryAligningWithGround();
    }

    public override bool IsApplicable()
    {
        if (m_IsActive)
        {
            // The check counts only strict opposite signs, so zero input or zero horizontal
            // velocity never ends the roll early.
            if ((m_CharacterController.GetDirectedInputMovement().x < 0.0f
                && m_ControlledCollider.GetVelocity().x > 0.0f)
                || (m_CharacterController.GetDirectedInputMovement().x > 0.0f
                && m_ControlledCollider.GetVelocity().x < 0.0f))
            {
                if (m_MinRollLength.IsComplete)
                {
                    return false;
                }                
            }
            return !m_RollLength.IsComplete;
        }
        else
        {
            // The cooldown completes only after it was set at the previous roll's end, so a new
            // roll cannot begin straight after one finishes.
            return DoesInputExist("Roll") && GetButtonInput("Roll").m_WasJustPressed && m_RollCooldown.IsComplete;
        }
    }

    public override string GetSpriteState()
    {
        return "Roll";
    }

    private void Roll()
    {
        Vector2 velocity = m_ControlledCollider.GetVelocity(); 
        // Only x is replaced, so vertical velocity carries over. The input x scales the start
        // speed by its magnitude as well as its sign.
        velocity.x = m_CharacterController.GetLastGoodInputDirection().x * m_StartSpeed;
        m_ControlledCollider.SetVelocity(velocity);
    }
}
