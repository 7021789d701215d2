using UnityEngine;

/// <summary>
/// Flies along its up direction, turning toward m_target while it exists, and hits the first enemy
/// it touches.
/// </summary>
public class HomingMissile : MonoBehaviour
{
    public Transform m_target;

    [SerializeField] private float m_speed = 20f;
    [SerializeField] private float m_turnSpeed = 5f;
    [SerializeField] private float m_lifetime = 5f;

    private AttackEffects m_attackEffects;
    private float m_timeAlive;

    public void SetAttackEffects(AttackEffects _attackEffects)
    {
        m_attackEffects = _attackEffects;
    }

    private void Update()
    {
        // Only counts while enabled, so the build-up before homing does not use up the lifetime.
        m_timeAlive += Time.deltaTime;
        if (m_timeAlive >= m_lifetime)
        {
            Destroy(gameObject);
            return;
        }

        if (m_target != null)
        {
            // Turns up to m_turnSpeed times the rate that would keep the target straight ahead, so the
            // turning circle stays smaller than the distance and the target is reached from any heading.
            Vector3 toTarget = m_target.position - transform.position;
            float maxTurn = m_turnSpeed * m_speed * Time.deltaTime / toTarget.magnitude * Mathf.Rad2Deg;
            transform.up = Quaternion.AngleAxis(Mathf.Clamp(Vector2.SignedAngle(transform.up, toTarget), -maxTurn, maxTurn), Vector3.forward) * transform.up;
        }
        transform.position += transform.up * m_speed * Time.deltaTime;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!enabled || !other.TryGetComponent<Enemy>(out Enemy enemy)) { return; }

        enemy.ReceiveAttack(m_attackEffects);
        // Disabled at once so nothing else is hit before the object goes at the end of the frame.
        enabled = false;
        Destroy(gameObject);
    }
}
