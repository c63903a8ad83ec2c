using System;
using System.Xml.Serialization;

namespace TELNOVO.PaymentTransactionEngine
{
    /// <summary>
    /// PTxCore CommsAgent configuration settings
    /// </summary>
    public class PTxCoreConfigCommsAgent
    {
        #region Variables

        private bool _enableCommsAgent;
        private string _ipAddress;
        private int _ipPort;

        #endregion

        #region Properties

        /// <summary>
        /// Enable CommsAgent service
        /// </summary>
        public bool EnableCommsAgent
        {
            get { return _enableCommsAgent; }
            set { _enableCommsAgent = value; }
        }

        /// <summary>
        /// CommsAgent service IP address
        /// </summary>
        public string IPAddress
        {
            get { return _ipAddress; }
            set { _ipAddress = value; }
        }

        /// <summary>
        /// CommsAgent service IP Port
        /// </summary>
        public int IPPort
        {
            get { return _ipPort; }
            set { _ipPort = value; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Default class constructor
        /// </summary>
        public PTxCoreConfigCommsAgent()
        {
            // These starting values match SetDefaultValues: disabled, no address and port zero,
            // which passes Validate.
            _enableCommsAgent = false;
            _ipAddress = "";
            _ipPort = 0;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Print the code.description (used for list boxes)
        /// </summary>
        /// <returns>String</returns>
        public override string ToString()
        {
            return "PTxCore Comms Agent Properties";
        }

        /// <summary>
        /// Set default values
        /// </summary>
        public void SetDefaultValues()
        {
            _enableCommsAgent = false;
            _ipAddress = "";
            _ipPort = 0;
        }

        /// <summary>
        /// Validate the PTxCoreConfigCommsAgent properties
        /// </summary>
        public void Validate()
        {
            // When the agent is disabled, address and port are not checked at all.
            if (_enableCommsAgent)
            {
                #region IP Address

                // Only emptiness is checked. Any non-empty text is accepted as the address.
                if (_ipAddress.Length == 0)
                    throw new PTxCoreException("Comms Agent IP Address is empty");

                #endregion

                #region IP Port

                // Only zero is rejected, so negative ports and ports above 65535 still pass.
                if (_ipPort == 0)
                    throw new PTxCoreException("Comms Agent IP Port is invalid");

                #endregion
            }
        }

        #endregion
    }
}
