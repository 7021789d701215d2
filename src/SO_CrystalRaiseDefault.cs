/*
 * A crystal attack that spawns a particle effect and plays a sound, waits m_damageDelay, then
 * damages each Character in a sphere beside the attacker. Attack is a coroutine, so nothing runs
 * until the caller passes it to StartCoroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "CrystalRaise", menuName = "ScriptableObjects/Weapon/CrystalRaise/Default", order = 1)]
public class SO_CrystalRaiseDefault : SO_EquippedWeaponBase
{
    [SerializeField]
    private GameObject m_particlePrefab;
    [SerializeField]
    private Vector3 m_AttackEffectPosOffset;
    [SerializeField]
    private Vector3 m_AttackSpherePosOffset;
    [SerializeField]
    private float m_AttackSphereRadius;
    [SerializeField]
    private float m_damageDelay;
    [SerializeField]
    private SO_SoundEffect m_attackSFX;

    public virtual IEnumerator Attack(GroundedCharacterController _characterController, float _direction, LayerMask _layerMask)
    {
        Vector3 posOffset = m_AttackEffectPosOffset;
        // The effect offset's x is multiplied by _direction, so it both mirrors and scales: an x
        // of 1.5 with direction -1 becomes -1.5.
        posOffset.x *= _direction;

        Instantiate(m_particlePrefab, _characterController.transform.position + posOffset, Quaternion.Euler(-90, 0, 0));
        m_attackSFX.Play();
        // The delay uses scaled time, so slowed time delays the damage too.
        yield return new WaitForSeconds(m_damageDelay);
        AttackDamage(_characterController, _direction, _layerMask);
    }

    protected virtual void AttackDamage(GroundedCharacterController _characterController, float _direction, LayerMask _layerMask)
    {
        Vector3 attackOffset = m_AttackSpherePosOffset;
        // Unlike the effect, the hit sphere flips only on the sign of _direction; a direction of 0
        // counts as facing left.
        attackOffset.x = _direction > 0 ? attackOffset.x : -attackOffset.x;

        Collider[] hits = Physics.OverlapSphere(_characterController.transform.position + attackOffset, m_AttackSphereRadius, _layerMask, QueryTriggerInteraction.Collide);
        AttackEffects attackEffects = new AttackEffects(GetWeaponDamage(), _characterController.gameObject, AttackEffects);
        // A character with several colliders in the sphere is hit only once, and all hit
        // characters share one AttackEffects.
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
