/*
 * Shows the player's leaderboard standing on a game-over screen and sends new scores. On Start it
 * asks the LootLockerLeaderboards component to load the stored ranks and then listens for its
 * update event. That event fires after each successful score submission and rewrites the four
 * labels.
 */
using TMPro;
using UnityEngine;
using LootLocker.Requests;
using static LootLockerLeaderboards;

public class LeaderboardSubmission : MonoBehaviour
{
    private LootLockerLeaderboards m_leaderboardManager;

    [SerializeField] TextMeshProUGUI m_roundReached;
    [SerializeField] TextMeshProUGUI m_roundReachedRank;
    [SerializeField] TextMeshProUGUI m_soulsCollected;
    [SerializeField] TextMeshProUGUI m_soulsCollectedRank;

    private void Start()
    {
        // The leaderboard component must sit on the same GameObject, because GetComponent returns
        // null otherwise and the next line throws.
        m_leaderboardManager = GetComponent<LootLockerLeaderboards>();
        m_leaderboardManager.GetUserLeaderboardScores();
        m_leaderboardManager.OnLeaderboardUpdated.AddListener(UpdateGameOverUI);
    }

    private void UpdateGameOverUI(LootLockerLeaderboardDetails _leaderboardScores)
    {
        m_roundReached.text = $"Highest Round Reached: {_leaderboardScores.m_highestRoundReached}";
        m_roundReachedRank.text = $"Rank: {_leaderboardScores.m_highestRoundRank}";
        m_soulsCollected.text = $"Total Souls Collected: {_leaderboardScores.m_totalSoulsCollected}";
        m_soulsCollectedRank.text = $"Rank: {_leaderboardScores.m_totalSoulsRank}";
    }

    [ContextMenu("submitscores")]
    public void SendScoresToLeaderboard()
    {
        // Sends the lifetime soul count, not the spendable balance, along with the current round,
        // and each accepted submission refreshes the labels on its own.
        m_leaderboardManager.UpdateScores(PlayerInventory.Instance.TotalSoulsCollected, SurvivalGameManager.Instance.GetCurrentRound());
    }
}
