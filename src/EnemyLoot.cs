/*
 * Drops gold, souls and item loot at the enemy's position when its Enemy component raises HasDied.
 * The listener is added in Awake. After that, RemoveLootDrops can clear every drop so the death
 * spawns nothing.
 */
using UnityEngine;

public class EnemyLoot : MonoBehaviour
{
    /// <summary>
    /// Gold and soul ranges are inclusive on both ends: x is the minimum and y is the maximum.
    /// </summary>
    [SerializeField] private Vector2Int m_goldDropRange = new Vector2Int(3, 10);
    [SerializeField] private Vector2Int m_soulsDropRange = new Vector2Int(1, 1);
    [SerializeField] private LootDrop[] m_itemDrops = null;

    [System.Serializable]
    public class LootDrop
    {
        public LootType m_lootType;
        public ItemRarity m_rarity;
    }

    private void Awake()
    {
        GetComponent<Enemy>().HasDied.AddListener(SpawnLoot);
    }

    /// <summary>
    /// This has to run before the enemy dies to take effect. With both ranges zeroed,
    /// Random.Range(0, 1) returns 0, and the empty array skips the item loop.
    /// </summary>
    public void RemoveLootDrops()
    {
        m_goldDropRange = Vector2Int.zero;
        m_soulsDropRange = Vector2Int.zero;
        m_itemDrops = new LootDrop[0];
    }

    private void SpawnLoot()
    {
        // The integer Random.Range excludes its upper bound, hence the +1. The default (3, 10)
        // therefore yields 3 to 10 gold.
        GoldParticlesManager.Instance.SpawnGold(transform.position, Random.Range(m_goldDropRange.x, m_goldDropRange.y + 1));
        int numberOfSouls = Random.Range(m_soulsDropRange.x, m_soulsDropRange.y + 1);
        SoulParticleManager.Instance.SpawnSouls(transform.position, numberOfSouls);

        // Each entry spawns exactly one item, so listing the same type twice drops two items.
        foreach (LootDrop lootDrop in m_itemDrops)
        {
            switch (lootDrop.m_lootType)
            {
                case LootType.PRIMARYWEAPON:
                    Singleton<LootFactory>.Instance.CreateDroppedItem(Singleton<LootFactory>.Instance.GetPrimaryWeapon(lootDrop.m_rarity)).transform.position = transform.position;
                    break;
                case LootType.MAGICWEAPON:
                    Singleton<LootFactory>.Instance.CreateDroppedItem(Singleton<LootFactory>.Instance.GetMagicWeapon(lootDrop.m_rarity)).transform.position = transform.position;
                    break;
                // Thrown weapons and potions ignore the entry's rarity.
                case LootType.THROWNWEAPON:
                    Singleton<LootFactory>.Instance.CreateDroppedItem(Singleton<LootFactory>.Instance.GetThrownWeapon()).transform.position = transform.position;
                    break;
                case LootType.POTION:
                    Singleton<LootFactory>.Instance.CreateDroppedItem(Singleton<LootFactory>.Instance.GetPotion()).transform.position = transform.position;
                    break;
                default:
                    break;
            }
        }
    }
}
