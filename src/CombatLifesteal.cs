/*
 * Heals the attacker by a capped share of the damage from each matching hit and plays a particle
 * effect on the struck character. That effect is created the first time it is needed.
 */
using UnityEngine;

public class CombatLifesteal : CombatEffectBase
{
    [SerializeField] private GameObject m_lifestealPSPrefab;
    private GameObject m_lifestealPS;
    protected override void InitModule()
    {
        m_effectEnum = WeaponEffects.LIFESTEAL;
        m_character.HasDied.AddListener(OnDeath);
    }

    protected override void ApplyAttackEffects(AttackEffect _attackEffect, int _attackDamage, GameObject _attacker)
    {
        if (!m_lifestealPS)
        {
            m_lifestealPS = Instantiate(m_lifestealPSPrefab, transform.position, Quaternion.identity, transform);
        }

        // The heal is the damage times FloatValue percent, rounded up and capped at 3. For
        // example, 40 damage at 5 gives 2, and 100 damage at 5 gives 5, which is capped to 3.
        int healAmount = (int)Mathf.Ceil(_attackDamage * (_attackEffect.FloatValue / 100));
        healAmount = healAmount > 3 ? 3 : healAmount;
        // The attacker must carry a Character component.
        _attacker.GetComponent<Character>().Heal(healAmount);
        m_lifestealPS.GetComponent<ParticleSystem>().Play();
    }

    private void OnDeath()
    {
        if (!m_lifestealPS) return;

        // The effect is detached and set to destroy itself when it stops, so it can finish apart
        // from the dying character.
        m_lifestealPS.transform.parent = null;
        var main = m_lifestealPS.GetComponent<ParticleSystem>().main;
        main.stopAction = ParticleSystemStopAction.Destroy;
    }
}
