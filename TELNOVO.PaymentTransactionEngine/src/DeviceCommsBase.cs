using System;
using System.Threading;

namespace TELNOVO.PaymentTransactionEngine
{
    /// <summary>
    /// Common part of the device transports: the receive buffer that the transport fills, the
    /// events a Receive waits on, the receive timer and the trace.
    /// </summary>
    public abstract class DeviceCommsBase : IDisposable
    {
        /// <summary>
        /// WaitAny returns the lowest signalled index, so received data wins over a timeout, a
        /// cancel or an error signalled at the same time.
        /// </summary>
        protected enum WaitEvent
        {
            ReceiveCompleted,
            ReceiveTimeout,
            ReceiveCancelled,
            ErrorReceived
        }

        protected const int ReceiveBufferMax = 8192;
        private const int SystemTimeout = 300000;

        protected bool _isOpen;
        protected byte[] _receiveBuffer = new byte[ReceiveBufferMax];
        protected int _receiveBufferLength;
        protected Exception _storedException;
        protected readonly object _commsLock = new object();
        protected EventWaitHandle[] _deviceCommEvents;
        private Timer _receiveTimer;

        public event EventHandler<TraceEventArgs> TraceEvent;

        protected DeviceCommsBase()
        {
            _deviceCommEvents = new EventWaitHandle[] { new AutoResetEvent(false), new AutoResetEvent(false), new AutoResetEvent(false), new AutoResetEvent(false) };
        }

        public virtual void Dispose()
        {
            StopReceiveTimer();
            foreach (EventWaitHandle e in _deviceCommEvents)
                e.Close();
        }

        /// <summary>
        /// Drops the first messageLength bytes (a message the caller has dealt with); when data is
        /// left behind, the next Receive returns it at once.
        /// </summary>
        public void RemoveFromReceiveBuffer(int messageLength, string traceLabel)
        {
            lock (_commsLock)
            {
                if (messageLength > _receiveBufferLength)
                    messageLength = _receiveBufferLength;
                OnTraceEvent(TraceEventArgs.Mode.Receive, traceLabel);
                OnTraceEvent(TraceEventArgs.Mode.Receive, _receiveBuffer, messageLength);
                Array.Copy(_receiveBuffer, messageLength, _receiveBuffer, 0, _receiveBufferLength - messageLength);
                _receiveBufferLength -= messageLength;
                if (_receiveBufferLength > 0)
                    _deviceCommEvents[(int)WaitEvent.ReceiveCompleted].Set();
                else
                    _deviceCommEvents[(int)WaitEvent.ReceiveCompleted].Reset();
            }
        }

        protected void OnTraceEvent(TraceEventArgs.Mode mode, string traceText)
        {
            if (TraceEvent != null && !string.IsNullOrEmpty(traceText))
                TraceEvent.Invoke(this, new TraceEventArgs(mode, traceText));
        }

        protected void OnTraceEvent(TraceEventArgs.Mode mode, byte[] buffer, int length)
        {
            if (TraceEvent != null && buffer != null && length > 0)
                TraceEvent.Invoke(this, new TraceEventArgs(mode, BelneRex.FormatHexTraceBuffer(mode == TraceEventArgs.Mode.Send ? "> " : "< ", buffer, length)));
        }

        /// <summary>
        /// Signals ReceiveTimeout once the given number of milliseconds has passed.
        /// </summary>
        protected void StartReceiveTimer(double timeout)
        {
            StopReceiveTimer();
            _deviceCommEvents[(int)WaitEvent.ReceiveTimeout].Reset();
            _receiveTimer = new Timer(state => _deviceCommEvents[(int)WaitEvent.ReceiveTimeout].Set(), null, (long)timeout, Timeout.Infinite);
        }

        protected void StopReceiveTimer()
        {
            if (_receiveTimer != null)
            {
                _receiveTimer.Dispose();
                _receiveTimer = null;
            }
        }

        /// <summary>
        /// What a transport's Receive does: waits (with a command timer when timeout, in
        /// milliseconds, is above zero) and returns a copy of all that is buffered, or throws for a
        /// timeout, a cancel or an error the transport stored.
        /// </summary>
        protected byte[] WaitForReceive(double timeout, string transportName)
        {
            StopReceiveTimer();
            if (timeout > 0)
                StartReceiveTimer(timeout);
            int signalled = WaitHandle.WaitAny(_deviceCommEvents, GetSystemTimeoutValue());
            StopReceiveTimer();
            switch (signalled)
            {
                case (int)WaitEvent.ReceiveCompleted:
                    lock (_commsLock)
                    {
                        byte[] received = new byte[_receiveBufferLength];
                        Array.Copy(_receiveBuffer, received, _receiveBufferLength);
                        return received;
                    }
                case (int)WaitEvent.ReceiveTimeout:
                    throw new CommandTimeoutException();
                case (int)WaitEvent.ReceiveCancelled:
                    throw new ReceiveCancelledException();
                case (int)WaitEvent.ErrorReceived:
                    throw new GeneralErrorException(transportName + " Exception", _storedException);
                default:
                    throw new SystemTimeoutException();
            }
        }

        /// <summary>
        /// Adds received bytes to the receive buffer and signals ReceiveCompleted; a full buffer is
        /// reported as an error instead.
        /// </summary>
        protected void AddToReceiveBuffer(byte[] data, int count)
        {
            lock (_commsLock)
            {
                if (_receiveBufferLength + count > ReceiveBufferMax)
                {
                    _storedException = new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.RECEIVE_BUFFER_OVERRUN));
                    _deviceCommEvents[(int)WaitEvent.ErrorReceived].Set();
                    return;
                }
                Array.Copy(data, 0, _receiveBuffer, _receiveBufferLength, count);
                _receiveBufferLength += count;
                _deviceCommEvents[(int)WaitEvent.ReceiveCompleted].Set();
            }
        }

        protected void ClearReceiveBuffer()
        {
            lock (_commsLock)
            {
                Array.Clear(_receiveBuffer, 0, _receiveBuffer.Length);
                _receiveBufferLength = 0;
            }
        }

        /// <summary>
        /// The longest a Receive waits (milliseconds) when no receive timer runs.
        /// </summary>
        protected int GetSystemTimeoutValue()
        {
            return SystemTimeout;
        }

        public class CommandTimeoutException : Exception
        {
            public CommandTimeoutException() : base("Device command timeout") { }
        }

        public class ReceiveCancelledException : Exception
        {
            public ReceiveCancelledException() : base("Device receive cancelled") { }
        }

        public class SystemTimeoutException : Exception
        {
            public SystemTimeoutException() : base("Device system timeout") { }
        }

        public class GeneralErrorException : Exception
        {
            public GeneralErrorException(string message) : base(message) { }
            public GeneralErrorException(string message, Exception innerException) : base(message, innerException) { }
        }
    }
}
