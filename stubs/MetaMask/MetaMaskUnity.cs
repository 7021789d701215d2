// Plain stand-in for the MetaMask SDK's Unity entry point (MetaMask.Unity.MetaMaskUnity): one instance, always ready.
using UnityEngine;

namespace MetaMask.Unity
{
    public class MetaMaskUnity
    {
        public static MetaMaskUnity Instance { get; } = new MetaMaskUnity();

        public MetaMaskWallet Wallet { get; private set; } = new MetaMaskWallet();

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook()
        {
            Host.OnBackendReset += () =>
            {
                Instance.Wallet = new MetaMaskWallet();
                MetaMaskChain.Reset();
            };
        }

        // Authorises the account the host chose (Wallet.HostAccount) and raises Wallet.WalletAuthorized.
        public void Connect() { Wallet.Connect(); }

        public void Disconnect() { Wallet.Disconnect(); }
    }
}
