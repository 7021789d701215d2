/*
 * Flies a projectile along an arc that it integrates itself, and resolves what it hits. Spawners
 * set the direction, and optionally attack effects and piercing, before Start turns the direction
 * into a velocity. Update then bleeds horizontal speed, adds gravity and writes the result into
 * the Rigidbody. Triggers stop the arrow on level geometry, or apply its attack to enemies for
 * player arrows and to the player for all others.
 */
using System.Collections.Generic;
using UnityEngine;

public class Arrow : MonoBehaviour
{
    public bool m_piercingArrow { get; private set; }
    public AttackEffects m_attackEffects;

    [SerializeField]
    private float m_speed;

    [SerializeField]
    private float m_drag;
    [SerializeField]
    private float m_gravity;
    [SerializeField]
    private LayerMask m_layerMask;
    [SerializeField]
    private bool m_head;
    [SerializeField]
    private GameObject m_head2;
    [SerializeField]
    private LayerMask m_levelColliderMask;

    [SerializeField]
    private bool m_instantDestroyOnLevelTouch;

    /// <summary>
    /// Set only by SetAttackEffects, and decides whether triggers look for an Enemy or a Player.
    /// </summary>
    bool m_playerArrow;

    Vector3 m_initialDirection;
    /// <summary>
    /// Update changes this each frame: drag takes m_drag per second off the x speed and gravity
    /// takes m_gravity off y. With drag 2, an x speed of 10 becomes 8 after one second.
    /// </summary>
    Vector3 m_currentVelocity;
    // Enemies already hit, so one with several colliders takes the arrow once.
    HashSet<Enemy> m_hitEnemies = new HashSet<Enemy>();

    public void SetPiercingArrow(bool _isPiercing)
    {
        m_piercingArrow = _isPiercing;
    }

    public void SetInitialDirection(Vector3 _direction)
    {
        m_initialDirection = _direction;
    }

    public void SetAttackEffects(AttackEffects _attackEffects)
    {
        m_attackEffects = _attackEffects;
        m_playerArrow = true;
    }

    public void SetDamage(int _damage)
    {
        m_attackEffects.m_damage = _damage;
    }

    // Start is called before the first frame update
    void Start()
    {
        // The direction must be set before this runs; a zero vector normalizes to zero, leaving
        // only gravity to move the arrow.
        m_currentVelocity = m_initialDirection.normalized * m_speed;
        
        if (!m_head)
        {
            // Points local up against the direction of travel; skipped when m_head is set.
            transform.up = -m_currentVelocity.normalized;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Apply drag
        m_currentVelocity.x -= Time.deltaTime * m_drag * Mathf.Sign(m_currentVelocity.x);

        // Apply gravity
        m_currentVelocity.y -= Time.deltaTime * m_gravity;

        // Move arrow by current velocity
        GetComponent<Rigidbody>().velocity = m_currentVelocity;
        

        if (!m_head)
        {
            transform.up = -m_currentVelocity.normalized;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // If hit level
        if (m_levelColliderMask.Contains(other.gameObject.layer))
        {
            // Hit Level - Disable hit box and rigid body
            Destroy(GetComponent<Rigidbody>());
            GetComponent<Collider>().enabled = false;

            if (m_instantDestroyOnLevelTouch)
            {
                Destroy(gameObject);
            }
            else
            {
                // Otherwise the stuck arrow stays for three seconds; disabling the script below
                // stops Update from writing velocity into the removed Rigidbody.
                Destroy(gameObject, 3.0f);
            }


            // Disable script
            enabled = false;
        }


        if (m_playerArrow)
        {
            // Hit enemy
            if (other.TryGetComponent<Enemy>(out Enemy _enemy) && m_hitEnemies.Add(_enemy))
            {
                _enemy.ReceiveAttack(m_attackEffects);  

                // Piercing arrows keep flying and can hit further enemies.
                if (!m_piercingArrow)
                {
                    Destroy(gameObject);
                }
            }
        }
        else
        {
            // Try get player

            if (other.TryGetComponent<Player>(out Player _player))
            {
                // An immune player takes no damage and the arrow keeps flying.
                if (_player.IsImmune)
                    return;
           
                _player.ReceiveAttack(m_attackEffects);

                Destroy(gameObject);
            }
        }


        
    }
}
