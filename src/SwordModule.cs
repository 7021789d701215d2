/*
 * Runs a sword combo of three chained attacks, plus a dash spin chosen when attacking while moving
 * fast on the ground. InitWeapon casts the weapon variant to the sword type and divides every
 * timing by its speed multiplier. UpdateModule counts m_CurrentAttackLeft down. A press during an
 * attack sets m_AttackPressedAgain, and FixedUpdateModule moves to GetNextAttack once the
 * remaining time falls below that attack's minimum animation length. Damage is dealt by the sword
 * variant only when an animation event containing "SwordAttack" arrives. The module stays
 * applicable while attack time remains.
 */
using UnityEngine;

public class SwordModule : WeaponModuleBase
{
    /// <summary>
    /// Duration of each attack before speed scaling; StartAttack copies it into
    /// m_CurrentAttackLeft.
    /// </summary>
    [SerializeField] private float m_Attack1Length = 0.222f;
    /// <summary>
    /// Threshold on remaining time: a buffered press chains into the next attack only once
    /// m_CurrentAttackLeft drops below this, so a smaller value chains later.
    /// </summary>
    [SerializeField] private float m_MinAttack1AnimLength = 0.050f;

    [SerializeField] private float m_Attack2Length = 0.267f;
    [SerializeField] private float m_MinAttack2AnimLength = 0.05f;

    [SerializeField] private float m_Attack3Length = 0.4f;
    /// <summary>
    /// This default threshold is larger than the 0.4 s attack length, so a press buffered during
    /// attack 3 chains on the next fixed step.
    /// </summary>
    [SerializeField] private float m_MinAttack3AnimLength = 0.625f;

    [SerializeField] private float m_AttackSpinLength = 0.3f;
    /// <summary>
    /// This default equals 1.15 s, also above the spin's 0.3 s length.
    /// </summary>
    [SerializeField] private float m_MinAttackSpinAnimLength = 51.75f / 45.0f;

    [SerializeField] private Vector3 m_AttackSpherePosOffset = new Vector3(0.85f, -0.1f, 0.0f);
    [SerializeField] private float m_AttackSphereRadius;
    [SerializeField] private LayerMask m_LayerMask;

    [SerializeField] private float m_Friction = 25.0f;

    [SerializeField] private float m_StartSpeed = 10.0f;

    /// <summary>
    /// Buffered combo press, cleared each time StartAttack runs.
    /// </summary>
    bool m_AttackPressedAgain = false;

    float m_CurrentAttackLeft = 0.0f;

    SwordEffects m_swordEffects;

    enum CurrentAttack
    {
        ATTACK1,
        ATTACK2,
        ATTACK3,
        ATTACKSPIN
    }

    [SerializeField] SO_SwordDefault m_swordVariant;
    [SerializeField] CurrentAttack m_currentAttack;

    [SerializeField] SO_SoundEffect m_swordSFX;
    [SerializeField] SO_SoundEffect m_swordOverheadSFX;

    public override void InitWeapon()
    {
        m_swordVariant = (SO_SwordDefault)m_weaponVariant;
        m_speedMultiplier = m_swordVariant.GetSpeedMultiplier();

        // Dividing by the speed multiplier shortens timings for fast swords: with multiplier 2,
        // 0.222 s becomes 0.111 s.
        m_Attack1Length *= 1 / m_speedMultiplier;
        m_MinAttack1AnimLength *= 1 / m_speedMultiplier;
        m_Attack2Length *= 1 / m_speedMultiplier;
        m_MinAttack2AnimLength *= 1 / m_speedMultiplier;
        m_Attack3Length *= 1 / m_speedMultiplier;
        m_MinAttack3AnimLength *= 1 / m_speedMultiplier;
        m_AttackSpinLength *= 1 / m_speedMultiplier;
        m_MinAttackSpinAnimLength *= 1 / m_speedMultiplier;

        m_swordEffects = m_CharacterController.GetComponentInChildren<SwordEffects>();
    }

    protected override void StartModuleImpl()
    {
        m_ControlledCollider?.UpdateContextInfo();

        m_currentAttack = CurrentAttack.ATTACK1;
        // A grounded player moving at 3 or more gets the spin, facing the last velocity rather
        // than the last input, with vertical speed zeroed and horizontal speed set to
        // m_StartSpeed.
        if (m_ControlledCollider.GetVelocity().magnitude >= 3.0f && m_ControlledCollider.IsGrounded())
        {
            m_currentAttack = CurrentAttack.ATTACKSPIN;
            m_CurrentAttackDirection = m_CharacterController.GetLastGoodVelocityDirection().x > 0.0f ? 1 : -1;

            Vector2 velocity = m_ControlledCollider.GetVelocity();
            velocity.x = m_StartSpeed * m_CurrentAttackDirection;
            velocity.y = 0.0f;
            m_ControlledCollider.SetVelocity(velocity);
        }
        else
        {
            m_CurrentAttackDirection = m_CharacterController.GetLastGoodInputDirection().x > 0.0f ? 1 : -1;
        }

        StartAttack();
        m_swordEffects.ChangeEffectColour(m_swordVariant);
        SetAnimatorSpeed();
    }

    protected override void EndModuleImpl()
    {
        m_ControlledCollider?.UpdateContextInfo();

        m_spriteAnimator.LockZScaling(false);
        ResetAnimatorSpeed();
    }

    public override void FixedUpdateModule()
    {
        // The press is buffered only after time has passed since StartAttack, because the
        // remaining time equals the full length on that step.
        if(AbilityInputJustPressed() && m_CurrentAttackLeft < GetCurrentAttackLength())
        {
            m_AttackPressedAgain = true;
        }

        if (CanStartNextAttack())
        {
            m_currentAttack = GetNextAttack();
            // Each chained attack re-reads the input direction, so the player can turn between
            // hits.
            m_CurrentAttackDirection = m_CharacterController.GetLastGoodInputDirection().x > 0.0f ? 1 : -1;

            StartAttack();
        }

        Vector2 curVelocity = m_ControlledCollider.GetVelocity();

        // Same quadratic drag as elsewhere, but with no gravity term and with this module's own
        // friction constant, applied in the air too.
        Vector2 dragVec = - 0.5f *
            curVelocity.sqrMagnitude *
            m_CharacterController.GetDragConstant() *
            curVelocity.normalized;

        Vector2 newVelocity = curVelocity + dragVec * Time.fixedDeltaTime;

        Vector2 friction = m_CharacterController.GetFriction(newVelocity,
            dragVec,
            m_Friction);

        newVelocity = newVelocity + friction;

        m_ControlledCollider.UpdateWithVelocity(newVelocity);

        m_CharacterController.TryAligningWithGround();
    }

    void StartAttack()
    {
        AutoChangeDirection();

        m_CurrentAttackLeft = GetCurrentAttackLength();

        m_spriteAnimator.UpdateZScale(m_CurrentAttackDirection);
        m_spriteAnimator.LockZScaling(true);

        m_AttackPressedAgain = false;

        // Grounded regular attacks lunge at half the start speed (5 with the default of 10). The
        // spin keeps the dash speed set in StartModuleImpl.
        if (m_currentAttack != CurrentAttack.ATTACKSPIN && m_ControlledCollider.IsGrounded())
        {
            Vector2 newVel = m_ControlledCollider.GetVelocity();
            newVel.x = (m_StartSpeed/2) * (m_CurrentAttackDirection > 0.0f ? 1.0f : -1.0f);
            newVel.y = 0.0f;
            m_ControlledCollider.SetVelocity(newVel);
        }

        // Airborne attacks zero the velocity, and FixedUpdateModule adds no gravity itself.
        if (!m_ControlledCollider.IsGrounded())
        {
            m_ControlledCollider.SetVelocity(Vector3.zero);
        }
    }

    protected override void Attack()
    {
        Vector3 offset = m_AttackSpherePosOffset;
        // Mirrors the sphere offset for leftward attacks.
        offset.x = m_CurrentAttackDirection > 0.0f ? offset.x : -offset.x;
        m_swordVariant.Attack(m_CharacterController, offset, m_AttackSphereRadius, m_LayerMask);
        if(m_currentAttack == CurrentAttack.ATTACK3)
        {
            // The overhead sound plays only for the third attack.
            m_swordOverheadSFX.Play();
        }
        else
        {
            m_swordSFX.Play();
        }
    }

    public override void UpdateModule()
    {
        // Counts down in frame time, while buffering and chaining are checked in fixed steps.
        m_CurrentAttackLeft -= Time.deltaTime;
    }

    public override bool IsApplicable()
    {
        // When idle, a fresh press starts the module; once running, it continues until the current
        // attack's time runs out.
        if (!m_IsActive)
        {
            return AbilityInputJustPressed();
        }

        return m_CurrentAttackLeft > 0.0f;
    }

    public override string GetSpriteState()
    {
        switch(m_currentAttack)
        {
            case CurrentAttack.ATTACK1:
                return "Sword1";
            case CurrentAttack.ATTACK2:
                return "Sword2";
            case CurrentAttack.ATTACK3:
                return "Sword3";
            case CurrentAttack.ATTACKSPIN:
                return "SwordSpin";
            default:
                return "Sword1";
        }
    }

    bool CanStartNextAttack()
    {
        // Chaining always needs a buffered press, however little time is left.
        if (!m_AttackPressedAgain)
        {
            return false;
        }

        bool canStart = false;

        switch (m_currentAttack)
        {

            case CurrentAttack.ATTACK1:
                canStart = m_CurrentAttackLeft < m_MinAttack1AnimLength;
                break;
            case CurrentAttack.ATTACK2:
                canStart = m_CurrentAttackLeft < m_MinAttack2AnimLength;
                break;

            case CurrentAttack.ATTACK3:
                canStart = m_CurrentAttackLeft < m_MinAttack3AnimLength;
                break;

            case CurrentAttack.ATTACKSPIN:
                canStart = m_CurrentAttackLeft < m_MinAttackSpinAnimLength;
                break;

            default:
                throw new System.NotImplementedException();
        }

        return canStart;
    }

    float GetCurrentAttackLength()
    {
        switch (m_currentAttack)
        {

            case CurrentAttack.ATTACK1:
                return m_Attack1Length;

            case CurrentAttack.ATTACK2:
                return m_Attack2Length;

            case CurrentAttack.ATTACK3:
                return m_Attack3Length;

            case CurrentAttack.ATTACKSPIN:
                return m_AttackSpinLength;

            default:
                throw new System.NotImplementedException();
        }
    }

    CurrentAttack GetNextAttack()
    {
        switch (m_currentAttack)
        {
            case CurrentAttack.ATTACK1:
                return CurrentAttack.ATTACK2;

            case CurrentAttack.ATTACK2:
                return CurrentAttack.ATTACK3;

            case CurrentAttack.ATTACK3:
                // Both the third attack and the spin lead back to ATTACK1, so the combo loops.
                return CurrentAttack.ATTACK1;

            case CurrentAttack.ATTACKSPIN:
                return CurrentAttack.ATTACK1;

            default:
                throw new System.NotImplementedException();
        }
    }

    protected override void HandleAnimationEvent(string message)
    {
        // Substring match, so any event message containing this text triggers a hit.
        if(message.Contains("SwordAttack"))
        {
            Attack();
        }
    }

    void OnDrawGizmosSelected()
    {
        Vector3 offset = m_AttackSpherePosOffset;
        // The gizmo uses the character position and the last input direction rather than the
        // sprite transform.
        offset.x = m_CharacterController.GetLastGoodInputDirection().x > 0.0f ? offset.x : -offset.x;
        //Draw Attack Sphere!
        Gizmos.DrawWireSphere(m_CharacterController.transform.position + offset, m_AttackSphereRadius);
    }
}
