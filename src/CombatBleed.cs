/*
 * Runs a stacking bleed on the character this sits under. Each matching attack effect adds stacks,
 * capped at m_maxStacks, and starts a particle effect. Update then deals percent-of-max-health
 * damage every m_tickTime seconds and spends m_ticksPerStack ticks on each stack. The status event
 * reports true on each application and false once the last stack runs out or the effect is
 * cleared.
 */
using UnityEngine;

public class CombatBleed : CombatEffectBase
{
    [SerializeField] private GameObject m_bleedPSPrefab;
    private GameObject m_bleedPS;
    private int m_damagePerTick = 2;
    private int m_maxStacks = 5;
    /// <summary>
    /// With the defaults each stack lasts 9 × 0.2 = 1.8 s, so five stacks bleed for 9 s.
    /// </summary>
    private int m_ticksPerStack = 9;
    private float m_tickTime = 0.2f;
    private int m_stacksRemaining = 0;
    private int m_currentStackTicksRemaining = 0;
    private float m_timer = 0.0f;

    protected override void InitModule()
    {
        m_effectEnum = WeaponEffects.BLEED;
        m_bleedPS = Instantiate(m_bleedPSPrefab, transform.position, Quaternion.identity, transform);
        // Damage is scaled only once, when the module starts, and is floored: at round 50 the
        // multiplier is 1.5, so floor(2 × 1.5) = 3.
        m_damagePerTick = Mathf.FloorToInt(m_damagePerTick * EnemyScaling.Instance.GetDamageMultipler());
    }

    protected override void ApplyAttackEffects(AttackEffect _attackEffect, int _attackDamage, GameObject _attacker)
    {
        m_stacksRemaining += (int)_attackEffect.FloatValue;
        m_stacksRemaining = Mathf.Clamp(m_stacksRemaining, 0, m_maxStacks);
        // A new hit restarts the current stack's ticks but leaves m_timer alone, so the next tick
        // still comes on schedule.
        m_currentStackTicksRemaining = m_ticksPerStack;
        m_bleedPS.GetComponent<ParticleSystem>().Play();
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
        if (m_currentStackTicksRemaining > 0) return;

        m_stacksRemaining--;
        m_currentStackTicksRemaining = m_ticksPerStack;
        if (m_stacksRemaining == 0)
        {
            m_bleedPS.GetComponent<ParticleSystem>().Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
            m_onEffectChangeStatus?.Invoke(false);
        }
    }

    protected override void ClearAttackEffects()
    {
        m_stacksRemaining = 0;
        m_timer = 0.0f;
        m_bleedPS.GetComponent<ParticleSystem>().Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        m_onEffectChangeStatus?.Invoke(false);
    }
}
