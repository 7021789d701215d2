/*
 * A thrown weapon asset that damages an enemy on contact; on anything else it halts the thrown
 * object and destroys it after two seconds. The attack is built from the weapon's damage, the
 * thrown object and its effect list. Destruction also spawns m_destroyPS, when assigned.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable, CreateAssetMenu(fileName = "ThrownDamage", menuName = "ScriptableObjects/ThrownObj/Damage", order = 1)]
public class SO_ThrownDamageBase : SO_ThrownWeaponBase
{
    [SerializeField] private bool m_destroyOnEnemyHit;
    [SerializeField] private GameObject m_destroyPS;

    public override void TriggerEffect(Collider _other, GameObject _originObject)
    {
        var attackPower = new AttackEffects(GetWeaponDamage(), _originObject, AttackEffects);

        if (_other.TryGetComponent(out Enemy enemy)) //If you hit an enemy, do damage
        {
            enemy.ReceiveAttack(attackPower);
            // When this flag is off, the object stays alive after damaging an enemy.
            if (m_destroyOnEnemyHit)
            {
                DestroyObject(_originObject);
            }
        }
        else //stop the thrown object and destroy after a certain amount of time (2s)
        {
            _originObject.GetComponent<Rigidbody>().velocity = Vector3.zero;
            // A ScriptableObject has no StartCoroutine, so the timer runs on the thrown object's
            // ThrowableItem and stops if that object is destroyed first.
            _originObject.GetComponent<ThrowableItem>().StartCoroutine(DestroyTimer(_originObject));
        }
    }

    private IEnumerator DestroyTimer(GameObject _originObject)
    {
        float timer = 2f;
        // Counts down scaled frame time, so it ends on the first frame after about two game-time
        // seconds.
        while (timer > 0f)
        {
            timer -= Time.deltaTime;

            yield return null;
        }

        DestroyObject(_originObject);
    }

    private void DestroyObject(GameObject _originObject)
    {
        Destroy(_originObject);

        //if destroy particle system isn't there, just return
        if (!m_destroyPS)
        {
            return;
        }
        // Destroy takes effect after the current frame, so the position can still be read here.
        Instantiate(m_destroyPS, _originObject.transform.position, Quaternion.identity);
    }
}
