/*
 * Drives a mana-costed fire attack for one weapon variant: activation turns the character toward
 * the input, locks sprite facing and stops midair motion. A "FireBlast" animation event fixes the
 * hit box position and plays the sound. A delayed Attack call then spends mana and hands the hit
 * to the variant. The module stays applicable until the attack timer runs out. InitWeapon must run
 * before Attack, because it supplies the variant and the cached mana cost.
 */
using UnityEngine;

public class FireBlastModule : WeaponModuleBase
{
    [SerializeField] float m_Attack1Length = 0.44f;
    [SerializeField] Vector3 m_AttackBoxSize = new Vector3(2.5f, 0.1f, 0.0f);
    [SerializeField] Vector3 m_AttackBoxPosOffset = new Vector3(2.5f, 0.1f, 0.0f);
    [SerializeField] float m_Friction = 30.0f;
    [SerializeField] LayerMask m_LayerMask;
    [SerializeField] SO_SoundEffect m_attackSFX = default;

    int m_manaCost;

    /// <summary>
    /// Seconds left in the attack; reset from m_Attack1Length on start and counted down each frame.
    /// </summary>
    float m_CurrentAttackLeft;
    /// <summary>
    /// World-space centre of the hit box, captured when the animation event fires rather than when
    /// Attack runs.
    /// </summary>
    Vector3 m_attackPosition;
    SO_FireBlastDefault m_fireBlastVariant = null;

    public override void InitWeapon()
    {
        // Direct cast, so a weapon variant of any other type throws here instead of leaving the
        // field null.
        m_fireBlastVariant = (SO_FireBlastDefault)m_weaponVariant;
        m_manaCost = m_fireBlastVariant.GetManaCost();
    }
    protected override void StartModuleImpl()
    {
        m_ControlledCollider?.UpdateContextInfo();
        // Faces right only for a strictly positive input x; zero or negative faces left.
        m_CurrentAttackDirection = m_CharacterController.GetLastGoodInputDirection().x > 0 ? 1 : -1;
        StartAttack();
    }
    protected override void EndModuleImpl()
    {
        m_ControlledCollider?.UpdateContextInfo();
        // Releases the facing lock set in StartAttack, so the sprite can turn again after the
        // attack.
        m_spriteAnimator.LockZScaling(false);
    }

    public override void FixedUpdateModule()
    {
        Vector2 newVel = m_ControlledCollider.GetVelocity();
        // Airborne horizontal motion is zeroed every step, so the character cannot drift sideways
        // while casting in the air.
        if (!m_ControlledCollider.IsGrounded())
        {
            newVel.x = 0;
        }

        //Friction/Drag
        Vector2 drag = -0.5f * newVel.sqrMagnitude * m_CharacterController.GetDragConstant() * newVel.normalized;
        Vector2 velocity = newVel + drag * Time.fixedDeltaTime;
        Vector2 friction = m_CharacterController.GetFriction(velocity, drag, m_Friction);
        velocity += friction;

        m_ControlledCollider.UpdateWithVelocity(velocity);
        m_CharacterController.TryAligningWithGround();
    }
    void StartAttack()
    {
        AutoChangeDirection();
        m_CurrentAttackLeft = m_Attack1Length;
        m_spriteAnimator.UpdateZScale(m_CurrentAttackDirection);
        m_spriteAnimator.LockZScaling(true);

        // Cancels any jump or fall speed when the attack starts in the air.
        if (!m_ControlledCollider.IsGrounded())
        {
            m_ControlledCollider.SetVelocity(Vector3.zero);
        }
    }

    protected override void Attack()
    {
        m_Player.UseMana(m_manaCost);
        m_fireBlastVariant.Attack(m_CharacterController, m_attackPosition, m_AttackBoxSize, m_LayerMask);
    }

    public override void UpdateModule()
    {
        m_CurrentAttackLeft -= Time.deltaTime;
    }
    public override bool IsApplicable()
    {
        if (!m_IsActive)
        {
            // Mana must exceed the cost, not equal it: with a cost of 10, a player holding exactly
            // 10 mana cannot cast.
            return AbilityInputJustPressed() && m_Player.GetMana() > m_manaCost;
        }
        return m_CurrentAttackLeft > 0.0f;
    }

    public override string GetSpriteState()
    {
        return "MagicAttack";
    }

    protected override void HandleAnimationEvent(string message)
    {
        if (message.Equals("FireBlast"))
        {
            m_attackSFX.Play();
            // The offset's x is mirrored to the attack direction and added to the character
            // position. An offset of (2.5, 0.1) facing left puts the box at position + (-2.5,
            // 0.1).
            m_attackPosition = m_AttackBoxPosOffset;
            m_attackPosition.x = m_CurrentAttackDirection > 0 ? m_attackPosition.x : -m_attackPosition.x;
            m_attackPosition = m_CharacterController.transform.position + m_attackPosition;
            // The hit lands 0.2 seconds after the event, using the position stored above even if
            // the character has moved since.
            Invoke(nameof(Attack), 0.2f);
        }
    }

    void OnDrawGizmosSelected()
    {
        Vector3 attackPos = m_AttackBoxPosOffset;

        // The preview follows the last input direction, not m_CurrentAttackDirection, so it can
        // differ from where a live attack lands.
        attackPos.x = m_CharacterController.GetLastGoodInputDirection().x > 0 ? attackPos.x : -attackPos.x;
        Gizmos.DrawWireCube(m_CharacterController.transform.position + attackPos, m_AttackBoxSize);
    }
}
