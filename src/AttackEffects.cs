/*
 * Bundles an attack's damage, its attacker and its effects for Character.ReceiveAttack.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AttackEffects
{
    public int m_damage;
    public GameObject m_attacker;
    public List<AttackEffect> m_attackEffects = new List<AttackEffect>();

    public AttackEffects(int _damage = 0, GameObject _attacker = null, List<AttackEffect> _attackEffects = null)
    {
        m_damage = _damage;
        m_attacker = _attacker;
        // A null list becomes an empty one, so looping over the effects never hits null.
        m_attackEffects = _attackEffects ?? new List<AttackEffect>();
    }
}
