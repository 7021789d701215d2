/*
 * Throws the equipped item by spawning m_throwableObject beside the player when an animation event
 * containing "Throw" arrives. ThrownItemChanged, registered on the inventory's Ability1Changed
 * event, sets the item, its cooldown, the animation length and the spawn offset for its low or
 * overhead style. Until it has run, no throw can start. StartModuleImpl stops and faces the
 * player, and UpdateModule counts down the animation length that keeps the module applicable. The
 * cooldown restarts at the moment of release.
 */
using UnityEngine;

public class ThrowModule : GroundedControllerAbilityModule
{
    [SerializeField] GameObject m_throwableObject;
    [SerializeField] SO_SoundEffect m_throwSFX;
    /// <summary>
    /// Overwritten with the low or overhead offset whenever the item changes.
    /// </summary>
    [SerializeField] Vector3 m_spawnPos = new Vector3(1.2875f, 1.0425f, 0.0f);
    float m_animationLength;
    float m_overheadAnimationLength = 0.756f;
    float m_lowAnimationLength = 0.422f;

    Vector3 m_overheadSpawnPos = new Vector3(1.2875f, 1.0425f, 0.0f);
    Vector3 m_lowSpawnPos = new Vector3(1.5f, 0.3f, 0.0f);


    float m_CurrentAttackLeft = 0.0f;
    float m_CurrentAttackDirection;


    /// <summary>
    /// Replaced by the item's own cooldown time in ThrownItemChanged and exposed through
    /// GetCooldownTimer.
    /// </summary>
    CooldownTimer m_cooldownTimer = new CooldownTimer(3);
    public CooldownTimer GetCooldownTimer() {return m_cooldownTimer;}


    SpriteAnimator m_spriteAnimator;
    SO_ThrownWeaponBase m_thrownItem;

    public override void InitModule(CharacterControllerBase a_CharacterController)
    {
        base.InitModule(a_CharacterController);
        m_spriteAnimator = m_CharacterController.GetComponentInChildren<SpriteAnimator>();
        m_spriteAnimator.AnimationEvent.AddListener(ReceiveAnimationEvent);

        PlayerInventory.Instance.Ability1Changed.AddListener(ThrownItemChanged);
    }

    protected override void StartModuleImpl()
    {
        m_ControlledCollider?.UpdateContextInfo();

        // An input x of exactly zero faces left.
        m_CurrentAttackDirection = m_CharacterController.GetLastGoodInputDirection().x > 0.0f ? 1 : -1;

        StartAttack();

        m_throwSFX.Play();
    }

    public override void UpdateModule()
    {
        m_CurrentAttackLeft -= Time.deltaTime;
    }

    protected override void EndModuleImpl()
    {
        m_ControlledCollider?.UpdateContextInfo();

        m_spriteAnimator.LockZScaling(false);
    }

    void StartAttack()
    {
        m_CurrentAttackLeft = m_animationLength;

        m_spriteAnimator.UpdateZScale(m_CurrentAttackDirection);
        m_spriteAnimator.LockZScaling(true);

        // Stops all motion at the start of the throw.
        m_ControlledCollider.SetVelocity(Vector3.zero);
    }

    private void ReceiveAnimationEvent(string _message)
    {
        if(_message.Contains("Throw"))
        {
            Throw();
        }
    }

    void Throw()
    {
        Vector3 offset = m_spawnPos;
        // Mirrors the spawn offset for leftward throws, e.g. x 1.5 becomes -1.5.
        offset.x *= m_CurrentAttackDirection > 0.0f ? 1 : -1;


        GameObject go = Instantiate(m_throwableObject, m_CharacterController.transform.position + offset, Quaternion.identity);
        // The spawned object must carry ThrowableItem; it receives the direction and the current
        // item.
        go.GetComponent<ThrowableItem>().Throw(m_CurrentAttackDirection, m_thrownItem);
        // The cooldown starts at release rather than at the start of the animation.
        m_cooldownTimer.SetLastUse();

    }

    void ThrownItemChanged(SO_ThrownWeaponBase _item)
    {
        m_thrownItem = _item;
        m_cooldownTimer.SetCooldown(_item.GetCooldownTime());

        if (m_thrownItem.GetAnimationStyle() == SO_ThrownWeaponBase.ThrowAnimation.LOW) 
        {
            m_animationLength = m_lowAnimationLength;
        }
        else
        {
            m_animationLength = m_overheadAnimationLength;
        }

        m_spawnPos = m_thrownItem.GetAnimationStyle() == SO_ThrownWeaponBase.ThrowAnimation.LOW ? m_lowSpawnPos : m_overheadSpawnPos;
    }

    public override bool IsApplicable()
    {
        if (!m_IsActive)
        {
            // The UnityEngine object-to-bool test is false while no item has been set, so nothing
            // can be thrown before the first ThrownItemChanged.
            return AbilityInputJustPressed() && m_cooldownTimer.IsComplete && m_thrownItem;
        }

        return m_CurrentAttackLeft > 0.0f;
    }

    public override string GetSpriteState()
    {
        // Chooses the sprite state by the item's animation style, so an item must be set.
        if(m_thrownItem.GetAnimationStyle() == SO_ThrownWeaponBase.ThrowAnimation.LOW)
        {
            return "LowThrow";
        }

        return "Throw";
    }
}
