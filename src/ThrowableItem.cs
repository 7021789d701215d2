/*
 * Drives a thrown projectile. Throw copies velocity, gravity, spin, sprite and trail from the
 * thrown-weapon asset and mirrors them by the horizontal direction. OnTriggerEnter then passes
 * each new object on the asset's layers to the asset's TriggerEffect.
 */
using System.Collections.Generic;
using UnityEngine;

public class ThrowableItem : MonoBehaviour
{
    [SerializeField] private float radius;
    private LayerMask m_triggerLayerMask;
    private SO_ThrownWeaponBase m_thrownItem;

    private GameObject m_trailObject;
    // Objects already struck, so an object with several colliders sets off the effect once.
    private HashSet<GameObject> m_hitObjects = new HashSet<GameObject>();

    public void Throw(float _XDirection, SO_ThrownWeaponBase _thrownItem)
    {
        Vector3 startVelocity = _thrownItem.GetStartVelocity();
        m_triggerLayerMask = _thrownItem.GetLayerMask();
        m_thrownItem = _thrownItem;
        // _XDirection mirrors the x velocity and the spin, and a negative value flips the sprite,
        // so the same asset can be thrown either way.
        GetComponent<Rigidbody>().velocity = new Vector3(startVelocity.x * _XDirection, startVelocity.y, startVelocity.z);
        GetComponent<ConstantForce>().force = new Vector3(0, _thrownItem.GetGravity(), 0);
        GetComponent<ConstantForce>().torque = new Vector3(0, 0, -_thrownItem.GetRotationSpeed() * _XDirection);
        GetComponent<SpriteRenderer>().sprite = _thrownItem.GetThrownSprite();
        GetComponent<SpriteRenderer>().flipX = _XDirection < 0;
        m_trailObject = Instantiate(_thrownItem.GetTrailPrefab(), transform);
    }

    private void OnTriggerEnter(Collider other)
    {
        // Throw must have run first, because the mask and the item come from it.
        if (!m_triggerLayerMask.Contains(other.gameObject.layer) || !m_hitObjects.Add(other.gameObject)) return;

        // The trail is detached and kept for 3 s so it can outlast the projectile.
        m_trailObject.transform.parent = null;
        Destroy(m_trailObject, 3);
        m_thrownItem.TriggerEffect(other, gameObject);
    }

    /// <summary>
    /// radius is used only to draw this gizmo.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        Gizmos.DrawWireSphere(transform.position, radius);
    }
}
