/*
 * Builds the menu's leaderboard screen. UpdateLeaderboards destroys rows from earlier calls,
 * requests the top ten of two LootLocker leaderboards and spawns a LeaderboardEntry row per
 * returned score under each list's parent. It then shows the player's best round, total souls,
 * both ranks and the player name, taken from the LootLockerLeaderboards component on the same
 * object and LootLockerLogin.
 */
using System.Collections.Generic;
using UnityEngine;
using LootLocker.Requests;
using TMPro;

public class MenuLeaderboards : MonoBehaviour
{
    LootLockerLeaderboards m_leaderboardManager;

    [SerializeField] private GameObject m_leaderboardEntryPrefab;

    //GameObject RoundLeaderboard UI Element
    [SerializeField] private Transform m_roundLeaderboard;
    [SerializeField] private Transform m_soulsLeaderboard;

    //TMPro Text for the Highest Round Reached and Leaderboard Rank
    [SerializeField] private TextMeshProUGUI m_roundBestScore;
    [SerializeField] private TextMeshProUGUI m_roundBestRank;

    //TMPro Text for the totalSoulsCollected and Leaderboard Rank
    [SerializeField] private TextMeshProUGUI m_soulsCollected;
    [SerializeField] private TextMeshProUGUI m_soulsRank;

    [SerializeField] private TextMeshProUGUI m_userName;

    List<GameObject> m_createdEntries = new List<GameObject>();

    void Awake()
    {
        //Get the LootLockerLeaderboard Component
        m_leaderboardManager = GetComponent<LootLockerLeaderboards>();
    }

    [ContextMenu("Test")]
    public void UpdateLeaderboards()
    {
        // Rows are tracked so a refresh replaces them rather than appending duplicates.
        foreach (var entry in m_createdEntries)
        {
            Destroy(entry);
        }

        m_createdEntries.Clear();

        GetTopLeaderboardScores("roundLeaderboard", m_roundLeaderboard);
        GetTopLeaderboardScores("soulsLeaderboard", m_soulsLeaderboard);

        // These come from the LootLockerLeaderboards component as it stands at call time, not from
        // the two requests above, whose callbacks run later.
        m_roundBestScore.text = m_leaderboardManager.m_highestRoundReached.ToString();
        m_roundBestRank.text = string.Format("Rank {0}", m_leaderboardManager.m_highestRoundRank);

        m_soulsCollected.text = m_leaderboardManager.m_totalSoulsCollected.ToString();
        m_soulsRank.text = string.Format("Rank {0}", m_leaderboardManager.m_totalSoulsRank);

        m_userName.text = LootLockerLogin.PlayerName;
    }

    private void GetTopLeaderboardScores(string _leaderboard, Transform _parentObj)
    {
        // Asks for at most ten scores starting at offset 0, the top of the board.
        int count = 10;
        /**
        Get the Top ScoreList data from the Leaderboard we want. Creating a LeaderboardEntry for each Score Entry and Instantiate it in the given Parent Object as a Child
        */
        LootLockerSDKManager.GetScoreList(_leaderboard, count, 0, (response) =>
        {
            // Only status 200 builds rows; any other code logs the error and leaves that list
            // empty after the clear above.
            if (response.statusCode == 200)
            {
                Debug.Log("Successful");
                for (int i = 0; i < response.items.Length; i++)
                {
                    var spawnedEntry = Instantiate(m_leaderboardEntryPrefab, _parentObj);
                    // Recorded as each row is spawned, so the next refresh can destroy it.
                    m_createdEntries.Add(spawnedEntry);
                    LootLockerLeaderboardMember member = response.items[i];
                    var entryComponent = spawnedEntry.GetComponent<LeaderboardEntry>();
                    entryComponent.SetupEntry(member.rank, member.player.name, member.score);

                    spawnedEntry.SetActive(true);
                }
            }
            else
            {
                Debug.Log("failed: " + response.Error);
            }
        });
    }
}
