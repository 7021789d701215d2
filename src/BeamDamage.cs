/*
 * Deals damage to a Player that enters this trigger, then again each time the player has stayed
 * inside for one full tick interval.
 */
using UnityEngine;

public class BeamDamage : MonoBehaviour
{
    [Header("Beam")]
    [SerializeField] private int m_DamagePerTick = 0;
    [SerializeField] private float m_tickTimeInSeconds;

    private float m_beamTickTimer = 0;

    private void OnTriggerEnter(Collider other)
    {
        if(!other.gameObject.TryGetComponent<Player>(out Player player))
            return;
        player.TakeDamage(m_DamagePerTick);
    }

    private void OnTriggerStay(Collider other)
    {
        if (!other.gameObject.TryGetComponent<Player>(out Player player))
            return;

        // Trigger callbacks run on the physics step, so the fixed step is the elapsed time. One
        // timer is shared by every collider inside. Subtracting the interval keeps the remainder:
        // with a 0.5 s tick and a 0.02 s step, damage repeats every 25 steps.
        m_beamTickTimer += Time.fixedDeltaTime;
        if (m_beamTickTimer < m_tickTimeInSeconds)
            return;
        m_beamTickTimer -= m_tickTimeInSeconds;
        player.TakeDamage(m_DamagePerTick);
    }

    private void OnTriggerExit(Collider other)
    {
    }
}
