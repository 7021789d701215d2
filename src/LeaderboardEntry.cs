/*
 * Fills one leaderboard row's rank, name and score labels; MenuLeaderboards calls SetupEntry on
 * each row it spawns.
 */
using UnityEngine;
using TMPro;

public class LeaderboardEntry : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI m_rankText;
    [SerializeField] private TextMeshProUGUI m_nameText;
    [SerializeField] private TextMeshProUGUI m_scoreText;

    public void SetupEntry(int _rank, string _name, int _score)
    {
        m_rankText.text = _rank.ToString();
        m_nameText.text = _name;
        m_scoreText.text = _score.ToString();
    }

}
