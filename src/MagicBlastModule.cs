/*
 * Runs a mana-costing magic blast as a timed, fixed-duration ability. InitWeapon caches the typed
 * variant and its mana cost, and must run before starting. Starting the module picks a facing,
 * locks the sprite to it, pays the mana and fires the variant's attack once. The character is then
 * held still each physics step while UpdateModule counts the timer down. IsApplicable keeps the
 * module active until the timer runs out.
 */
using UnityEngine;

public class MagicBlastModule : WeaponModuleBase
{
    [SerializeField]
    private float m_Attack1Length = 1.033f;

    /// <summary>
    /// Seconds left in the current blast. It is reset to m_Attack1Length at each start and reduced
    /// each frame.
    /// </summary>
    private float m_CurrentAttackLeft;
    private SO_MagicBlastDefault m_magicBlastVariant;
    private int m_manaCost;

    public override void InitWeapon()
    {
        // A direct cast, so a variant of any other type throws InvalidCastException here.
        m_magicBlastVariant = (SO_MagicBlastDefault)m_weaponVariant;
        // The cost is read once and reused for both the mana check and the payment.
        m_manaCost = m_magicBlastVariant.GetManaCost();
    }

    protected override void StartModuleImpl()
    {
        m_ControlledCollider?.UpdateContextInfo();
        // Only a positive last input x faces right. Zero or negative faces left (-1).
        m_CurrentAttackDirection = m_CharacterController.GetLastGoodInputDirection().x > 0.0f ? 1 : -1;
        StartAttack();
    }

    protected override void EndModuleImpl()
    {
        m_ControlledCollider?.UpdateContextInfo();
        m_spriteAnimator.LockZScaling(false);
    }

    public override void FixedUpdateModule()
    {
        // A zero velocity every physics step keeps the caster in place for the whole blast.
        m_ControlledCollider.UpdateWithVelocity(Vector3.zero);
    }

    private void StartAttack()
    {
        m_CurrentAttackLeft = m_Attack1Length;
        m_spriteAnimator.UpdateZScale(m_CurrentAttackDirection);
        // The lock holds the facing for the whole blast; EndModuleImpl releases it.
        m_spriteAnimator.LockZScaling(true);

        if (!m_ControlledCollider.IsGrounded())
        {
            m_ControlledCollider.SetVelocity(Vector3.zero);
        }

        Attack();
    }

    protected override void Attack()
    {
        m_Player.UseMana(m_manaCost);
        m_magicBlastVariant.Attack(m_CharacterController, m_attackLayerMask);
    }

    public override void UpdateModule()
    {
        m_CurrentAttackLeft -= Time.deltaTime;
    }

    /// <summary>
    /// Starting needs mana at least equal to the cost.
    /// </summary>
    public override bool IsApplicable()
    {
        // With the default 1.033 s and 60 frames per second (about 0.0167 s each), the blast stays
        // active for roughly 62 frames.
        return m_IsActive
            ? m_CurrentAttackLeft > 0.0f
            : AbilityInputJustPressed() && m_Player.GetMana() >= m_manaCost;
    }

    public override string GetSpriteState()
    {
        return "MagicBlast";
    }

    protected override void HandleAnimationEvent(string message)
    {
    }
}
