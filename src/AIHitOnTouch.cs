/*
 * Damages the player on contact. While a collider tagged Player stays in this trigger and the
 * cooldown is over, it passes the scaled attack effects to that player and restarts the cooldown.
 */
using UnityEngine;

public class AIHitOnTouch : MonoBehaviour
{
    [SerializeField] private AttackEffects m_attackEffects;
    [SerializeField] private CooldownTimer m_attackCooldown;
    [SerializeField] private SO_SoundEffect m_hitSFX;
    private void Awake()
    {
        m_attackEffects.m_damage = Mathf.FloorToInt(m_attackEffects.m_damage * (Singleton<EnemyScaling>.Instance?.GetDamageMultipler() ?? 1f));
    }

    private void OnTriggerStay(Collider other)
    {
        if (!m_attackCooldown.IsComplete) { return; }

        if (other.gameObject.CompareTag("Player"))
        {
            Player player = other.gameObject.GetComponent<Player>();
            player.ReceiveAttack(m_attackEffects);
            // The sound plays only if the player is not immune after the hit, but the cooldown
            // restarts either way.
            if (!player.IsImmune)
            {
                m_hitSFX?.Play();
            }
            m_attackCooldown.SetLastUse();
        }
    }
}
