/*
 * Hooks the parent HealthComponent's damage and death events to time effects. On death, it asks
 * the shared TimeManager to apply m_deathEffectScale for m_deathEffectLength.
 */
using UnityEngine;

public class TimeEffects : MonoBehaviour
{
    [SerializeField]
    private float m_hitEffectScale;
    [SerializeField]
    private float m_hitEffectLength = 0.02f;

    [SerializeField]
    private float m_deathEffectScale;
    [SerializeField]
    private float m_deathEffectLength = 0.05f;

    private void Awake()
    {
        // GetComponentInParent also checks this object itself, so both listeners attach to the
        // nearest HealthComponent at or above it.
        GetComponentInParent<HealthComponent>().DamageTaken.AddListener(HitEffects);
        GetComponentInParent<HealthComponent>().HasDied.AddListener(DeathEffects);
    }

    private void HitEffects()
    {
    }
    private void DeathEffects()
    {
        TimeManager.Instance.SetTimeScale(m_deathEffectScale, m_deathEffectLength);
    }
}
