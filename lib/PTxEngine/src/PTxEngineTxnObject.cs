using System;
using TELNOVO.PaymentTransactionEngine.PINPadDrivers;

namespace TELNOVO.PaymentTransactionEngine
{
    /// <summary>One session of the engine: its settings, its tags and the open PIN pad driver.</summary>
    public class PTxEngineTxnObject : IDisposable
    {
        internal PTxEngineTxnObject(PTxCoreConfig configObj, TagsObject tagsObj, IPINPad pinpadObj)
        {
            ConfigObj = configObj;
            TagsObj = tagsObj;
            PINPadObj = pinpadObj;
        }

        public PTxCoreConfig ConfigObj { get; private set; }

        public TagsObject TagsObj { get; private set; }

        public IPINPad PINPadObj { get; private set; }

        /// <summary>Releases the driver and its port, closing it first when it is still open.</summary>
        public void Dispose()
        {
            try
            {
                if (PINPadObj.IsOpen)
                    PINPadObj.Close();
            }
            finally
            {
                PINPadObj.Dispose();
            }
        }
    }
}
