using System.Collections;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// This script has methods for spawning enemies. Options for enemy types and how difficult 
/// they are to spawn exist in the inspector.
/// </summary>
public class SurvivalSpawner : MonoBehaviour
{
    [SerializeField] Vector2 m_areaMin;
    [SerializeField] Vector2 m_areaMax;
    [SerializeField] GameObject[] m_groundEnemies;
    [SerializeField] GameObject[] m_airEnemies;    
    [SerializeField] EnemySpawn[] m_enemySpawns;
    [SerializeField] GameObject[] m_bossEnemies;

    Transform m_enemiesParentObj;

    [System.Serializable] private struct EnemySpawn
    { 
        public int m_cost;
        public int m_roundUnlock;
        public GameObject m_prefab;
        public bool m_isFlyer; //Fliers can only be spawned in a particular height range.
    }

    private void Awake()
    {
        m_enemiesParentObj = new GameObject("Enemies").transform;
        m_enemiesParentObj.parent = transform;
    }
    /// <summary>
    /// Spawns a new round of enemies by randomly picking from available enemy prefabs.
    /// </summary>
    /// <param name="_round"></param>
    /// <returns></returns>
    public IEnumerator Spawn(int _round)
    {
        int spawnsRemaining = Mathf.FloorToInt(2 + _round * _round * 0.03f);
        while (spawnsRemaining > 0)
        {
            yield return null;

            EnemySpawn enemySpawn = m_enemySpawns.GetRandom();
            //To prevent dead ends the game always has to be able to spawn a base enemy.
            if (enemySpawn.m_roundUnlock <= _round && (spawnsRemaining - enemySpawn.m_cost) >= 0)
            {
                //There is a chance for up to 2 enemies to spawn in a single spot.
                int multiCount = Mathf.Clamp(spawnsRemaining / enemySpawn.m_cost, 1, 2);
                spawnsRemaining -= enemySpawn.m_cost * multiCount;
                StartCoroutine(SpawnEnemy(enemySpawn, multiCount));
            }
        }
    }
    /// <summary>
    /// Spawns an enemy far out of the players viewing range.
    /// </summary>
    /// <param name="_enemy"></param>
    /// <param name="_count"></param>
    /// <returns></returns>
    IEnumerator SpawnEnemy(EnemySpawn _enemy, int _count = 1)
    {
        float playableAreaMidY = (m_areaMax.y + m_areaMin.y) / 2;
        float playableAreaRange = m_areaMax.y - m_areaMin.y;
        float highestSpawnHeight = (playableAreaMidY + (playableAreaRange / 4));

        float x = Random.Range(m_areaMin.x, m_areaMax.x);
        //Flying enemies are selected to spawn so they dont overlap the hazardous ground.
        float y = _enemy.m_isFlyer ? highestSpawnHeight : 25;

        Vector2 spawnPoint = new Vector2(x, y);
        
        //If the enemy is spawned within the player camera view, the spawn point is locked to a new X position.
        while (IsPointInCameraView(spawnPoint))
        {
            spawnPoint.x = Random.Range(m_areaMin.x, m_areaMax.x);
            yield return null;
        }
        Instantiate(_enemy.m_prefab, spawnPoint, Quaternion.identity, m_enemiesParentObj);
        if (_count >= 2)
        {
            Instantiate(_enemy.m_prefab, spawnPoint + Vector2.left * 3, Quaternion.identity, m_enemiesParentObj);
        }
        if (_count == 3)
        {
            Instantiate(_enemy.m_prefab, spawnPoint + Vector2.right * 3, Quaternion.identity, m_enemiesParentObj);
        }
        yield return null;
    }

    /// <summary>
    /// Spawns a boss which shows off its health alone.
    /// </summary>
    public void SpawnBoss()
    {
        HealthComponent[] bossHealthComponents = new HealthComponent[2];
        for (int i = 0; i < 2; i++)
        {
            Vector2 bossSpawnPoint = new Vector2(0f, 40f);
            bossHealthComponents[i] = Instantiate(m_bossEnemies[i], bossSpawnPoint, Quaternion.identity, m_enemiesParentObj).GetComponent<HealthComponent>();
        }
        FindObjectOfType<BossHealthPool>().InitHealthPool(bossHealthComponents);
    }

    private bool IsPointInCameraView(Vector2 _point)
    {
        Vector3 point = Camera.main.WorldToScreenPoint(_point);
        return (point.x >= 0f && point.x <= Screen.width);
    }
    
    private void TestSpawnAllEnemies()
    {
        foreach (EnemySpawn spawner in m_enemySpawns)
        {
            StartCoroutine(SpawnEnemy(spawner));
        }
    }

    private void OnDrawGizmos()
    {
    }
}
