/*
 * When the parent Enemy dies, this spawns a soul prefab at the parent Character's position with
 * probability m_chanceToSpawn.
 */
using UnityEngine;

public class SoulParticle : MonoBehaviour
{
    [SerializeField]
    private float m_chanceToSpawn = 0.3f;
    [SerializeField]
    private GameObject m_soulParticle;

    private void Awake()
    {
        GetComponentInParent<Enemy>().HasDied.AddListener(SpawnSoul);
    }

    private void SpawnSoul()
    {
        // With the default of 0.3, roughly three deaths in ten spawn a soul. A chance of 1 or more
        // always spawns one.
        if(Random.value <= m_chanceToSpawn)
        {
            Instantiate(m_soulParticle, GetComponentInParent<Character>().transform.position, Quaternion.identity);
        }
    }
}
