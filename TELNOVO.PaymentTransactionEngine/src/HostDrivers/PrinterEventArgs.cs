using System;

namespace TELNOVO.PaymentTransactionEngine.HostDrivers
{
    /// <summary>
    /// One document to print: what it is and its HTML.
    /// </summary>
    public class PrinterEventArgs : EventArgs
    {
        private PrinterBase.PrinterEventType _printerEventType;
        private string _html;

        public PrinterEventArgs(PrinterBase.PrinterEventType printerEventType, string html)
        {
            _printerEventType = printerEventType;
            _html = html;
        }

        public PrinterBase.PrinterEventType PrinterEventType { get { return _printerEventType; } }

        public string Html { get { return _html; } }
    }
}
