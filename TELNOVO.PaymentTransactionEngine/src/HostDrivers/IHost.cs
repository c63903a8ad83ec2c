using System;
using System.Collections.Generic;

namespace TELNOVO.PaymentTransactionEngine.HostDrivers
{
    /// <summary>
    /// Interface for Host Drivers.
    /// </summary>
    public interface IHost
    {
        /// <summary>
        /// External events used to communicate information back to the 
        /// device using EventHandler
        /// </summary>
        event EventHandler<HostDriverCallbackEventArgs> HostDriverCallbackEvent;

        /// <summary>
        /// EventHandler to return printer information to the user
        /// </summary>
        event EventHandler<PrinterEventArgs> PrinterEvent;

        /// <summary>
        /// EventHandler to return eventlogging information to the user
        /// </summary>
        event EventHandler<EventLogArgs> HostEventLog;

        /// <summary>
        /// EventHandler to return trace information to the user
        /// </summary>
        event EventHandler<TraceEventArgs> HostTraceEvent;
        
        /// <summary>
        /// Open the Host.
        /// </summary>
        void Open();

        /// <summary>
        /// Get the IsOpen property.
        /// </summary>
        bool IsOpen { get;  }

        /// <summary>
        /// Close the Host.
        /// </summary>
        void Close();

        /// <summary>
        /// Method to Check if the TxnType is supported for Admin Transaction 
        /// </summary>
        /// <param name="txnType"></param>
        /// <returns></returns>
        bool IsAdminTransactionTypeAllowed(PTxCore.TxnType txnType);

        /// <summary>
        /// Method to Check if the TxnType is supported for Manual Transaction 
        /// </summary>
        /// <param name="txnType"></param>
        /// <param name="txnClass"></param>
        /// <returns></returns>
        bool IsManualTransactionTypeAllowed(PTxCore.TxnType txnType, PTxCore.TxnClass txnClass);

        /// <summary>
        /// Method to Check if the TxnType is supported for Msr Transaction 
        /// </summary>
        /// <param name="txnType"></param>
        /// <param name="txnClass"></param>
        /// <returns></returns>
        bool IsMsrTransactionTypeAllowed(PTxCore.TxnType txnType, PTxCore.TxnClass txnClass);

        /// <summary>
        /// Method to Check if the TxnType is supported for Emv Transaction 
        /// </summary>
        /// <param name="txnType"></param>
        /// <param name="txnClass"></param>
        /// <param name="aid"></param>
        /// <returns></returns>
        bool IsEmvTransactionTypeAllowed(PTxCore.TxnType txnType, PTxCore.TxnClass txnClass, string aid);

        /// <summary>
        /// Reports whether the current host needs an adjustment step; it is called before
        /// Adjustment.
        /// </summary>
        bool IsAdjustmentReqd();

        /// <summary>
        /// Check if revrsal is supported on the current host
        /// </summary>
        /// <param name="originalTxnType"></param>
        /// <param name="txnClass"></param>
        /// <returns></returns>
        bool isReversalAllowed(PTxCore.TxnType originalTxnType, PTxCore.TxnClass txnClass);

        /// <summary>
        /// Obtains the Offline Approval 
        /// </summary>
        /// <returns></returns>
        bool GetOfflineApproval();
        
        /// <summary>
        /// Obtains the Online Approval
        /// </summary>
        /// <returns></returns>
        bool Transaction();

        /// <summary>
        /// Sends an adjustment to the host and returns whether it succeeded. It is meant for hosts
        /// where IsAdjustmentReqd returns true.
        /// </summary>
        bool Adjustment();

        /// <summary>
        /// Do the Reversal
        /// </summary>
        /// <param name="reversalType"></param>
        /// <returns></returns>
        bool Reversal(PTxCore.ReversalType reversalType);

        /// <summary>
        /// Performs the Host Settlement and return the settled transactions
        /// </summary>
        /// <param name="txnList"></param>
        /// <returns></returns>
        bool Settlement(List<TxnRecord> txnList);
        
        /// <summary>
        /// Downloads parameters from the host and returns whether the download succeeded.
        /// </summary>
        bool ParameterDownload();

        /// <summary>
        /// Prints a receipt for the last transaction
        /// This is used when the reciept printing fails
        /// </summary>
        void PrintReceipt(PrinterBase.PrinterEventType receiptCopy);
        
        /// <summary>
        /// Prints the settlement report, in the same way PrintReceipt reprints the last transaction
        /// receipt. Output goes to PrinterEvent subscribers.
        /// </summary>
        void PrintSettlementReport();
        
        /// <summary>
        /// IDisposable.
        /// </summary>
        void Dispose();
    }
}
