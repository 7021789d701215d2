/*
 * A dagger weapon asset whose Attack hits every Character overlapping a sphere at a caller-given
 * offset from the attacker. It also exposes its speed multiplier and effect colour.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(fileName = "Daggers", menuName = "ScriptableObjects/Weapon/Daggers/Default", order = 1)]
public class SO_DaggerDefault : SO_EquippedWeaponBase
{
    [SerializeField]
    protected float m_speedMultiplier;
    [SerializeField]
    protected Color m_effectColor;

    /// <summary>
    /// The offset is used exactly as given, so the caller must mirror it for facing.
    /// </summary>
    public virtual void Attack(GroundedCharacterController _characterController, Vector3 _attackSpherePosOffset, float _attackSphereRadius, LayerMask _layerMask)
    {
        // QueryTriggerInteraction.Collide makes trigger colliders count as hits.
        Collider[] hits = Physics.OverlapSphere(_characterController.transform.position + _attackSpherePosOffset, _attackSphereRadius, _layerMask, QueryTriggerInteraction.Collide);
        AttackEffects attackEffects = new AttackEffects(GetWeaponDamage(), _characterController.gameObject, AttackEffects);
        // The set stops a character with several colliders from taking more than one hit.
        var hitCharacters = new HashSet<Character>();
        foreach (Collider hit in hits)
        {
            if (hit.TryGetComponent(out Character character) && hitCharacters.Add(character))
            {
                character.ReceiveAttack(attackEffects);
            }
        }
    }

    public float GetSpeedMultiplier()
    {
        return m_speedMultiplier;
    }

    public Color GetEffectColor()
    {
        return m_effectColor;
    }
}
