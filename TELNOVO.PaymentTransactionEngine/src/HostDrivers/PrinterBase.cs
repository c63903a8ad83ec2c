using System;

namespace TELNOVO.PaymentTransactionEngine.HostDrivers
{
    /// <summary>
    /// Base of the receipt and report builders: PrintText hands the finished HTML to whoever
    /// handles PrinterEvent (the host driver forwards it to the point-of-sale program).
    /// </summary>
    public class PrinterBase
    {
        public enum PrinterEventType
        {
            ReceiptMerchantCopy,
            ReceiptCustomerCopy,
            TestPattern,
            SettlementReport
        }

        /// <summary>
        /// Printer Event Handler (returns the HTML to print and what it is)
        /// </summary>
        public event EventHandler<PrinterEventArgs> PrinterEvent;

        public PrinterBase()
        {
        }

        protected void PrintText(string html, PrinterEventType printerEventType)
        {
            if (PrinterEvent != null)
                PrinterEvent.Invoke(this, new PrinterEventArgs(printerEventType, html));
        }
    }
}
