using System;

namespace TELNOVO.PaymentTransactionEngine
{
    /// <summary>
    /// One stored transaction of the batch, as a host's settlement receives it. Nothing in the
    /// engine reads its contents yet.
    /// </summary>
    public class TxnRecord
    {
    }
}
