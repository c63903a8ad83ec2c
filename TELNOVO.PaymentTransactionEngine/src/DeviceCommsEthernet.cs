/*
 * Opens a TCP connection to a device and starts a background thread that reads the network stream
 * and appends each chunk to the base class's receive buffer. Send writes to the stream on the
 * caller's thread. Receive and ClearBuffer hand off to base-class buffer routines. Close clears
 * the open flag before it closes the client, so the read loop ending on a closed socket is not
 * reported as a failure. Only a drop while still open stores an exception and sets ErrorReceived.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace TELNOVO.PaymentTransactionEngine
{
    /// <summary>
    /// Comms with a device over a TCP connection; a thread moves what arrives into the receive
    /// buffer.
    /// </summary>
    class DeviceCommsEthernet : DeviceCommsBase, IDeviceComms
    {
        private TcpClient _client;
        private NetworkStream _stream;
        private Thread _readThread;

        public override void Dispose()
        {
            Close();
            base.Dispose();
        }

        /// <summary>
        /// Expected order: [0] IP address or host name, [1] port.
        /// </summary>
        public void Open(params object[] openParameters)
        {
            if (openParameters == null || openParameters.Length < 2 || string.IsNullOrEmpty(openParameters[0] as string))
                throw new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.HOST_ADDRESS_INVALID));

            try
            {
                _client = new TcpClient();
                // Turns off Nagle's algorithm so short frames go out at once instead of being held
                // to merge with later writes.
                _client.NoDelay = true;
                _client.Connect((string)openParameters[0], (int)openParameters[1]);
            }
            catch (SocketException ex)
            {
                // After a failed connect the socket is released and the field nulled, so a later
                // Close returns early.
                _client.Close();
                _client = null;
                throw new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.COULD_NOT_OPEN_SOCKET) + ": " + ex.Message, ex.GetType().Name);
            }
            _stream = _client.GetStream();
            _isOpen = true;
            _readThread = new Thread(ReadLoop) { IsBackground = true, Name = "DeviceCommsEthernet" };
            // The stream is passed as the thread argument, so the loop keeps its own reference
            // even after Close nulls the client.
            _readThread.Start(_stream);
            OnTraceEvent(TraceEventArgs.Mode.Hidden, "{Open}");
        }

        public void Close()
        {
            if (_client == null)
                return;
            // Must come before closing the client: the read loop then fails or ends, sees the flag
            // cleared and raises no error.
            _isOpen = false;
            _client.Close();
            _client = null;
            // A thread cannot join itself, so Close called from the read thread skips the wait;
            // otherwise the wait is capped at one second.
            if (_readThread != Thread.CurrentThread)
                _readThread.Join(1000);
            OnTraceEvent(TraceEventArgs.Mode.Hidden, "{Close}");
        }

        public void Cancel()
        {
            _deviceCommEvents[(int)WaitEvent.ReceiveCancelled].Set();
        }

        public int Send(byte[] data, int length, string traceLabel)
        {
            OnTraceEvent(TraceEventArgs.Mode.Send, traceLabel);
            try
            {
                _stream.Write(data, 0, length);
            }
            catch (IOException ex)
            {
                // Only IOException is wrapped here; other exceptions from Write pass through
                // unchanged.
                throw new GeneralErrorException("DeviceCommsEthernet Exception", new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.TRANSMIT_FAILED) + ": " + ex.Message));
            }
            OnTraceEvent(TraceEventArgs.Mode.Send, data, length);
            // Reports the requested length, since Write either sends all of it or throws.
            return length;
        }

        public byte[] Receive(double timeout)
        {
            return WaitForReceive(timeout, "DeviceCommsEthernet");
        }

        public void ClearBuffer()
        {
            ClearReceiveBuffer();
        }

        private void ReadLoop(object stream)
        {
            byte[] chunk = new byte[ReceiveBufferMax];
            string error = "connection closed by the device";
            try
            {
                int count;
                // Read returns 0 when the device closes the connection normally, which ends the
                // loop and keeps the default error text.
                while ((count = ((NetworkStream)stream).Read(chunk, 0, chunk.Length)) > 0)
                    AddToReceiveBuffer(chunk, count);
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            // Raises an error only for a connection lost while still open, not for one ended by
            // Close.
            if (_isOpen)
            {
                _storedException = new PTxCoreException(error);
                _deviceCommEvents[(int)WaitEvent.ErrorReceived].Set();
            }
        }
    }
}
