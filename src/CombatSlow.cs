/*
 * Slows the character's AI. A SLOW effect whose FloatValue is a duration in seconds sets the
 * grounded walk-force limit or the air move speed to a tenth of the value read at start. Update
 * restores that value when the time runs out.
 */
using UnityEngine;

public class CombatSlow : CombatEffectBase
{
    private float m_originalSpeedLimit;
    private float m_speedMultiplier = 0.1f;
    private float m_timeRemaining = 0.0f;

    private EnemyAIGrounded m_groundedAI;
    private EnemyAIAir m_airAI;

    protected override void InitModule()
    {
        m_effectEnum = WeaponEffects.SLOW;
        m_character.TryGetComponent(out m_groundedAI);
        m_character.TryGetComponent(out m_airAI);

        // The character needs one of the two AI components; the grounded one is checked first.
        m_originalSpeedLimit = m_groundedAI ? m_groundedAI.GetWalkForceLimit() : m_airAI.GetMoveSpeed();
    }

    protected override void ApplyAttackEffects(AttackEffect _attackEffect, int _attackDamage, GameObject _attacker)
    {
        // Only an equal or longer duration replaces the current one: with 2.0 s left, a 1.5 s slow
        // is ignored.
        if (_attackEffect.FloatValue < m_timeRemaining)
        {
            return;
        }

        m_timeRemaining = _attackEffect.FloatValue;

        m_groundedAI?.SetWalkForceLimit(m_originalSpeedLimit * m_speedMultiplier);
        m_airAI?.SetMoveSpeed(m_originalSpeedLimit * m_speedMultiplier);
    }

    private void Update()
    {
        // The frame that takes the time to zero or below restores the speed; once the time is
        // negative, Update does nothing.
        if (m_timeRemaining < 0)
        {
            return;
        }

        m_timeRemaining -= Time.deltaTime;

        if (m_timeRemaining <= 0)
        {
            m_groundedAI?.SetWalkForceLimit(m_originalSpeedLimit);
            m_airAI?.SetMoveSpeed(m_originalSpeedLimit);
        }
    }

    protected override void ClearAttackEffects()
    {
        m_timeRemaining = 0;
        m_groundedAI?.SetWalkForceLimit(m_originalSpeedLimit);
        m_airAI?.SetMoveSpeed(m_originalSpeedLimit);
    }
}
