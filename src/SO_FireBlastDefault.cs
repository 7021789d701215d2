/*
 * A fire blast weapon asset whose Attack damages each Character with a collider in an axis-aligned
 * box.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "FireBlast", menuName = "ScriptableObjects/Weapon/FireBlast/Default", order = 1)]
public class SO_FireBlastDefault : SO_EquippedWeaponBase
{
    [SerializeField]
    protected float m_speedMultiplier;

    /// <summary>
    /// Unlike the sphere weapons, _attackBoxPosition is a world position, not an offset from the
    /// attacker.
    /// </summary>
    public virtual void Attack(GroundedCharacterController _characterController, Vector3 _attackBoxPosition, Vector3 _attackBoxSize, LayerMask _layerMask)
    {
        // OverlapBox takes half extents, hence the halved size. Trigger colliders are included.
        Collider[] hits = Physics.OverlapBox(_attackBoxPosition, _attackBoxSize / 2, Quaternion.identity, _layerMask, QueryTriggerInteraction.Collide);
        AttackEffects attackEffects = new AttackEffects(GetWeaponDamage(), _characterController.gameObject, AttackEffects);
        // A character with several colliders in the box is still hit only once.
        var hitCharacters = new HashSet<Character>();
        foreach (Collider hit in hits)
        {
            if (hit.TryGetComponent(out Character character) && hitCharacters.Add(character))
            {
                character.ReceiveAttack(attackEffects);
            }
        }
    }
}
