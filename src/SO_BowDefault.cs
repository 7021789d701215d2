/*
 * A bow weapon asset whose Attack spawns one arrow beside the character. The arrow points along
 * _direction and carries the weapon's scaled damage, with the attacker as its owner.
 */
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(fileName = "Bow", menuName = "ScriptableObjects/Weapon/Bow/Default", order = 1)]
public class SO_BowDefault : SO_EquippedWeaponBase
{
    [SerializeField]
    protected float m_attackSpeedMultiplier;
    [SerializeField]
    protected GameObject m_arrowPrefab;

    public virtual void Attack(GroundedCharacterController _characterController, float _direction)
    {
        // The arrow spawns 0.31 units ahead on x, mirrored by the sign of _direction, and 0.55
        // units up.
        GameObject arrow = Instantiate(m_arrowPrefab, _characterController.transform.position + new Vector3(0.31f * _direction, 0.55f), Quaternion.identity);
        arrow.GetComponent<Arrow>().SetInitialDirection(Vector3.right * _direction);
        arrow.GetComponent<Arrow>().SetAttackEffects(new AttackEffects(GetWeaponDamage(), _characterController.gameObject, AttackEffects));
        arrow.GetComponent<Transform>().localScale = Vector3.one * 2.5f;
    }

    public float GetSpeedMultiplier()
    {
        return m_attackSpeedMultiplier;
    }
}
