/*
 * Drives a ground magic attack that is gated and paid for with mana. It may start only when the
 * ability input was just pressed and the player has at least the cached cost. The cost is charged,
 * and the variant's attack coroutine launched, later, on the animation's event. During the attack
 * the character slides under quadratic drag plus friction, starting at half the start speed on the
 * ground or from rest in the air.
 */
using UnityEngine;

public class CrystalRaiseModule : WeaponModuleBase {
    [SerializeField] float m_Attack1Length = 0;
    [SerializeField] float m_AttackSphereRadius = 0;
    [SerializeField] LayerMask m_LayerMask;
    [SerializeField] Vector3 m_AttackSpherePosOffset = Vector3.zero;
    [SerializeField] Vector3 m_AttackEffectPosOffset = Vector3.zero;
    [SerializeField] float m_Friction = 0;
    [SerializeField] float m_StartSpeed = 0;
    
    float m_CurrentAttackLeft = 0;
    int m_manaCost;
    SO_CrystalRaiseDefault m_crystalRaiseVariant;

    public override void InitWeapon()
    {
        m_crystalRaiseVariant = (SO_CrystalRaiseDefault)m_weaponVariant;
        // Cached so that IsApplicable and Attack compare and charge the same amount.
        m_manaCost = m_crystalRaiseVariant.GetManaCost();
    }

    protected override void StartModuleImpl()
    {  
        m_ControlledCollider?.UpdateContextInfo();
        
        m_CurrentAttackDirection = m_CharacterController.GetLastGoodInputDirection().x > 0 ? 1 : -1;
        StartAttack();
    }

    protected override void EndModuleImpl()
    {
        m_ControlledCollider?.UpdateContextInfo();

        m_spriteAnimator.LockZScaling(false);
    }

    public override void FixedUpdateModule()
    {
        Vector2 velocity = m_ControlledCollider.GetVelocity();
        // Quadratic drag opposing motion: velocity (4,0) with drag constant 0.1 gives
        // -0.5*16*0.1*(1,0) = (-0.8,0); a zero velocity normalizes to zero, so there is no drag.
        Vector2 dragForce = -0.5f * velocity.sqrMagnitude * m_CharacterController.GetDragConstant() * velocity.normalized;
        Vector2 newVelocity = velocity + dragForce * Time.fixedDeltaTime;
        Vector2 friction = m_CharacterController.GetFriction(newVelocity, dragForce, m_Friction);
        newVelocity += friction;

        m_ControlledCollider.UpdateWithVelocity(newVelocity);
        m_CharacterController.TryAligningWithGround();
    }

    void StartAttack()
    {
        AutoChangeDirection();
        m_CurrentAttackLeft = m_Attack1Length;
        m_spriteAnimator.UpdateZScale(m_CurrentAttackDirection);
        m_spriteAnimator.LockZScaling(true);
        
        Vector2 newVelocity = m_ControlledCollider.GetVelocity();
        // Half the start speed in the facing direction, e.g. a start speed of 8 gives 4 or -4,
        // with vertical speed cleared.
        newVelocity.x = m_StartSpeed / 2 * (m_CurrentAttackDirection > 0 ? 1 : -1); 
        newVelocity.y = 0;
        m_ControlledCollider.SetVelocity(newVelocity);

        // Airborne casts discard that push and hang in place.
        if (!m_ControlledCollider.IsGrounded())
        {
            m_ControlledCollider.SetVelocity(Vector3.zero);
        }
    }

    protected override void Attack()
    {
        m_Player.UseMana(m_manaCost);
        // Runs as a coroutine on this component, so it stops if its GameObject is deactivated or
        // the component is destroyed.
        StartCoroutine(m_crystalRaiseVariant.Attack(m_CharacterController, m_CurrentAttackDirection, m_LayerMask));
    }

    public override void UpdateModule()
    {
        m_CurrentAttackLeft -= Time.deltaTime;
    }

    public override bool IsApplicable()
    {
        if (!m_IsActive)
            return AbilityInputJustPressed() && m_Player.GetMana() >= m_manaCost;

        return m_CurrentAttackLeft > 0;
    }

    public override string GetSpriteState()
    {
        return "MagicAttackGround";
    }

    void OnDrawGizmosSelected()
    {
        Vector3 attackSpherePos = m_AttackSpherePosOffset;
        // Uses the last input direction, not the locked attack direction, so the gizmo can face
        // the other way during an attack.
        attackSpherePos.x = m_CharacterController.GetLastGoodInputDirection().x > 0 ? attackSpherePos.x : -attackSpherePos.x;

        Gizmos.DrawWireSphere(m_CharacterController.transform.position + attackSpherePos, m_AttackSphereRadius);
    }

    protected override void HandleAnimationEvent(string message)
    {
        if (message.Contains("CrystalRaiseAttack"))
        {
            Attack();
        }
    }
}
