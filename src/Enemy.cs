/*
 * Game enemy built on Character. It scales its health from the optional EnemyScaling singleton and
 * adds camera shake when it is hurt or dies. It also removes itself when it dies or falls below a
 * height limit.
 */
using UnityEngine;

public class Enemy : Character
{
    [SerializeField] private ControlledCapsuleCollider m_controlledCollider = null;
    [SerializeField] private EnemyAISpriteAnimator m_enemyAIAnimator = null;
    [SerializeField] private Gradient m_bloodColour;

    protected override void Awake()
    {
        base.Awake();
        HasDied.AddListener(OnDie);
        DamageTaken.AddListener(OnTakeDamage);

        // Health is filled only after the maximum has been scaled, so the enemy starts at full
        // scaled health.
        IncreaseStats();
    }

    public void IncreaseStats()
    {
        // When no EnemyScaling instance exists, the multiplier falls back to 1 and the maximum
        // health stays unscaled.
        UpdateMaxHealth(Singleton<EnemyScaling>.Instance?.GetHealthMultipler() ?? 1);
        m_Health = m_MaxHealth;
    }

    private void OnDie()
    {
        CameraShake.Instance.AddTrauma(0.25f);
        // Destroy takes effect at the end of the frame, so other HasDied listeners, such as loot
        // spawning, still run in this invocation.
        Destroy(gameObject);
    }

    private void OnTakeDamage()
    {
        CameraShake.Instance.SetTrauma(0.25f);
    }

    private void Update()
    {
        if(transform.position.y < -200)
        {
            Destroy(gameObject);
        }
    }

    public EnemyAISpriteAnimator GetAnimator()
    {
        return m_enemyAIAnimator;
    }
    public Gradient GetBloodColour()
    {
        return m_bloodColour;
    }
}
