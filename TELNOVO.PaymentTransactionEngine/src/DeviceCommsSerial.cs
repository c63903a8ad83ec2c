/*
 * Talks to a device through a SerialLink port. Bytes arrive through the port's DataReceived event,
 * whose handler drains what is waiting into the base class's receive buffer. Send writes
 * synchronously on the caller's thread. Receive waits on that buffer through the base class, and
 * Cancel sets ReceiveCancelled. Close unhooks the handler before closing the port.
 */
using System;
using System.IO.Ports;

namespace TELNOVO.PaymentTransactionEngine
{
    /// <summary>
    /// Comms with a device on one serial port.
    /// </summary>
    class DeviceCommsSerial : DeviceCommsBase, IDeviceComms
    {
        private SerialLink _commPort;

        public override void Dispose()
        {
            if (_commPort != null) _commPort.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// Expected order: [0] port name, [1] baud rate, [2] data bits, [3] parity.
        /// </summary>
        public void Open(params object[] openParameters)
        {
            // Fewer than four parameters is refused. A parameter of the wrong type makes the casts
            // below throw InvalidCastException.
            if (openParameters == null || openParameters.Length < 4)
                throw new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.NO_COMM_PORT_SELECTED));

            _commPort = new SerialLink();
            // Subscribed before Open so the handler is already attached once the port starts
            // receiving.
            _commPort.DataReceived += CommPortReceiveDataEventHandler;
            _commPort.PortName = (string)openParameters[0];
            _commPort.BaudRate = (int)openParameters[1];
            _commPort.DataBits = (int)openParameters[2];
            _commPort.Parity = (Parity)openParameters[3];
            _commPort.Open();

            // The open flag comes from the port's own state after Open, not from Open returning.
            _isOpen = _commPort.IsOpen;
            if (!_isOpen)
                throw new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.COULD_NOT_OPEN_COMM_PORT));
            OnTraceEvent(TraceEventArgs.Mode.Hidden, "{Open}");
        }

        public void Close()
        {
            // Close on a port never opened, or already closed, still clears the flag and traces.
            if (_commPort != null && _commPort.IsOpen)
            {
                _commPort.DataReceived -= CommPortReceiveDataEventHandler;
                _commPort.Close();
            }
            _isOpen = false;
            OnTraceEvent(TraceEventArgs.Mode.Hidden, "{Close}");
        }

        public void Cancel()
        {
            _deviceCommEvents[(int)WaitEvent.ReceiveCancelled].Set();
        }

        public int Send(byte[] data, int length, string traceLabel)
        {
            OnTraceEvent(TraceEventArgs.Mode.Send, traceLabel);
            _commPort.Write(data, 0, length);
            OnTraceEvent(TraceEventArgs.Mode.Send, data, length);
            return length;
        }

        public byte[] Receive(double timeout)
        {
            return WaitForReceive(timeout, "DeviceCommsSerial");
        }

        public void ClearBuffer()
        {
            // Discards bytes held in the port's input buffer as well as those already copied into
            // the receive buffer, so stale data from neither level reaches the next Receive.
            _commPort.DiscardInBuffer();
            ClearReceiveBuffer();
        }

        private void CommPortReceiveDataEventHandler(object sender, SerialDataReceivedEventArgs e)
        {
            byte[] chunk = new byte[ReceiveBufferMax];
            int count;
            // Each read asks for no more than what is waiting and no more than the chunk size. For
            // example, with 300 bytes waiting and a 256-byte chunk it asks for 256, then 44. The
            // loop ends when a read gives 0 or the port closes.
            while (_commPort.IsOpen && (count = _commPort.Read(chunk, 0, Math.Min(_commPort.BytesToRead, chunk.Length))) > 0)
                AddToReceiveBuffer(chunk, count);
        }
    }
}
