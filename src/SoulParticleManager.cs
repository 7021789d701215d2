using UnityEngine;

public class SoulParticleManager : MonoBehaviour
{
    public static SoulParticleManager Instance;

    [SerializeField] private ParticleSystem m_soulPS;

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Emits _count soul particles at _position. Each becomes a soul when it hits the player's
    /// CollectParticles.
    /// </summary>
    public void SpawnSouls(Vector3 _position, int _count)
    {
        m_soulPS.transform.position = _position;
        m_soulPS.Emit(_count);
    }
}
