// Plain stand-in for the blockchain behind the MetaMask wallet: an in-memory ledger of ERC-721 tokens by contract.
// Host side, not the SDK.
using System.Collections.Generic;
using System.Globalization;
using System.Numerics;
using System.Security.Cryptography;
using System.Text;

namespace MetaMask
{
    public static class MetaMaskChain
    {
        const string k_Mint = "0xa0712d68", k_BalanceOf = "0x70a08231";

        // Token owners in mint order per contract; token ids count from 1.
        static readonly Dictionary<string, List<string>> s_Owners = new Dictionary<string, List<string>>();
        static int s_Nonce;

        public static void Reset()
        {
            s_Owners.Clear();
            s_Nonce = 0;
        }

        // Mints the contract's next token to _owner, as mint(1) sent by _owner does; answers its id.
        public static BigInteger Mint(string _contract, string _owner)
        {
            List<string> owners = Owners(_contract);
            owners.Add(_owner.ToLowerInvariant());
            return owners.Count;
        }

        static List<string> Owners(string _contract)
        {
            string key = _contract.ToLowerInvariant();
            if (!s_Owners.TryGetValue(key, out List<string> owners)) s_Owners[key] = owners = new List<string>();
            return owners;
        }

        static BigInteger Word(string _data, int _index)
        {
            return BigInteger.Parse("0" + _data.Substring(10 + 64 * _index, 64), NumberStyles.HexNumber);
        }

        internal static string SendTransaction(string _from, string _to, string _data)
        {
            if (_data.StartsWith(k_Mint))
                for (BigInteger i = 0; i < Word(_data, 0); i++) Mint(_to, _from);
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(s_Nonce++ + ":" + _from + ":" + _to + ":" + _data));
            return "0x" + System.Convert.ToHexString(hash).ToLowerInvariant();
        }

        // balanceOf(address) or tokenOfOwnerByIndex(address,uint256).
        internal static string Call(string _to, string _data)
        {
            string owner = "0x" + _data.Substring(10 + 24, 40).ToLowerInvariant();
            List<BigInteger> owned = new List<BigInteger>();
            List<string> owners = Owners(_to);
            for (int i = 0; i < owners.Count; i++)
                if (owners[i] == owner) owned.Add(i + 1);
            BigInteger answer = _data.StartsWith(k_BalanceOf) ? owned.Count : owned[(int)Word(_data, 1)];
            return "0x" + answer.ToString("x64");
        }
    }
}
