/*
 * Extends Character with mana, a timed immunity window, health potions and death handling for the
 * player. Awake captures base values and subscribes to stat multiplier changes and soul pickups.
 * Update regenerates mana, FixedUpdate checks the potion button, and the damage overrides check
 * the immunity timer before flashing the sprite. After Awake, mana changes go through UseMana,
 * AddMana or UpdateMaxMana, which raise ManaChanged.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Player : Character
{
    [HideInInspector]
    public UnityEvent ManaChanged;

    [SerializeField]
    private CooldownTimer m_ImmuneTimer = new CooldownTimer();

    [SerializeField]
    protected int m_mana;
    [SerializeField]
    protected int m_maxMana;

    [SerializeField]
    private GameObject m_deathEffects;

    [SerializeField]
    private GroundedCharacterController m_CharacterController;

    [SerializeField]
    private SO_SoundEffect m_healthPotionSFX;

    /// <summary>
    /// Timer-based immunity, separate from Character's boolean m_isImmune that SetImmunity(bool)
    /// sets.
    /// </summary>
    public bool IsImmune => !m_ImmuneTimer.IsComplete;

    /// <summary>
    /// Max mana before any multiplier, captured in Awake so each multiplier change scales from it
    /// and not from an earlier result.
    /// </summary>
    int m_baseMaxMana;

    PlayerInput m_playerInput;

    readonly CooldownTimer m_HealthPotionCooldown = new CooldownTimer(1.0f);

    Color m_originalSpriteColour;

    float m_regenManaTimer;

    protected override void Awake()
    {
        base.Awake();

        m_originalSpriteColour = m_spriteRenderer.color;

        HasDied.AddListener(Die);

        // We want to set max health based on the scriptable object once it's loaded but it might not be at the start of this script so make sure current health is still correct
        m_Health = m_MaxHealth;

        PlayerStats playerStats = Singleton<PlayerStats>.Instance;
        playerStats.OnHealthMultiplierChanged.AddListener(UpdateMaxHealth);

        // We want to set max mana based on the scriptable object once it's loaded but it might not be at the start of this script so make sure current mana is still correct
        m_baseMaxMana = m_maxMana;
        m_mana = m_maxMana;

        playerStats.OnManaMultiplierChanged.AddListener(UpdateMaxMana);

        m_playerInput = FindObjectOfType<PlayerInput>();

        // Subscribe mana regen to pickup of souls
        GetComponent<PlayerInventory>().SoulsCollected.AddListener(RegainManaThroughSouls);
    }

    private void FixedUpdate()
    {
        HealthPotionLogic();
    }

    private void Update()
    {
        m_regenManaTimer += Time.deltaTime;
        // About one mana per second; resetting to 0 drops any overshoot, so at 60 fps the 61st
        // frame (about 1.017 s) grants the point.
        if(m_regenManaTimer > 1f)
        {
            m_regenManaTimer = 0;
            
            AddMana(1);
        }
    }

    private void RegainManaThroughSouls(int _numSoulsCollected)
    {
        // Four mana per soul: 3 souls add 12, which AddMana clamps to max mana.
        AddMana(_numSoulsCollected * 4);
    }

    private void HealthPotionLogic()
    {
        if(!m_HealthPotionCooldown.IsComplete)
        {
            return;
        }

        // A potion needs the button pressed, at least one in stock and health below max; the 1 s
        // cooldown then blocks the next use.
        if(m_playerInput.GetButton("HealthPotion").m_WasJustPressed && PlayerInventory.Instance.HealthPotions > 0 && m_Health < m_MaxHealth)
        {
            Heal(50);

            PlayerInventory.Instance.ModifyHealthPotionsAmount(-1);

            m_healthPotionSFX.Play();

            m_HealthPotionCooldown.SetLastUse();
        }
    }

    public void Die()
    {
        // Does nothing unless IsDead is set, so calls made before health runs out are ignored.
        if(!IsDead)
        {
            return;
        }

        Instantiate(m_deathEffects, transform.position, Quaternion.identity);

        Destroy(gameObject);
    }

    public override void TakeDamage(int amount)
    {
        if (!m_ImmuneTimer.IsComplete)
        {
            // Currently immune so don't do damage
            return;
        }

        StartCoroutine(DamageSpriteColorAnimation());

        base.TakeDamage(amount);
    }

    public void TakeDamage(int amount, Vector3 launchVelocity)
    {
        if(!m_ImmuneTimer.IsComplete)
        {
            // Currently immune so don't do damage
            return;
        }

        // The immunity check is repeated above so the launch is skipped too when immune; this call
        // goes to the override, which checks again.
        TakeDamage(amount);

        m_CharacterController.LaunchCharacter(launchVelocity, true);
    }

    public void SetImmunity(float time)
    {
        // Starts an immunity window of the given length from now; IsImmune stays true until it has
        // passed.
        m_ImmuneTimer.SetCooldown(time);
        m_ImmuneTimer.SetLastUse();
    }

    private void UpdateMaxMana(float _manaMulti)
    {
        // Base 100 with multiplier 1.5 gives 150; the cast truncates, and current mana is not
        // changed here.
        m_maxMana = (int)(m_baseMaxMana * _manaMulti);
        ManaChanged?.Invoke();
    }

    public virtual void UseMana(int _amount)
    {
        if(Empty)
        {
            return;
        }

        if (_amount == 0)
        {
            return;
        }

        // No clamping here: using 5 with 3 left gives -2, and Empty then blocks further use until
        // AddMana raises it.
        m_mana -= _amount;
        ManaChanged?.Invoke();
    }

    public virtual void AddMana(int _amount)
    {
        if (_amount == 0)
        {
            return;
        }

        m_mana += _amount;
        // Clamping after the add pulls a negative balance up to 0: -2 plus 1 gives 0.
        m_mana = Mathf.Clamp(m_mana, 0, m_maxMana);
        ManaChanged?.Invoke();
    }

    public bool Empty => m_mana <= 0;

    public float GetMana()
    {
        return m_mana;
    }

    public float GetMaxMana()
    {
        return m_maxMana;
    }

    private IEnumerator DamageSpriteColorAnimation()
    {
        float flashTime = 0.05f;
        m_spriteRenderer.color = Color.red;
        while (flashTime > 0)
        {
            m_spriteRenderer.color = Color.Lerp(m_originalSpriteColour, Color.red, flashTime / 0.05f);
            flashTime -= Time.deltaTime;
            yield return null;
        }
        m_spriteRenderer.color = m_originalSpriteColour;
    }
}
