/*
 * Shows a two-step progress display for mint transactions. Each mint method sends a payload from
 * ContractInteractions through the demo controller. The controller's sent and result events then
 * set the processing and complete labels to the reached color, and ResetTextColours sets both
 * back.
 */
using MetaMask.Unity.Samples;
using TMPro;
using UnityEngine;

public class MetaMaskTransactions : MonoBehaviour
{
    public MetaMaskDemo m_metaMaskController;
    public TextMeshProUGUI m_processingText;
    public TextMeshProUGUI m_completeText;
    public Color m_stepReachedColor;
    public Color m_stepNotReachedColor;

    /// <summary>
    /// Labels change only when the controller raises its events, not when this call returns.
    /// </summary>
    public void MintWeapon()
    {
        m_metaMaskController.SendMintTransaction(ContractInteractions.MintWeapon());
    }

    public void MintPet()
    {
        m_metaMaskController.SendMintTransaction(ContractInteractions.MintPet());
    }

    public void MintAbomination()
    {
        m_metaMaskController.SendMintTransaction(ContractInteractions.MintAbomination());
    }

    private void Start()
    {
        // The handlers are subscribed once, so both labels follow every later transaction.
        m_metaMaskController.onTransactionResult += OnTransactionResult;
        m_metaMaskController.onTransactionSent += OnTransactionSent;
    }

    private void OnTransactionSent(object sender, System.EventArgs e)
    {
        m_processingText.color = m_stepReachedColor;
        Debug.Log("semt");
    }

    private void OnTransactionResult(object sender, MetaMask.MetaMaskEthereumRequestResultEventArgs e)
    {
        m_completeText.color = m_stepReachedColor;
        Debug.Log(e.Result.GetString());
    }

    /// <summary>
    /// Call this before a new mint so both steps read as not reached again.
    /// </summary>
    public void ResetTextColours()
    {
        m_processingText.color = m_stepNotReachedColor;
        m_completeText.color = m_stepNotReachedColor;
    }
}
