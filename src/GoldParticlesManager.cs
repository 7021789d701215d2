using UnityEngine;

public class GoldParticlesManager : MonoBehaviour
{
    public static GoldParticlesManager Instance;

    [SerializeField] private ParticleSystem m_goldPS;

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Emits one gold particle per coin at _position and adds the gold to the inventory.
    /// </summary>
    public void SpawnGold(Vector3 _position, int _amount)
    {
        m_goldPS.transform.position = _position;
        m_goldPS.Emit(_amount);
        PlayerInventory.Instance.AddGold(_amount);
    }
}
