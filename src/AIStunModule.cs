/*
 * Stuns an enemy when it receives a STUN attack effect. Stun starts the timer and stores the
 * current facing direction. While the timer runs, the module is applicable, holds the enemy in
 * place facing that stored direction and plays a particle effect, which is stopped and cleared
 * when the module ends. Clearing STUN sets the length to zero.
 */
using UnityEngine;

public class AIStunModule : EnemyAIModule
{
    [SerializeField] private bool m_isKnockbackImmune;
    [SerializeField] private GameObject m_stunPS;

    private CooldownTimer m_stunLength = new();
    private Vector3 m_startVelocity = Vector3.zero;
    private Vector3 m_direction = Vector3.zero;

    public override void InitModule(EnemyAIControllerBase a_CharacterControllerBase)
    {
        base.InitModule(a_CharacterControllerBase);

        // need to know when to stun
        m_Enemy.OnAttackEffectReceived.AddListener(HandleAttackEffects);
        m_Enemy.OnClearAttackEffectReceived.AddListener(HandleClearAttackEffects);
    }

    private void HandleAttackEffects(AttackEffect _attackEffect, int _attackDamage, GameObject _attacker)
    {
        // only process our effect
        if(_attackEffect.BaseEffect != WeaponEffects.STUN)
            return;

        Stun(_attackEffect.FloatValue);
    }

    private void HandleClearAttackEffects(WeaponEffects _attackEffect)
    {
        if (_attackEffect != WeaponEffects.STUN)
            return;

        m_stunLength.SetCooldown(0);
    }

    private void Stun(float _length)
    {
        m_stunLength.SetCooldown(_length);
        // Stored so the enemy keeps the facing it had when hit for the whole stun.
        m_direction = m_CharacterController.GetLastGoodVelocityDirection();
        m_stunLength.SetLastUse();
        m_startVelocity = Vector3.zero;
    }

    protected override void StartModuleImpl()
    {
        m_ControlledCollider?.UpdateContextInfo();
        m_ControlledCollider.SetVelocity(m_startVelocity);
        m_stunPS.GetComponent<ParticleSystem>().Play();
    }

    protected override void EndModuleImpl()
    {
        m_ControlledCollider?.UpdateContextInfo();
        m_stunPS.GetComponent<ParticleSystem>().Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
    }

    public override void FixedUpdateModule()
    {
        // Reapplied every tick so the stored facing holds. An x of exactly zero counts as left.
        m_CharacterController.SetLastGoodDirection(new Vector2(m_direction.x > 0 ? 1 : -1, 0));
        // Zero input means no driven movement while stunned.
        m_CharacterController.DefaultUpdateMovement(Vector2.zero);
    }

    public override bool CanEnd()
    {
        return m_stunLength.IsComplete;
    }

    public override bool IsApplicable()
    {
        return !m_stunLength.IsComplete;
    }

    public override string GetSpriteState()
    {
        return "Idle";
    }
}
