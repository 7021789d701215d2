/*
 * Runs a five-step melee combo that cycles through three timing profiles: steps one and three
 * share the first length and animation, steps two and four the second, and step five the third.
 * FixedUpdateModule buffers a press made during a swing. Once the remaining time falls below that
 * step's minimum, the next step starts with a fresh countdown, re-read facing and zero velocity.
 * Damage is applied only on the animation's dagger event, through the variant's sphere check at a
 * mirrored offset. If no press is buffered before the countdown expires, IsApplicable turns false.
 */
using System.Linq;
using UnityEngine;

public class DaggerModule : WeaponModuleBase
{
    enum CurrentAttack { ATTACK1, ATTACK2, ATTACK3, ATTACK4, ATTACK5 }

    [SerializeField] Vector3 m_AttackSpherePosOffset = new Vector3(0.85f, -0.1f, 0);
    [SerializeField] float m_AttackSphereRadius = 0;
    [SerializeField] LayerMask m_LayerMask;
    [SerializeField] float m_Attack1Length = 0.283f, m_Attack2Length = 0.55f, m_Attack3Length = 0.817f;
    [SerializeField] float m_MinAttack1AnimLength = 0.05f, m_MinAttack2AnimLength = 0.05f, m_MinAttack3AnimLength = 0.625f;
    [SerializeField] float m_Friction = 25f;
    [SerializeField] float m_StartSpeed = 10f;

    bool m_AttackPressedAgain = false;
    float m_CurrentAttackLeft = 0;
    SwordEffects m_swordEffects;
    [SerializeField] SO_DaggerDefault m_daggerVariant;
    [SerializeField] CurrentAttack m_currentAttack;
    [SerializeField] SO_SoundEffect m_soundEffect;

    public override void InitWeapon()
    {
        m_daggerVariant = (SO_DaggerDefault)m_weaponVariant;
        m_speedMultiplier = m_daggerVariant.GetSpeedMultiplier();
        // Every length and combo window is divided by the variant's speed; at multiplier 2, attack
        // one lasts 0.1415 s with a 0.025 s window. Each call divides again, so this must run
        // once.
        m_Attack1Length /= m_speedMultiplier;
        m_MinAttack1AnimLength /= m_speedMultiplier;
        m_Attack2Length /= m_speedMultiplier;
        m_MinAttack2AnimLength /= m_speedMultiplier;
        m_Attack3Length /= m_speedMultiplier;
        m_MinAttack3AnimLength /= m_speedMultiplier;

        // StartModuleImpl uses this without a null check, so the character needs a SwordEffects
        // child.
        m_swordEffects = m_CharacterController.GetComponentInChildren<SwordEffects>();
    }

    protected override void StartModuleImpl()
    {  
        m_ControlledCollider?.UpdateContextInfo();

        // Set before StartAttack, which reads the length for the current step.
        m_currentAttack = CurrentAttack.ATTACK1;
        StartAttack();
        m_swordEffects.ChangeEffectColour(m_daggerVariant);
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
        // The countdown must already be below the full length, so a press seen before any time has
        // elapsed on the new swing is not buffered.
        if (AbilityInputJustPressed() && m_CurrentAttackLeft < GetCurrentAttackLength())
        {
            m_AttackPressedAgain = true;
        }
        // For example, attack one at default values: a buffered press starts attack two once less
        // than 0.05 s of the 0.283 s remains.
        if (CanStartNextAttack())
        {
            m_currentAttack = GetNextAttack();
            StartAttack();
        }

        Vector2 velocity = m_ControlledCollider.GetVelocity();
        Vector2 dragForce = -0.5f * velocity.sqrMagnitude * m_CharacterController.GetDragConstant() * velocity.normalized;
        Vector2 newVelocity = velocity + dragForce * Time.fixedDeltaTime;
        Vector2 friction = m_CharacterController.GetFriction(newVelocity, dragForce, m_Friction);
        newVelocity += friction;

        m_ControlledCollider.UpdateWithVelocity(newVelocity);
        m_CharacterController.TryAligningWithGround();
    }

    void StartAttack()
    {
        // Facing is re-read for every step, so a combo can turn around between swings; zero input
        // faces left.
        m_CurrentAttackDirection = m_CharacterController.GetLastGoodInputDirection().x > 0 ? 1 : -1;
        AutoChangeDirection();
        m_CurrentAttackLeft = GetCurrentAttackLength();
        m_spriteAnimator.UpdateZScale(m_CurrentAttackDirection);
        m_spriteAnimator.LockZScaling(true);

        // Clearing the buffer means each press advances the combo by at most one step.
        m_AttackPressedAgain = false;
        m_ControlledCollider.SetVelocity(Vector3.zero);
    }

    protected override void Attack()
    {
        Vector3 attackSpherePos = m_AttackSpherePosOffset;
        // Mirrors the offset for left-facing swings: (0.85, -0.1, 0) becomes (-0.85, -0.1, 0).
        attackSpherePos.x = m_CurrentAttackDirection > 0 ? attackSpherePos.x : -attackSpherePos.x;
        m_daggerVariant.Attack(m_CharacterController, attackSpherePos, m_AttackSphereRadius, m_LayerMask);
    }

    public override void UpdateModule()
    {
        m_CurrentAttackLeft -= Time.deltaTime;
    }

    public override bool IsApplicable()
    {
        if (!m_IsActive)
            return AbilityInputJustPressed();

        // While active it stays applicable until the countdown reaches zero; only a buffered press
        // made in time refills it.
        return m_CurrentAttackLeft > 0;
    }

    public override string GetSpriteState()
    {
        switch (m_currentAttack)
        {
            case CurrentAttack.ATTACK1:
                return "Dagger1";
            case CurrentAttack.ATTACK2:
                return "Dagger2";
            case CurrentAttack.ATTACK3:
                return "Dagger1";
            case CurrentAttack.ATTACK4:
                return "Dagger2";
            case CurrentAttack.ATTACK5:
                return "Dagger3";
            default:
                throw new System.ArgumentOutOfRangeException(nameof(m_currentAttack));
        }
    }

    bool CanStartNextAttack()
    {
        if (!m_AttackPressedAgain)
            return false;

        switch (m_currentAttack)
        {
            case CurrentAttack.ATTACK1:
                return m_CurrentAttackLeft < m_MinAttack1AnimLength;
            case CurrentAttack.ATTACK2:
                return m_CurrentAttackLeft < m_MinAttack2AnimLength;
            case CurrentAttack.ATTACK3:
                // Steps three and four reuse the first two windows; step five uses the third.
                return m_CurrentAttackLeft < m_MinAttack1AnimLength;
            case CurrentAttack.ATTACK4:
                return m_CurrentAttackLeft < m_MinAttack2AnimLength;
            case CurrentAttack.ATTACK5:
                return m_CurrentAttackLeft < m_MinAttack3AnimLength;
            default:
                throw new System.ArgumentOutOfRangeException(nameof(m_currentAttack));
        }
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
                return m_Attack1Length;
            case CurrentAttack.ATTACK4:
                return m_Attack2Length;
            case CurrentAttack.ATTACK5:
                return m_Attack3Length;
            default:
                throw new System.ArgumentOutOfRangeException(nameof(m_currentAttack));
        }
    }

    CurrentAttack GetNextAttack()
    {
        int nextAttackInt = (int)m_currentAttack + 1;
        // Wraps past the largest enum value: ATTACK5 is 4, and 4 + 1 = 5 exceeds the maximum,
        // giving ATTACK1.
        if (nextAttackInt > System.Enum.GetValues(typeof(CurrentAttack)).Cast<int>().Max())
        {
            nextAttackInt = 0;
        }
        return (CurrentAttack)nextAttackInt;
    }

    protected override void HandleAnimationEvent(string message)
    {
        // Substring match, so any event name containing this text triggers both damage and the
        // sound.
        if (!message.Contains("DaggerAttack"))
            return;

        Attack();
        m_soundEffect.Play();
    }

    void OnDrawGizmosSelected()
    {
        Vector3 attackSpherePos = m_AttackSpherePosOffset;
        attackSpherePos.x = m_CharacterController.GetLastGoodInputDirection().x > 0 ? attackSpherePos.x : -attackSpherePos.x;

        Gizmos.DrawWireSphere(m_CharacterController.transform.position + attackSpherePos, m_AttackSphereRadius);
    }
}
