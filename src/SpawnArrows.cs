using UnityEngine;
/// <summary>
/// Just a temp script that spawns an arrow into the world over regular intervals for testing purposes.
/// </summary>
public class SpawnArrows : MonoBehaviour
{
    public GameObject m_arrow;
    private void Start()
    {
        InvokeRepeating("Spawn", 0f, 2f);
    }
    void Spawn()
    {
        Instantiate(m_arrow, transform.position, Quaternion.Euler(0f, 0f, 90f));
    }
}
