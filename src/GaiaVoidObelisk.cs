/*
 * Draws up to two lines from this obelisk toward the Gaia and Void shield objects found at Start.
 * Each frame it ends a line short of its shield, collapses it when the shield is hidden, and
 * disables it once the target no longer exists.
 */
using UnityEngine;

public class GaiaVoidObelisk : MonoBehaviour
{
    [SerializeField] private LineRenderer m_lineRenderer1 = null;
    [SerializeField] private LineRenderer m_lineRenderer2 = null;

    private Transform m_shieldTransform1 = null;
    private Transform m_shieldTransform2 = null;

    private void Start()
    {
        // The lookups run once. A boss spawned later is never linked, and its line stays disabled.
        if (FindObjectOfType<GaiaModule>())
        {
            m_shieldTransform1 = FindObjectOfType<GaiaModule>().GetShieldObject().transform;
        }
        if (FindObjectOfType<VoidModule>())
        {
            m_shieldTransform2 = FindObjectOfType<VoidModule>().GetShieldObject().transform;
        }
    }

    private void Update()
    {
        UpdateLineRenderer(m_lineRenderer1, m_shieldTransform1);
        UpdateLineRenderer(m_lineRenderer2, m_shieldTransform2);
    }

    private void UpdateLineRenderer(LineRenderer _lineRenderer, Transform _target)
    {
        // Unity's bool check is also false for a destroyed object. That covers a boss destroyed
        // after Start, and this path never re-enables the renderer.
        if(!_target)
        {
            _lineRenderer.enabled = false;
            return;
        }
        // Point 0 is local to this object. The end point is pulled 2 world units back from the
        // shield centre toward the obelisk.
        Vector3 positionTarget = _target.position + (transform.TransformPoint(_lineRenderer.GetPosition(0)) - _target.position).normalized * 2;
        // A hidden shield collapses the line onto point 0, giving it zero length without disabling
        // the renderer.
        positionTarget = _target.gameObject.activeSelf ? positionTarget : transform.TransformPoint(_lineRenderer.GetPosition(0));
        _lineRenderer.SetPosition(1, transform.InverseTransformPoint(positionTarget));
    }
}
