/*
 * Sends a mint transaction through the MetaMask wallet and reports progress through two events.
 * The first fires right after the request is issued, and the second carries the request with its
 * awaited result.
 */
using System;
using MetaMask.Models;
using UnityEngine;

namespace MetaMask.Unity.Samples
{
    public class MetaMaskDemo : MonoBehaviour
    {
        public event EventHandler onTransactionSent;
        public event EventHandler<MetaMaskEthereumRequestResultEventArgs> onTransactionResult;

        public async void SendMintTransaction(MintTransaction _transaction)
        {
            var request = new MetaMaskEthereumRequest
            {
                Method = "eth_sendTransaction",
                Parameters = new MintTransaction[] { _transaction }
            };
            // Not awaited yet, so onTransactionSent fires before the wallet answers.
            var result = MetaMaskUnity.Instance.Wallet.Request(request);
            onTransactionSent?.Invoke(this, EventArgs.Empty);

            // The result carries the transaction hash.
            onTransactionResult?.Invoke(this, new MetaMaskEthereumRequestResultEventArgs(request, await result));
        }
    }
}
