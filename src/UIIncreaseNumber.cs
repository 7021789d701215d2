/*
 * A counter text that adds m_increaseBy on each Increase call, shows the prefix followed by the
 * amount, and flashes m_flashColor for 0.1 s of scaled time.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class UIIncreaseNumber : MonoBehaviour
{
    [SerializeField] private int m_currentAmount;
    [SerializeField] private int m_increaseBy;
    [SerializeField] private string m_prefix;
    public Color m_flashColor;
    private Color m_normalColor;

    private void Awake()
    {
        // The colour is captured once, so overlapping flashes still end on the original colour.
        m_normalColor = GetComponent<TextMeshProUGUI>().color;
    }

    public void Increase()
    {
        m_currentAmount += m_increaseBy;
        // Example: prefix "Score", amount 10 and step 5 give "Score 15".
        GetComponent<TextMeshProUGUI>().text = string.Format("{0} {1}", m_prefix, m_currentAmount);
        StartCoroutine(Flash());
    }

    IEnumerator Flash()
    {
        GetComponent<TextMeshProUGUI>().color = m_flashColor;
        yield return new WaitForSeconds(0.1f);
        GetComponent<TextMeshProUGUI>().color = m_normalColor;
    }
}
