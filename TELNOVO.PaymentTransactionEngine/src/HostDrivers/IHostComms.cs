using System.Linq;

namespace TELNOVO.PaymentTransactionEngine.HostDrivers
{
    /// <summary>
    /// Defintion of the IHostComms interface is used for all Host Communication drivers.
    /// </summary>
    public interface IHostComms
    {
        /// <summary>
        /// Final clean up of IHostComms.
        /// </summary>
        void Dispose();

        /// <summary>
        /// Connect to endpoint.
        /// </summary>
        bool Connect(params object[] connectParameters);

        /// <summary>
        /// Attempt to transmit data over IHostComms.
        /// </summary>
        /// <returns>Transmission Success</returns>
        bool Transmit(byte[] buffer);

        /// <summary>
        /// Attempt to receive from IHostComms.
        /// </summary>
        /// <returns></returns>
        byte[] Receive();

        /// <summary>
        /// Disconnect from endpoint.
        /// </summary>
        bool Disconnect();

        /// <summary>
        /// Get string from IHostComms.
        /// </summary>
        /// <returns></returns>
        string ToString();
    }
}
