using System;

namespace TELNOVO.PaymentTransactionEngine.PINPadDrivers
{
    /// <summary>
    /// Base class of the PIN pad drivers: the outcome of a PIN pad operation and the kinds of PIN
    /// entry prompt.
    /// </summary>
    public abstract class PINPadBase
    {
        public enum PINPadEvent
        {
            None = 0
        }

        public enum PinEntryPrompt
        {
            EnterPin,
            ReenterPin
        }
    }
}
