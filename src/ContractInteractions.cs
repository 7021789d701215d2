/*
 * Builds the unsigned mint transactions that the MetaMask Unity SDK sends for weapons, pets and
 * abominations. All three use the same call data and a zero value, and each fills From with the
 * wallet's currently selected address at the moment it is called. MintWeapon and MintAbomination
 * target the same contract address, while MintPet targets a different one.
 */
using MetaMask.Models;
using MetaMask.Unity;

public static class ContractInteractions
{
    public static MintTransaction MintWeapon()
    {
        var transaction = new MintTransaction
        {
            To = "0x02B6c569b4A52e2657bfFf6DfF7c9406710F8Ec0",
            From = MetaMaskUnity.Instance.Wallet.SelectedAddress,
            Value = "0x0",
            Data = "0xa0712d680000000000000000000000000000000000000000000000000000000000000001"
        };
        return transaction;
    }

    public static MintTransaction MintPet()
    {
        var transaction = new MintTransaction
        {
            To = "0x6321DfF2a64d931Cf38503e0fD9081EC822543f4",
            From = MetaMaskUnity.Instance.Wallet.SelectedAddress,
            Value = "0x0",
            Data = "0xa0712d680000000000000000000000000000000000000000000000000000000000000001"
        };
        return transaction;
    }

    public static MintTransaction MintAbomination()
    {
        var transaction = new MintTransaction
        {
            To = "0x02B6c569b4A52e2657bfFf6DfF7c9406710F8Ec0",
            From = MetaMaskUnity.Instance.Wallet.SelectedAddress,
            Value = "0x0",
            Data = "0xa0712d680000000000000000000000000000000000000000000000000000000000000001"
        };
        return transaction;
    }
}
