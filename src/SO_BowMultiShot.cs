/*
 * A bow variant that fires three arrows from the base bow's spawn point: one straight, one angled
 * 0.25 down and one 0.25 up. Each arrow gets its own AttackEffects with freshly computed damage.
 */
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(fileName = "BowMultiShot", menuName = "ScriptableObjects/Weapon/Bow/Multishot", order = 1)]
public class SO_BowMultiShot : SO_BowDefault
{
    public override void Attack(GroundedCharacterController _characterController, float _direction)
    {
        // The same direction variable is reused and only its y changes between arrows, so the
        // order of assignments below decides each arrow's aim.
        Vector2 direction = Vector3.right * _direction;
        GameObject arrow1 = Instantiate(m_arrowPrefab, _characterController.transform.position + new Vector3(0.31f * _direction, 0.55f), Quaternion.identity);
        arrow1.GetComponent<Arrow>().SetInitialDirection(direction);
        arrow1.GetComponent<Arrow>().SetAttackEffects(new AttackEffects(GetWeaponDamage(), _characterController.gameObject, AttackEffects));
        arrow1.GetComponent<Transform>().localScale = Vector3.one * 2.5f;

        GameObject arrow2 = Instantiate(m_arrowPrefab, _characterController.transform.position + new Vector3(0.31f * _direction, 0.55f), Quaternion.identity);
        // With _direction -1, the three directions are (-1, 0), (-1, -0.25) and (-1, 0.25).
        direction.y = -0.25f;
        arrow2.GetComponent<Arrow>().SetInitialDirection(direction);
        arrow2.GetComponent<Arrow>().SetAttackEffects(new AttackEffects(GetWeaponDamage(), _characterController.gameObject, AttackEffects));
        arrow2.GetComponent<Transform>().localScale = Vector3.one * 2.5f;

        GameObject arrow3 = Instantiate(m_arrowPrefab, _characterController.transform.position + new Vector3(0.31f * _direction, 0.55f), Quaternion.identity);
        direction.y = 0.25f;
        arrow3.GetComponent<Arrow>().SetInitialDirection(direction);
        arrow3.GetComponent<Arrow>().SetAttackEffects(new AttackEffects(GetWeaponDamage(), _characterController.gameObject, AttackEffects));
        arrow3.GetComponent<Transform>().localScale = Vector3.one * 2.5f;
    }
}
