namespace TELNOVO.CTEngine
{
    /// <summary>
    /// Codes of a card transaction's data: where the card data came from (tag T003) and why a chip
    /// card fell back to its magnetic stripe (tag T04D).
    /// </summary>
    public static class PaymentTransaction
    {
        public enum DataOrigin
        {
            NotEntered = 0,
            Manual,
            Icc,
            Mcr,
            MsdEmv
        }

        public enum FallbackReason
        {
            NotAvailable = 0,
            Mcr,
            Mcrmsr
        }
    }
}
