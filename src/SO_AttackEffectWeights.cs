/*
 * Asset listing attack effects with weights; GetRandomEffect picks one entry uniformly and returns
 * its weight alongside it instead of using it to bias the pick.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "AttackEffectWeights", menuName = "ScriptableObjects/Loot/Effects/AttackEffectWeights", order = 1)]
public class SO_AttackEffectWeights : ScriptableObject
{
    public (SO_AttackEffect, int) GetRandomEffect()
    {
        // Random.Range with ints excludes the upper bound, so indices run 0 to Count-1; an empty
        // list has no valid index.
        var effectWithWeight = m_attackEffectsWithWeights[UnityEngine.Random.Range(0, m_attackEffectsWithWeights.Count)];
        return (effectWithWeight.m_attackEffect, effectWithWeight.m_weight);
    }

    [Serializable]
    class AttackEffectWithWeight
    {
        public SO_AttackEffect m_attackEffect;
        public int m_weight;
    }

    [SerializeField]
    private List<AttackEffectWithWeight> m_attackEffectsWithWeights = new List<AttackEffectWithWeight>();
}
