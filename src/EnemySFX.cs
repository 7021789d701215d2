/*
 * Plays a hit sound on every attack received and a death sound on death. It listens to the nearest
 * Character on this object or a parent.
 */
using UnityEngine;
using UnityEngine.Events;

public class EnemySFX : MonoBehaviour
{
    [SerializeField] SO_SoundEffect m_hitSFX;
    [SerializeField] SO_SoundEffect m_dieSFX;

    void Start()
    {
        GetComponentInParent<Character>().OnAttackReceived.AddListener((AttackEffects _) =>
        {
            m_hitSFX.Play();
        });
        GetComponentInParent<Character>().HasDied.AddListener(() => { m_dieSFX.Play(); });
    }
}
