/*
 * Adds attack intake to HealthComponent: ReceiveAttack applies damage, then raises events for the
 * whole attack and for each effect, which other components can subscribe to.
 */
using UnityEngine;
using UnityEngine.Events;

public class Character : HealthComponent
{
    [HideInInspector]
    public UnityEvent<AttackEffects> OnAttackReceived;

    [HideInInspector]
    public UnityEvent<AttackEffect, int, GameObject> OnAttackEffectReceived;

    [HideInInspector]
    public UnityEvent<WeaponEffects> OnClearAttackEffectReceived;

    [SerializeField]
    protected SpriteRenderer m_spriteRenderer;

    /// <summary>
    /// Set through SetImmunity(bool); it blocks ReceiveAttack and ReceiveAttackEffect but not
    /// ClearAttackEffect.
    /// </summary>
    private bool m_isImmune;

    public void ReceiveAttack(AttackEffects _attack)
    {
        if (m_isImmune)
        {
            return;
        }

        // Damage comes first, so listeners of the events below already see the reduced health;
        // each effect event carries the attack's damage and attacker.
        TakeDamage(_attack.m_damage);

        OnAttackReceived?.Invoke(_attack);
        foreach (AttackEffect effect in _attack.m_attackEffects)
        {
            OnAttackEffectReceived?.Invoke(effect, _attack.m_damage, _attack.m_attacker);
        }
    }

    public void ReceiveAttackEffect(AttackEffect _effect, int _damage = 0, GameObject _attacker = null)
    {
        if (m_isImmune)
        {
            return;
        }

        OnAttackEffectReceived?.Invoke(_effect, _damage, _attacker);
    }

    public void ClearAttackEffect(WeaponEffects _effect)
    {
        OnClearAttackEffectReceived?.Invoke(_effect);
    }

    public void SetImmunity(bool _isImmune)
    {
        m_isImmune = _isImmune;
    }

    public SpriteRenderer GetSpriteRenderer()
    {
        return m_spriteRenderer;
    }
}
