/*
 * Unparenting the particle system lets it keep playing after the floor object is destroyed.
 */
using UnityEngine;

public class BreakableFloor : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem m_breakPS;

    public void BreakFloor()
    {
        m_breakPS.Play(true);
        m_breakPS.transform.parent = null;
        Destroy(gameObject);
    }
}
