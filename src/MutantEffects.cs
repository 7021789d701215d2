/*
 * Spawns the thorns prefab at this object's position plus an offset, with a strong camera shake.
 */
using UnityEngine;

public class MutantEffects : MonoBehaviour
{
    [SerializeField] private Vector3 m_thornsOffset;

    [SerializeField] private GameObject m_thornsPrefab;
    
    public void SpawnThorns()
    {
        CameraShake.Instance.AddTrauma(0.8f);
        
        Instantiate(m_thornsPrefab, transform.position + m_thornsOffset, Quaternion.identity);
    }
}
