using System;
using System.Linq;

namespace TELNOVO.PaymentTransactionEngine
{
    /// <summary>
    /// Definition of the IDeviceComms interface used for device communication.
    /// </summary>
    public interface IDeviceComms : IDisposable
    {
        /// <summary>
        /// Fired by the IDeviceComms objects when there is an important event.
        /// </summary>
        event EventHandler<TraceEventArgs> TraceEvent;

        /// <summary>
        /// Opens the IDeviceComms.
        /// </summary>
        void Open(params object[] openParameters);

        /// <summary>
        /// Closes the IDeviceComms.
        /// </summary>
        void Close();

        /// <summary>
        /// Cancels the incoming data receive.
        /// </summary>
        void Cancel();

        /// <summary>
        /// Sends data to the IDeviceComms.
        /// </summary>
        int Send(byte[] data, int length, string traceLabel);

        /// <summary>
        /// Process incoming data from the IDeviceComms.
        /// </summary>
        byte[] Receive(double timeout);
        
        /// <summary>
        /// Removes a message from the front of the ReceiveBuffer 
        /// </summary>
        void RemoveFromReceiveBuffer(int messageLength, string traceLabel);

        /// <summary>
        /// Clears the ReceiveBuffer.
        /// </summary>
        void ClearBuffer();
    }
}
