/*
 * Gives a matching attack a percent chance to shock. On success it deals a percent of max health
 * to each other enemy within m_electricDamageRadius, once per enemy, and plays a sound and a
 * particle burst. The struck character itself takes no damage from this module.
 */
using System.Collections.Generic;
using UnityEngine;

public class CombatElectrocute : CombatEffectBase
{
    [SerializeField] private GameObject m_electrocutePSPrefab;
    [SerializeField] private SO_SoundEffect m_electrocuteSFX;

    private GameObject m_electrocutePS;

    private float m_electricDamageRadius = 1.5f;
    private int m_nearbyElectricDamage = 5;

    protected override void InitModule()
    {
        m_effectEnum = WeaponEffects.ELECTROCUTE;
        m_electrocutePS = Instantiate(m_electrocutePSPrefab, transform.position, Quaternion.identity, transform);

        // Scaled once at start and floored: 5 × 1.1 at round 10 gives 5.
        m_nearbyElectricDamage = Mathf.FloorToInt(m_nearbyElectricDamage * EnemyScaling.Instance.GetDamageMultipler());
    }

    protected override void ApplyAttackEffects(AttackEffect _attackEffect, int _attackDamage, GameObject _attacker)
    {
        // FloatValue is the chance in percent. With 25, the shock goes ahead when Random.value is
        // at most 0.25, about one hit in four; with 100 or more it always goes ahead.
        if (Random.value > _attackEffect.FloatValue / 100)
        {
            return;
        }

        ElectrocuteNearbyEnemies();
        m_electrocuteSFX.Play();
        m_electrocutePS.GetComponent<ParticleSystem>().Play();
    }

    private void ElectrocuteNearbyEnemies()
    {
        LayerMask layerMask = LayerMask.GetMask("Enemy");
        Collider[] colliders = Physics.OverlapSphere(m_character.transform.position, m_electricDamageRadius, layerMask);

        var hitEnemies = new HashSet<Enemy>();
        foreach (var col in colliders)
        {
            if (col.gameObject == m_character.gameObject) continue;
            if (col.TryGetComponent<Enemy>(out Enemy enemy) && hitEnemies.Add(enemy))
            {
                enemy.TakeDamagePercent(m_nearbyElectricDamage);
            }
        }
    }
}
