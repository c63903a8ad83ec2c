using System;

namespace TELNOVO.PaymentTransactionEngine
{
    /// <summary>
    /// Exception raised by the payment transaction engine. EnhancedMessage adds the type name of the
    /// exception that caused it, when there was one.
    /// </summary>
    public class PTxCoreException : Exception
    {
        private string _exceptionTypeName;

        public PTxCoreException(string message) : base(message)
        {
            _exceptionTypeName = "";
        }

        public PTxCoreException(string message, string exceptionTypeName) : base(message)
        {
            _exceptionTypeName = exceptionTypeName ?? "";
        }

        public string ExceptionTypeName { get { return _exceptionTypeName; } }

        public string EnhancedMessage
        {
            get { return _exceptionTypeName.Length == 0 ? Message : Message + " (" + _exceptionTypeName + ")"; }
        }
    }
}
