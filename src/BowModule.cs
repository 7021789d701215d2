/*
 * Runs a single bow shot as a timed ability. Starting it plays the draw sound, stops the character
 * and locks its facing. The arrow is fired through the bow variant only when the animation sends
 * its damage event. A per-frame countdown keeps the module applicable until the scaled attack
 * length runs out. Ending it unlocks facing and restores the animator speed.
 */
using UnityEngine;

public class BowModule : WeaponModuleBase 
{
    [SerializeField] float m_Attack1Length = 1.089f;
    [SerializeField] float m_Friction = 100f;
    [SerializeField] LayerMask m_LayerMask;
    [SerializeField] float m_StartSpeed = 0;
    [SerializeField] GameObject m_head;
    [SerializeField] Vector3 m_headPos;
    [SerializeField] SO_SoundEffect m_bowDrawSFX;
    [SerializeField] SO_SoundEffect m_bowReleaseSFX;
    
    float m_CurrentAttackLeft = 0;
    SO_BowDefault m_bowVariant;

    public override void InitWeapon()
    {
        m_bowVariant = (SO_BowDefault)m_weaponVariant;
        m_speedMultiplier = m_bowVariant.GetSpeedMultiplier();
        // Scales the duration by the variant's speed, e.g. 1.089 / 1.5 = 0.726 s; each call
        // divides again, so this must run once per weapon.
        m_Attack1Length /= m_speedMultiplier;
    }

    protected override void StartModuleImpl()
    {  
        m_ControlledCollider?.UpdateContextInfo();

        // Zero and negative horizontal input both give -1, so a neutral stick faces left.
        m_CurrentAttackDirection = m_CharacterController.GetLastGoodInputDirection().x > 0 ? 1 : -1;
        StartAttack();
        SetAnimatorSpeed();
    }

    protected override void EndModuleImpl()
    {
        m_ControlledCollider?.UpdateContextInfo();

        m_spriteAnimator.LockZScaling(false);
        ResetAnimatorSpeed();
    }

    void StartAttack()
    {
        m_bowDrawSFX.Play();
        m_CurrentAttackLeft = m_Attack1Length;
        m_spriteAnimator.UpdateZScale(m_CurrentAttackDirection);
        m_spriteAnimator.LockZScaling(true);
        m_ControlledCollider.SetVelocity(Vector3.zero);
    }

    protected override void Attack()
    {
        m_bowReleaseSFX.Play();
        m_bowVariant.Attack(m_CharacterController, m_CurrentAttackDirection);
    }

    public override void UpdateModule()
    {
        m_CurrentAttackLeft -= Time.deltaTime;
    }

    public override bool IsApplicable()
    {
        if (!m_IsActive)
            return AbilityInputJustPressed();

        return m_CurrentAttackLeft > 0;
    }

    public override string GetSpriteState()
    {
        return "BowAttack";
    }

    protected override void HandleAnimationEvent(string message)
    {
        if(message.Contains("BowAttackDamage"))
        {
            Attack();
        }
    }
}
