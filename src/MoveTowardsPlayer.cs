/*
 * Moves the object straight toward the Player-tagged object every frame.
 */
using UnityEngine;

public class MoveTowardsPlayer : MonoBehaviour
{
    [SerializeField] private float m_speed;

    private Transform m_player;

    private void Awake()
    {
        m_player = GameObject.FindGameObjectWithTag("Player").transform;
    }

    private void Update()
    {
        gameObject.transform.position += (m_player.position - gameObject.transform.position).normalized * m_speed * Time.deltaTime;

        // Speed grows by its own value each second, so it roughly doubles every 0.69 seconds: 2
        // becomes about 4, then about 8.
        m_speed += m_speed * Time.deltaTime;
    }
}
