/*
 * Runs stacking poison: matching attack effects add stacks up to m_maxStacks. Every m_tickTime
 * seconds, Update deals percent damage, emits particles and spends m_ticksPerStack ticks on each
 * stack. If the character dies while poisoned, OnDeath spawns an explosion effect. It then sends a
 * POISON effect of m_deathExplosionStacksToGive stacks to each enemy in range.
 */
using System.Collections.Generic;
using UnityEngine;

public class CombatPoison : CombatEffectBase
{
    [SerializeField] private GameObject m_poisonPSPrefab;
    [SerializeField] private GameObject m_poisonExplosionPSPrefab;
    private ParticleSystem m_poisonPS;

    private int m_damagePerTick = 4;
    private int m_maxStacks = 5;
    private int m_ticksPerStack = 3;
    /// <summary>
    /// The defaults give 3 ticks of 4% per stack, 1 s apart, so five stacks last 15 s.
    /// </summary>
    private float m_tickTime = 1.0f;

    private int m_deathExplosionStacksToGive = 2;
    private float m_deathExplosionRadius = 2.0f;

    // state
    private int m_stacksRemaining = 0;
    private int m_currentStackTicksRemaining = 0;
    private float m_timer = 0.0f;

    protected override void InitModule()
    {
        m_effectEnum = WeaponEffects.POISON;
        m_character.HasDied.AddListener(OnDeath);
        m_poisonPS = Instantiate(m_poisonPSPrefab, transform.position, Quaternion.identity, transform).GetComponent<ParticleSystem>();
    }

    protected override void ApplyAttackEffects(AttackEffect _attackEffect, int _attackDamage, GameObject _attacker)
    {
        m_stacksRemaining += (int)_attackEffect.FloatValue;
        m_stacksRemaining = Mathf.Clamp(m_stacksRemaining, 0, m_maxStacks);
        m_currentStackTicksRemaining = m_ticksPerStack;
        // A zero or negative FloatValue can leave no stacks, and then no burst is emitted.
        if (m_stacksRemaining > 0)
        {
            // Poison emits particle bursts instead of playing a looping system, so nothing needs
            // stopping when the stacks end.
            m_poisonPS.Emit(5);
        }
        m_onEffectChangeStatus?.Invoke(true);
    }

    private void Update()
    {
        if (m_stacksRemaining <= 0) return;

        m_timer += Time.deltaTime;
        if (m_timer < m_tickTime)
        {
            return;
        }
        m_timer = 0.0f;

        m_character.TakeDamagePercent(m_damagePerTick);

        m_currentStackTicksRemaining--;
        m_poisonPS.Emit(3);
        if (m_currentStackTicksRemaining > 0) return;

        m_stacksRemaining--;
        m_currentStackTicksRemaining = m_ticksPerStack;

        if (m_stacksRemaining <= 0)
        {
            m_onEffectChangeStatus?.Invoke(false);
        }
    }

    private void OnDeath()
    {
        // Only a death with poison stacks causes an explosion.
        if (m_stacksRemaining <= 0) return;

        LayerMask layerMask = LayerMask.GetMask("Enemy");
        Collider[] colliders = Physics.OverlapSphere(m_character.transform.position, m_deathExplosionRadius, layerMask);
        Instantiate(m_poisonExplosionPSPrefab, transform.position, Quaternion.identity);
        var attackEffect = new AttackEffect(WeaponEffects.POISON, m_deathExplosionStacksToGive, Vector3.zero);

        var hitEnemies = new HashSet<Enemy>();
        foreach (var col in colliders)
        {
            // Unlike the burn and shock splashes, no collider is skipped here. The set still gives
            // each Enemy the effect only once.
            if (col.TryGetComponent<Enemy>(out Enemy enemy) && hitEnemies.Add(enemy))
            {
                enemy.ReceiveAttackEffect(attackEffect, 0, null);
            }
        }
    }

    protected override void ClearAttackEffects()
    {
        m_stacksRemaining = 0;
        m_timer = 0.0f;
        // m_currentStackTicksRemaining is left as is, because the next application resets it.
        m_onEffectChangeStatus?.Invoke(false);
    }
}
