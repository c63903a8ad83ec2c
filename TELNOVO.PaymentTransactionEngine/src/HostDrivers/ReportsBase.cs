/*
 * Builds an HTML settlement report from the merchant configuration and the host result held in the
 * tags, then hands it to PrintText as a SettlementReport. AdminCompleted maps to IN_BALANCE,
 * AdminOutOfBalance to OUT_OF_BALANCE, and any other result to SETTLEMENT_ERROR. All labels use
 * the merchant's language. PrintSettlementReport is virtual, so a subclass can replace the whole
 * layout.
 */
using System;
using System.Globalization;

namespace TELNOVO.PaymentTransactionEngine.HostDrivers
{
    /// <summary>
    /// Base for report layouts: the settlement report says whether the host found the batch in or
    /// out of balance.
    /// </summary>
    public class ReportsBase : PrinterBase
    {
        protected PTxCoreConfig _configObj;

        public ReportsBase(PTxCoreConfig configObj)
        {
            _configObj = configObj;
        }

        public virtual void PrintSettlementReport(TagsObject tagsObj)
        {
            PTxCore.Language language = _configObj.Merchant.Language;
            // The default covers every host result other than the two checked below.
            Message.ReceiptMessageID result = Message.ReceiptMessageID.SETTLEMENT_ERROR;
            PTxCore.HostResult hostResult = (PTxCore.HostResult)tagsObj.GetIntValue(TagsObject.Element.HOST_RESULT);
            if (hostResult == PTxCore.HostResult.AdminCompleted)
                result = Message.ReceiptMessageID.IN_BALANCE;
            else if (hostResult == PTxCore.HostResult.AdminOutOfBalance)
                result = Message.ReceiptMessageID.OUT_OF_BALANCE;

            // A fixed-width two-column table: labels on the left, values right-aligned.
            string reportHtml = "<html><table border=\"0\" width=\"440\">";
            reportHtml += "<tr><td colspan=\"2\"><h2><center>" + Message.GetReceiptText(Message.ReceiptMessageID.SETTLEMENT_REPORT, language) + "</center></h2></td></tr>";
            reportHtml += "<tr><td>" + Message.GetReceiptText(Message.ReceiptMessageID.MERCHANT_ID, language) + "</td><td align=\"right\">" + _configObj.Host.MerchantID + "</td></tr>";
            reportHtml += "<tr><td>" + Message.GetReceiptText(Message.ReceiptMessageID.TERMINAL_ID, language) + "</td><td align=\"right\">" + _configObj.Host.TerminalID + "</td></tr>";
            // Uses the local clock, with the invariant culture so separators do not follow the
            // machine's regional settings.
            reportHtml += "<tr><td>" + Message.GetReceiptText(Message.ReceiptMessageID.REPORT_DATE, language) + "</td><td align=\"right\">" + DateTime.Now.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture) + "</td></tr>";
            reportHtml += "<tr><td colspan=\"2\"><h2><center>" + Message.GetReceiptText(result, language) + "</center></h2></td></tr>";
            reportHtml += "</table></html>";
            PrintText(reportHtml, PrinterEventType.SettlementReport);
        }
    }
}
