/*
 * A thrown explosive that, when triggered, hits every enemy found in a sphere around the thrown
 * object with the weapon's attack. It then spawns the explosion prefab half a unit above that
 * point, plays the sound and destroys the thrown object.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable, CreateAssetMenu(fileName = "ThrownExplosion", menuName = "ScriptableObjects/ThrownObj/Explosion", order = 1)]
public class SO_ThrownExplosionBase : SO_ThrownWeaponBase
{
    [SerializeField] private float m_explosionRadius;
    [SerializeField] private LayerMask m_damageLayerMask;
    [SerializeField] private GameObject m_explosionPrefab;
    [SerializeField] private SO_SoundEffect m_explosionSound;

    public override void TriggerEffect(Collider _other, GameObject _originObject)
    {        
        // The radius is measured from the thrown object's position, only colliders on
        // m_damageLayerMask are found, and Collide makes trigger colliders count too.
        var hits = Physics.OverlapSphere(_originObject.transform.position, m_explosionRadius, m_damageLayerMask, QueryTriggerInteraction.Collide);

        // One attack is built and passed once to every enemy in range, however many of its
        // colliders the sphere finds.
        var attackPower = new AttackEffects(GetWeaponDamage(), _originObject, AttackEffects);
        var hitEnemies = new HashSet<Enemy>();

        foreach (Collider col in hits)
        {
            // HashSet.Add returns false for an enemy already in the set, which skips its further
            // colliders.
            if (col.TryGetComponent(out Enemy enemy) && hitEnemies.Add(enemy))
            {
                enemy.ReceiveAttack(attackPower);
            }
        }

        Instantiate(m_explosionPrefab, _originObject.transform.position + new Vector3(0, 0.5f, 0), Quaternion.identity);
        m_explosionSound.Play();
        Destroy(_originObject);
    }
}
