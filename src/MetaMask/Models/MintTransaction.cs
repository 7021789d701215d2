namespace MetaMask.Models
{
    /// <summary>
    /// A mint call sent through the wallet as eth_sendTransaction.
    /// </summary>
    public class MintTransaction
    {
        public string To { get; set; }
        public string From { get; set; }
        public string Value { get; set; }
        public string Data { get; set; }
    }
}
