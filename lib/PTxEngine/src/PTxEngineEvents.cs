using System;
using TELNOVO.PaymentTransactionEngine.HostDrivers;

namespace TELNOVO.PaymentTransactionEngine
{
    /// <summary>Text the engine shows the operator at the point of sale.</summary>
    public class PosDisplayEventArgs : EventArgs
    {
        public PosDisplayEventArgs(string text)
        {
            Text = text;
        }

        public string Text { get; private set; }
    }

    /// <summary>A tag the engine needs and does not hold: the handler sets TagData to supply it.</summary>
    public class EngineCallbackEventArgs : EventArgs
    {
        public EngineCallbackEventArgs(TagsObject.Element tagRequired)
        {
            TagRequired = tagRequired;
        }

        public TagsObject.Element TagRequired { get; private set; }

        public string TagData { get; set; }
    }

    /// <summary>Settings of the engine's own behaviour, kept for the host drivers.</summary>
    public class PTxEngineProperties
    {
        public bool SendSAFsImmediately { get; set; }
        public bool CardReentryOnVoids { get; set; }
        public bool PrintPreAuthMerchantCopy { get; set; }
    }

    /// <summary>
    /// The events for the point of sale. With EnableLogging the PIN pad driver's event log is
    /// written to Traces/PTxEngine.log in the engine's working directory. HostDriverCallbackEvent
    /// belongs to a host driver: with the Diaghost host the caller authorises, so none is raised.
    /// </summary>
    public class PTxEngineEvents
    {
        public event EventHandler<PosDisplayEventArgs> PosDisplayEvent;
        public event EventHandler<EngineCallbackEventArgs> EngineCallbackEvent;
        public event EventHandler<HostDriverCallbackEventArgs> HostDriverCallbackEvent;

        public bool EnableLogging { get; set; }

        internal void RaisePosDisplay(object sender, string text)
        {
            EventHandler<PosDisplayEventArgs> handler = PosDisplayEvent;
            if (handler != null)
                handler(sender, new PosDisplayEventArgs(text));
        }

        internal string RaiseEngineCallback(object sender, TagsObject.Element tagRequired)
        {
            EventHandler<EngineCallbackEventArgs> handler = EngineCallbackEvent;
            if (handler == null)
                throw new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.CALLBACK_HANDLER_NOT_DEFINED) + ": " + tagRequired);
            EngineCallbackEventArgs args = new EngineCallbackEventArgs(tagRequired);
            handler(sender, args);
            return args.TagData;
        }
    }

    /// <summary>
    /// Trace events, raised only while EnableLogging is on (HostTraceEvent by a host driver, so
    /// never with the Diaghost host).
    /// </summary>
    public class PTxEngineDebugEvents
    {
        public event EventHandler<TraceEventArgs> HostTraceEvent;
        public event EventHandler<TraceEventArgs> PINPadTraceEvent;

        public bool EnableLogging { get; set; }

        internal void RaisePINPadTrace(object sender, TraceEventArgs e)
        {
            EventHandler<TraceEventArgs> handler = PINPadTraceEvent;
            if (EnableLogging && handler != null)
                handler(sender, e);
        }
    }
}
