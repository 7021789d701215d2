/*
 * Abstract base for thrown weapons: keeps throw tuning (cooldown, gravity, spin, start velocity,
 * trigger layers, animation, trail, sprite) in serialized fields read through getters. Subclasses
 * define TriggerEffect, which receives the collider touched and the thrown object. Pickup goes to
 * the player inventory as an ability.
 */
using UnityEngine;

public abstract class SO_ThrownWeaponBase : SO_WeaponBase
{
    [SerializeField] private float m_cooldown;
    [SerializeField] private float m_gravity;
    [SerializeField] private float m_rotationSpeed;
    [SerializeField] private Vector3 m_startVelocity;
    [SerializeField] private LayerMask m_triggerLayerMask;
    [SerializeField] private ThrowAnimation m_throwAnimation;
    [SerializeField] private GameObject m_trailPrefab;
    [SerializeField] private Sprite m_thrownSprite;
    /// <summary>
    /// The implementations shown decide whether originObject survives the hit; both can destroy it.
    /// </summary>
    public abstract void TriggerEffect(Collider other, GameObject originObject);
    public float GetCooldownTime()
    {
        return m_cooldown;
    }
    public float GetGravity()
    {
        return m_gravity;
    }
    public float GetRotationSpeed()
    {
        return m_rotationSpeed;
    }
    public Vector3 GetStartVelocity()
    {
        return m_startVelocity;
    }
    public LayerMask GetLayerMask()
    {
        return m_triggerLayerMask;
    }

    public GameObject GetTrailPrefab()
    {
        return m_trailPrefab;
    }
    public ThrowAnimation GetAnimationStyle()
    {
        return m_throwAnimation;
    }
    public Sprite GetThrownSprite()
    {
        return m_thrownSprite;
    }
    public enum ThrowAnimation
    {
        OVERHEAD,
        LOW,
    }

    public override SO_ItemBase PickupItem()
    {
        // The returned item comes from PickupAbility, not from this asset directly.
        return PlayerInventory.Instance.PickupAbility(this);
    }

    public override string GetItemType()
    {
        return "Thrown Weapon";
    }
}
