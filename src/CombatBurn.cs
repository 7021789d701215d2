/*
 * Runs a stacking burn: matching attack effects add stacks up to m_maxStacks. While any stacks
 * remain, Update asks the character to clear COLD on every frame. Every m_tickTime seconds it also
 * deals percent damage to the character and a smaller percent to other enemies within
 * m_burnDamageRadius. Each stack lasts m_ticksPerStack ticks, 6 × 0.5 = 3 s by default. IsBurning
 * reports whether stacks remain, and the status event goes false when they run out or are cleared.
 */
using System.Collections.Generic;
using UnityEngine;

public class CombatBurn : CombatEffectBase
{
    [SerializeField] private GameObject m_burnPSPrefab;
    private GameObject m_burnPS;
    private int m_damagePerTick = 2;
    private int m_maxStacks = 5;
    private int m_ticksPerStack = 6;
    private float m_tickTime = 0.5f;

    private float m_burnDamageRadius = 1.0f;
    private int m_nearbyBurnDamage = 1;

    // state
    private int m_stacksRemaining = 0;
    private int m_currentStackTicksRemaining = 0;
    private float m_timer = 0.0f;

    protected override void InitModule()
    {
        m_effectEnum = WeaponEffects.BURN;
        m_burnPS = Instantiate(m_burnPSPrefab, transform.position, Quaternion.identity, transform);
        
        m_damagePerTick = Mathf.FloorToInt(m_damagePerTick * EnemyScaling.Instance.GetDamageMultipler());
        // Both values are floored after scaling, so the splash damage stays at 1 until the
        // multiplier reaches 2, at round 100.
        m_nearbyBurnDamage = Mathf.FloorToInt(m_nearbyBurnDamage * EnemyScaling.Instance.GetDamageMultipler());
    }

    protected override void ApplyAttackEffects(AttackEffect _attackEffect, int _attackDamage, GameObject _attacker)
    {
        m_stacksRemaining += (int)_attackEffect.FloatValue;
        m_stacksRemaining = Mathf.Clamp(m_stacksRemaining, 0, m_maxStacks);
        m_currentStackTicksRemaining = m_ticksPerStack;
        m_burnPS.GetComponent<ParticleSystem>().Play();
        m_onEffectChangeStatus?.Invoke(true);
    }

    private void Update()
    {
        if (m_stacksRemaining <= 0) return;

        m_timer += Time.deltaTime;
        // This runs before the tick check, so cold is cleared on every frame of the burn and not
        // only on ticks.
        m_character.ClearAttackEffect(WeaponEffects.COLD);
        if (m_timer < m_tickTime)
        {
            return;
        }
        m_timer = 0.0f;
        
        m_character.TakeDamagePercent(m_damagePerTick);
        BurnNearbyEnemies();

        m_currentStackTicksRemaining--;
        if (m_currentStackTicksRemaining > 0) return;

        m_stacksRemaining--;
        m_currentStackTicksRemaining = m_ticksPerStack;
        if (m_stacksRemaining == 0)
        {
            m_burnPS.GetComponent<ParticleSystem>().Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
            m_onEffectChangeStatus?.Invoke(false);
        }
    }

    private void BurnNearbyEnemies()
    {
        // Only colliders on the Enemy layer are returned. The burning character is skipped by its
        // game object, and the set stops an enemy with several colliders from taking damage more
        // than once per tick.
        LayerMask layerMask = LayerMask.GetMask("Enemy");
        Collider[] colliders = Physics.OverlapSphere(m_character.transform.position, m_burnDamageRadius, layerMask);

        var hitEnemies = new HashSet<Enemy>();
        foreach (var col in colliders)
        {
            if (col.gameObject == m_character.gameObject) continue;
            if (col.TryGetComponent<Enemy>(out Enemy enemy) && hitEnemies.Add(enemy))
            {
                enemy.TakeDamagePercent(m_nearbyBurnDamage);
            }
        }
    }

    /// <summary>
    /// Any stack counts as burning, including one with only its last tick left.
    /// </summary>
    public bool IsBurning()
    {
        return m_stacksRemaining > 0;
    }
    
    protected override void ClearAttackEffects()
    {
        m_stacksRemaining = 0;
        m_timer = 0.0f;
        m_burnPS.GetComponent<ParticleSystem>().Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        m_burnPS.GetComponent<ParticleSystem>().Clear();
        m_onEffectChangeStatus?.Invoke(false);
    }
}
