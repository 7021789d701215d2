// Plain stand-in for the MetaMask SDK's wallet (MetaMask.MetaMaskWallet and its request types): JSON-RPC requests
// are answered at once by the in-memory MetaMaskChain.
using System;
using System.Text.Json;
using System.Threading.Tasks;
using MetaMask.Models;

namespace MetaMask.Models
{
    public class MetaMaskEthereumRequest
    {
        public string Method { get; set; }
        public object Parameters { get; set; }
    }
}

namespace MetaMask
{
    public class MetaMaskEthereumRequestResultEventArgs : EventArgs
    {
        public MetaMaskEthereumRequest Request { get; }
        public JsonElement Result { get; }

        public MetaMaskEthereumRequestResultEventArgs(MetaMaskEthereumRequest _request, JsonElement _result)
        {
            Request = _request;
            Result = _result;
        }
    }

    public class MetaMaskWallet
    {
        public event EventHandler WalletAuthorized;
        public event EventHandler WalletDisconnected;

        public string SelectedAddress { get; private set; }

        // Host side (not the SDK): the account the user approves when the game connects; none approved while null.
        public string HostAccount;

        internal void Connect()
        {
            if (HostAccount == null) return;
            SelectedAddress = HostAccount;
            WalletAuthorized?.Invoke(this, EventArgs.Empty);
        }

        internal void Disconnect()
        {
            SelectedAddress = null;
            WalletDisconnected?.Invoke(this, EventArgs.Empty);
        }

        // eth_sendTransaction (signed by the connected account; answers the transaction hash, null when not connected)
        // and eth_call (answers the ABI-encoded word).
        public Task<JsonElement> Request(MetaMaskEthereumRequest _request)
        {
            JsonElement call = JsonSerializer.SerializeToElement(_request.Parameters)[0];
            string answer = null;
            if (_request.Method == "eth_call")
                answer = MetaMaskChain.Call(Field(call, "to"), Field(call, "data"));
            else if (_request.Method == "eth_sendTransaction" && SelectedAddress != null)
                answer = MetaMaskChain.SendTransaction(SelectedAddress, Field(call, "to"), Field(call, "data"));
            return Task.FromResult(JsonSerializer.SerializeToElement(answer));
        }

        static string Field(JsonElement _object, string _name)
        {
            foreach (JsonProperty property in _object.EnumerateObject())
                if (string.Equals(property.Name, _name, StringComparison.OrdinalIgnoreCase)) return property.Value.GetString();
            return null;
        }
    }
}
