/*
 * Launches the player upward and lets gravity, drag and ground friction act on them until a short
 * stun timer runs out. InitModule registers SetupStun on the player's damage event, and SetupStun
 * arms the timer, which makes IsApplicable true and CanEnd false until it completes.
 * StartModuleImpl applies the stored launch velocity, and FixedUpdateModule integrates it each
 * physics step.
 */
using UnityEngine;

public class StunnedModule : GroundedControllerAbilityModule
{
    [SerializeField] private CooldownTimer m_StunLength = new CooldownTimer();
    Vector2 m_startVelocity = Vector2.zero;

    private void SetupStun()
    {
        // Fixed launch of 5 units per second straight up with no horizontal part, applied in
        // StartModuleImpl.
        m_startVelocity = new Vector2(0.0f, 5.0f);

        // Setting the cooldown and then the last-use mark opens a 0.1-second window, and every new
        // hit restarts it.
        m_StunLength.SetCooldown(0.1f);
        m_StunLength.SetLastUse();
    }

    public override void InitModule(CharacterControllerBase a_CharacterController)
    {
        base.InitModule(a_CharacterController);
        m_Player.DamageTaken.AddListener(SetupStun);
    }
    protected override void StartModuleImpl()
    {
        m_ControlledCollider?.UpdateContextInfo();
        m_ControlledCollider.SetVelocity(m_startVelocity);
    }

    protected override void EndModuleImpl()
    {
        m_ControlledCollider?.UpdateContextInfo();
    }

    public override void FixedUpdateModule()
    {
        StandardMovement();
    }

    void StandardMovement()
    {
        Vector2 curVelocity = m_ControlledCollider.GetVelocity();

        Vector2 gravityVec = m_CharacterController.GetGravity();

        // Quadratic drag opposes the motion: for velocity (0,5) and drag constant k it is
        // (0,-12.5k). At zero velocity, normalized is zero, so the drag is zero.
        Vector2 dragVec = - 0.5f *
                          curVelocity.sqrMagnitude *
                          m_CharacterController.GetDragConstant() *
                          curVelocity.normalized;

        Vector2 decelerationVec = gravityVec + dragVec;

        Vector2 newVelocity = curVelocity + decelerationVec * Time.fixedDeltaTime;

        // Stopping force and friction act only on the ground, so an airborne stun loses horizontal
        // speed only to drag.
        if (m_ControlledCollider.IsGrounded())
        {
            newVelocity += m_CharacterController.GetStoppingForce(newVelocity, m_CharacterController.GetStoppingForceConstant());

            Vector2 friction = m_CharacterController.GetFriction(newVelocity,
                decelerationVec,
                m_CharacterController.GetFrictionConstant());

            newVelocity += friction;
        }

        m_ControlledCollider.UpdateWithVelocity(newVelocity);

        m_CharacterController.TryAligningWithGround();
    }

    public override bool IsApplicable()
    {
        return !m_StunLength.IsComplete;
    }

    public override bool CanEnd()
    {
        //If stun length is > 0 then we want to keep the module active.
        return m_StunLength.IsComplete;
    }

    public override string GetSpriteState()
    {
        if (!m_ControlledCollider.IsGrounded())
        {
            return "Falling";
        }
        return "Idle";
    }
}
