/*
 * Keeps the player's round and soul scores in memory and mirrors them to two named leaderboards.
 * GetUserLeaderboardScores fills the cached values from the server. UpdateScores adds the new
 * souls to the running total and submits it, and it submits the round only when that round beats
 * the stored best. Each successful submission stores the returned rank and raises
 * OnLeaderboardUpdated with a snapshot of all four values.
 */
using UnityEngine.Events;
using UnityEngine;
using LootLocker.Requests;

public class LootLockerLeaderboards : MonoBehaviour
{
    public UnityEvent<LootLockerLeaderboardDetails> OnLeaderboardUpdated;
    public int m_highestRoundReached { get; private set; } = 0;
    public int m_totalSoulsCollected { get; private set; } = 0;
    public int m_highestRoundRank { get; private set; } = 0;
    public int m_totalSoulsRank { get; private set; } = 0;

    public void UpdateScores(int _soulsCollected, int _roundReached)
    {
        // Souls add onto the cached total: with 120 cached, passing 30 submits 150. If the cache
        // was never loaded, the sum starts from 0.
        m_totalSoulsCollected += _soulsCollected;
        UpdateTotalSouls();

        // Only the best round is kept: with 7 stored, reaching round 5 submits nothing for the
        // round board.
        if (_roundReached > m_highestRoundReached)
        {
            m_highestRoundReached = _roundReached;
            UpdateHighestRound();
        }
    }

    private void UpdateTotalSouls()
    {
        string leaderboardKey = "soulsLeaderboard";

        LootLockerSDKManager.SubmitScore("", m_totalSoulsCollected, leaderboardKey, response =>
        {
            if (response.statusCode == 200)
            {
                Debug.Log("Successful");
                // Only this board's rank changes here, and the other rank goes out in the snapshot
                // as last cached.
                m_totalSoulsRank = response.rank;

                OnLeaderboardUpdated?.Invoke(new LootLockerLeaderboardDetails(m_highestRoundReached, m_highestRoundRank, m_totalSoulsCollected, m_totalSoulsRank));
            }
            else
            {
                Debug.Log("failed: " + response.Error);
            }
        });
    }
    public void UpdateHighestRound()
    {
        string leaderboardKey = "roundLeaderboard";
        LootLockerSDKManager.SubmitScore("", m_highestRoundReached, leaderboardKey, response =>
        {
            if (response.statusCode == 200)
            {
                Debug.Log("Successful");
                m_highestRoundRank = response.rank;

                OnLeaderboardUpdated?.Invoke(new LootLockerLeaderboardDetails(m_highestRoundReached, m_highestRoundRank, m_totalSoulsCollected, m_totalSoulsRank));

            }
            else
            {
                Debug.Log("failed: " + response.Error);
            }
        });
    }
    /// <summary>
    /// Reads both boards for the static PlayerID set at login, with the two requests running
    /// independently. Unlike the submit methods, this raises no event, so listeners only see the
    /// loaded values in the next successful submission's snapshot.
    /// </summary>
    public void GetUserLeaderboardScores()
    {
        LootLockerSDKManager.GetMemberRank("roundLeaderboard", LootLockerLogin.PlayerID, (response) =>
    {
        if (response.statusCode == 200)
        {
            Debug.Log("Successful");
                m_highestRoundReached = response.score;
                m_highestRoundRank = response.rank;
            }
        else
        {
            Debug.Log("failed: " + response.Error);

                // A failed lookup resets the cache to 0, so the next UpdateScores totals only the
                // newly passed souls.
                m_highestRoundReached = 0;
                m_highestRoundRank = 0;
            }
    });
        LootLockerSDKManager.GetMemberRank("soulsLeaderboard", LootLockerLogin.PlayerID, (response) =>
        {
            if (response.statusCode == 200)
            {
                Debug.Log("Successful");
                m_totalSoulsCollected = response.score;
                m_totalSoulsRank = response.rank;
            }
            else
            {
                Debug.Log("failed: " + response.Error);

                m_totalSoulsCollected = 0;
                m_totalSoulsRank = 0;
            }
        });
    }

    /// <summary>
    /// The constructor takes its values interleaved as round, round rank, souls, souls rank, which
    /// is not the order the fields are declared in.
    /// </summary>
    public struct LootLockerLeaderboardDetails
    {
        public int m_highestRoundReached;
        public int m_totalSoulsCollected;
        public int m_highestRoundRank;
        public int m_totalSoulsRank;

        public LootLockerLeaderboardDetails(int _highestRound, int _highestRoundRank, int _totalSouls, int _totalSoulsRank)
        {
            m_highestRoundReached = _highestRound;
            m_highestRoundRank = _highestRoundRank;
            m_totalSoulsCollected = _totalSouls;
            m_totalSoulsRank = _totalSoulsRank;
        }
    }
}
