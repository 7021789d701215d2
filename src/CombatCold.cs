/*
 * Builds cold stacks that decay by one every m_stackTime seconds. Each application slows the
 * character for as long as its stacks will last. Reaching m_maxStacks freezes the character for
 * m_freezeLength seconds and empties the stacks.
 */
using UnityEngine;

public class CombatCold : CombatEffectBase
{
    private int m_maxStacks = 5;
    private float m_stackTime = 1.5f;
    private float m_freezeLength = 3.0f;

    private int m_stacksRemaining;
    private float m_stackTimer = 0.0f;

    private Material m_materialInstance;

    protected override void InitModule()
    {
        m_effectEnum = WeaponEffects.COLD;
        m_materialInstance = m_character.GetSpriteRenderer().material;
    }

    private void OnDestroy()
    {
        Destroy(m_materialInstance);
    }

    protected override void ApplyAttackEffects(AttackEffect _attackEffect, int _attackDamage, GameObject _attacker)
    {
        // Stacks aren't capped here; five or more trigger the freeze below, which resets them to
        // zero.
        m_stacksRemaining += (int)_attackEffect.FloatValue;
        Slow();

        if (m_stacksRemaining >= m_maxStacks)
        {
            Freeze();
        }
    }

    private void Slow()
    {
        // This is the time until every stack has decayed: the leftover time of the current stack
        // plus a full m_stackTime for each other stack. For example, 3 stacks with 0.5 s elapsed
        // give 2 × 1.5 + 1.0 = 4.0 s.
        float slowDuration = (m_stacksRemaining - 1) * m_stackTime + (m_stackTime - m_stackTimer);
        AttackEffect attackEffect = new AttackEffect(WeaponEffects.SLOW, slowDuration, Vector3.zero);
        // The effect goes back through the character with zero damage and no attacker, so the SLOW
        // module handles it like any other effect.
        m_character.ReceiveAttackEffect(attackEffect, 0, null);
    }

    private void Freeze()
    {
        m_character.ReceiveAttackEffect(new AttackEffect(WeaponEffects.FREEZE, m_freezeLength, Vector3.zero), 0, null);
        m_stacksRemaining = 0;
    }

    private void Update()
    {
        if (m_stacksRemaining <= 0)
        {
            return;
        }

        m_stackTimer += Time.deltaTime;
        if (m_stackTimer < m_stackTime)
        {
            return;
        }
        m_stackTimer = 0.0f;
        m_stacksRemaining--;
    }
    protected override void ClearAttackEffects()
    {
        m_stackTimer = 0.0f;
        m_stacksRemaining = 0;
    }
}
