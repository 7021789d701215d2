using System;
using System.Collections.Generic;
using System.Globalization;
using System.Numerics;
using System.Threading.Tasks;
using MetaMask.Models;
using MetaMask.Unity;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Checks the connected wallet for splicer tokens. Owning at least one is what lets the player log in.
/// </summary>
public class MetaMaskLogin : MonoBehaviour
{
    public UnityEvent OnSplicersFound;

    [SerializeField] private string m_splicerContract;

    private List<BigInteger> m_splicerIDs = new List<BigInteger>();

    private void OnEnable()
    {
        MetaMaskUnity.Instance.Wallet.WalletAuthorized += OnWalletAuthorized;
    }

    private void OnDisable()
    {
        MetaMaskUnity.Instance.Wallet.WalletAuthorized -= OnWalletAuthorized;
    }

    public List<BigInteger> GetSplicerIDs()
    {
        return m_splicerIDs;
    }

    private async void OnWalletAuthorized(object _sender, EventArgs _e)
    {
        // ABI arguments are 32-byte words: the address is left-padded with zeros.
        string owner = MetaMaskUnity.Instance.Wallet.SelectedAddress.Substring(2).PadLeft(64, '0');

        m_splicerIDs.Clear();

        // balanceOf(address), then tokenOfOwnerByIndex(address, index) for each token owned.
        BigInteger balance = await CallSplicerContract("0x70a08231" + owner);
        for (BigInteger i = 0; i < balance; i++)
        {
            m_splicerIDs.Add(await CallSplicerContract("0x2f745c59" + owner + i.ToString("x64")));
        }

        if (m_splicerIDs.Count > 0)
            OnSplicersFound?.Invoke();
    }

    private async Task<BigInteger> CallSplicerContract(string _data)
    {
        var request = new MetaMaskEthereumRequest
        {
            Method = "eth_call",
            Parameters = new object[] { new { to = m_splicerContract, data = _data }, "latest" }
        };
        var result = await MetaMaskUnity.Instance.Wallet.Request(request);
        return BigInteger.Parse("0" + result.GetString().Substring(2), NumberStyles.HexNumber);
    }
}
