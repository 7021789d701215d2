using UnityEngine;
using UnityEngine.Events;

public class CollectParticles : MonoBehaviour
{
    [SerializeField]
    private UnityEvent SoulCollected;

    [SerializeField]
    private ParticleSystem m_collectSoulPS; 

    /// <summary>
    /// Each collision callback counts as exactly one soul.
    /// </summary>
    void OnParticleCollision(GameObject other)
    {
        // Play the collection effect
        m_collectSoulPS.Play(true);

        // Listeners run before the inventory is updated.
        SoulCollected?.Invoke();

        // Updating the inventory (will also update the UI)
        PlayerInventory.Instance.AddSouls(1);
    }
}
