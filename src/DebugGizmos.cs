/*
 * In the editor, while the object is selected, draws a wire sphere of m_circleRadius at its
 * position plus m_circlePosOffset.
 */
using UnityEngine;

public class DebugGizmos : MonoBehaviour
{
    public float m_circleRadius;
    public Vector3 m_circlePosOffset;
    private void OnDrawGizmosSelected()
    {
        Gizmos.DrawWireSphere(transform.position + m_circlePosOffset, m_circleRadius);
    }
}
