/*
 * A magic blast that spawns a ring of shards around the player, expands the ring, then releases
 * the shards one by one to home on enemies. Until release, each shard's collider and HomingMissile
 * are disabled. All released shards share one AttackEffects.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(fileName = "MagicBlast", menuName = "ScriptableObjects/Weapon/MagicBlast/Default", order = 1)]
public class SO_MagicBlastDefault : SO_EquippedWeaponBase
{
    [SerializeField]
    private float m_expandTime = 3f;
    [SerializeField]
    private int m_numOfShards;
    [SerializeField]
    private float m_shardRadius;
    [SerializeField]
    private GameObject m_shardPrefab;
    [SerializeField]
    private SO_SoundEffect m_startHomingSFX;
    [SerializeField]
    private SO_SoundEffect m_buildUpSFX;

    public void Attack(GroundedCharacterController _characterController, LayerMask _layerMask)
    {
        // A ScriptableObject cannot start coroutines, so the blast runs on the controller and
        // stops if the controller is disabled or destroyed.
        _characterController.StartCoroutine(SpawnShards(_characterController));
    }

    private IEnumerator SpawnShards(GroundedCharacterController _characterController)
    {
        // Build up shards
        m_buildUpSFX.Play();
        // The position is captured once, so the ring stays where the attack began even if the
        // player moves.
        Vector3 playerPos = _characterController.transform.position;
        Enemy[] enemies = FindObjectsOfType<Enemy>();
        GameObject[] shards = new GameObject[m_numOfShards];
        for (int i = 0; i < m_numOfShards; i++)
        {
            shards[i] = Instantiate(m_shardPrefab, playerPos, Quaternion.identity);
            shards[i].GetComponent<Collider>().enabled = false;
            // Targets are picked from the enemies present when the attack starts; with no enemies
            // the target is null. The int overload of Random.Range excludes its upper bound.
            shards[i].GetComponent<HomingMissile>().m_target = enemies.Length <= 0 ? null : enemies[Random.Range(0, enemies.Length)].transform;
            shards[i].GetComponent<HomingMissile>().enabled = false;
        }
        
        // Expand shards
        float t = 0;
        // This spaces the shards evenly in the XY plane: 4 shards sit at 0, 90, 180 and 270
        // degrees.
        float angleIncrement = (2 * Mathf.PI) / m_numOfShards;
        Vector3 pos = playerPos;
        while (t < m_expandTime) // Loop while the time has not ended
        {
            // The radius grows linearly with scaled time: halfway through m_expandTime the shards
            // are at half m_shardRadius.
            float radius = m_shardRadius * (t / m_expandTime);
            for (int i = 0; i < m_numOfShards; i++)
            {
                pos.x = playerPos.x + (radius * Mathf.Cos(i * angleIncrement));
                pos.y = playerPos.y + (radius * Mathf.Sin(i * angleIncrement));
                shards[i].transform.position = pos;
                // Pointing up from the player outward makes each shard's down face away from the
                // player.
                shards[i].transform.up = -(playerPos - shards[i].transform.position); // The down of the particle faces away from the player
            }
            t += Time.deltaTime;
            yield return null; // Wait till end of the frame
        }

        // Start homing
        System.Random rnd = new System.Random();
        // Sorting by random keys shuffles the launch order, so shards are not released around the
        // ring in sequence.
        shards = shards.OrderBy(i => rnd.Next()).ToArray();
        AttackEffects attackEffects = new AttackEffects(GetWeaponDamage(), _characterController.gameObject, AttackEffects);
        foreach(GameObject shard in shards)
        {
            shard.GetComponent<Collider>().enabled = true;
            HomingMissile missile = shard.GetComponent<HomingMissile>(); // Start homing
            missile.enabled = true; 
            missile.SetAttackEffects(attackEffects); // Set attack effects
            m_startHomingSFX.Play();
            // Shards launch 0.1 s of scaled time apart, so 8 shards take about 0.8 s.
            yield return new WaitForSeconds(0.1f);
        }
    }
}
