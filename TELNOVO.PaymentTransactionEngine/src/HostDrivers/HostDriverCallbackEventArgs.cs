using System;

namespace TELNOVO.PaymentTransactionEngine.HostDrivers
{
    /// <summary>
    /// A host driver's question to the point-of-sale program (a duplicate transaction, a partial
    /// approval or an override): the handler sets AllowTxn to let the transaction go on.
    /// </summary>
    public class HostDriverCallbackEventArgs : EventArgs
    {
        public enum CallbackType
        {
            DuplicateTxn,
            PartialAuth,
            Override
        }

        private CallbackType _callback;
        private string _maskedPan;
        private PTxCore.CardBrand _cardBrand;
        private int _amount;

        public HostDriverCallbackEventArgs(CallbackType callback, string maskedPan, PTxCore.CardBrand cardBrand, int amount)
        {
            _callback = callback;
            _maskedPan = maskedPan;
            _cardBrand = cardBrand;
            _amount = amount;
        }

        public CallbackType Callback { get { return _callback; } }

        public string MaskedPan { get { return _maskedPan; } }

        public PTxCore.CardBrand CardBrand { get { return _cardBrand; } }

        public int Amount { get { return _amount; } }

        public bool AllowTxn { get; set; }
    }
}
