  /*
   * Event data that pairs a line of trace text with a Mode telling whether that text is hidden, a
   * title, sent data or received data.
   */
  using System;

  namespace TELNOVO.PaymentTransactionEngine
  {
    public class TraceEventArgs : EventArgs
    {
      public enum Mode
      {
        Hidden,
        Title,
        Send,
        Receive
      }

      private Mode _traceMode;
      private string _traceText;

      public Mode TraceMode
      {
        get { return _traceMode; }
        set { _traceMode = value; }
      }

      public string TraceText
      {
        get { return _traceText; }
        set { _traceText = value; }
      }

      /// <summary>
      /// Leaves TraceMode at Hidden, the enum's zero value, and TraceText at null until they are
      /// set.
      /// </summary>
      public TraceEventArgs() { }

      public TraceEventArgs(Mode mode, string text)
      {
        _traceMode = mode;
        _traceText = text;
      }

    }
  }
