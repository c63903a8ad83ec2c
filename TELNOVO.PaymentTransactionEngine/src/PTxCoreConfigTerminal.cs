/*
 * Holds the terminal-wide options and the cardholder entry timeouts. The constructor sets timeouts
 * of 30, 30 and 60 seconds, with key management None and encryption off. SetDefaultValues switches
 * key management to DUKPT and clears every flag. Validate checks only the timeouts and throws
 * PTxCoreException.
 */
using System;

namespace TELNOVO.PaymentTransactionEngine
{
    /// <summary>
    /// PTxCore Terminal configuration settings: key management, end-to-end encryption, cashback
    /// and tip options, and the cardholder entry timeouts (in seconds).
    /// </summary>
    public class PTxCoreConfigTerminal
    {
        private PTxCore.KeyManagement _keyManagement;
        private PTxCore.E2EEMode _e2eeMode;
        private bool _enableDebitCashback;
        private bool _enableCreditCashback;
        private bool _enableTipPrompt;
        private bool _enablePinBypass;
        private bool _enableBranchTerminal;
        private int _pinEntryTimeout;
        private int _standardEntryTimeout;
        private int _cardEntryTimeout;
        private string _binTableFileName;

        public PTxCore.KeyManagement KeyManagement { get { return _keyManagement; } set { _keyManagement = value; } }
        public PTxCore.E2EEMode E2EEMode { get { return _e2eeMode; } set { _e2eeMode = value; } }
        public bool EnableDebitCashback { get { return _enableDebitCashback; } set { _enableDebitCashback = value; } }
        public bool EnableCreditCashback { get { return _enableCreditCashback; } set { _enableCreditCashback = value; } }
        public bool EnableTipPrompt { get { return _enableTipPrompt; } set { _enableTipPrompt = value; } }
        public bool EnablePinBypass { get { return _enablePinBypass; } set { _enablePinBypass = value; } }
        public bool EnableBranchTerminal { get { return _enableBranchTerminal; } set { _enableBranchTerminal = value; } }
        public int PinEntryTimeout { get { return _pinEntryTimeout; } set { _pinEntryTimeout = value; } }
        public int StandardEntryTimeout { get { return _standardEntryTimeout; } set { _standardEntryTimeout = value; } }
        public int CardEntryTimeout { get { return _cardEntryTimeout; } set { _cardEntryTimeout = value; } }
        public string BinTableFileName { get { return _binTableFileName; } set { _binTableFileName = value; } }

        /// <summary>
        /// Booleans are left false; the timeouts are set here so an instance whose timeouts are
        /// never assigned still passes Validate.
        /// </summary>
        public PTxCoreConfigTerminal()
        {
            _keyManagement = PTxCore.KeyManagement.None;
            _e2eeMode = PTxCore.E2EEMode.NotEnabled;
            // PIN and standard prompts wait 30 seconds, and card entry waits twice as long.
            _pinEntryTimeout = 30;
            _standardEntryTimeout = 30;
            _cardEntryTimeout = 60;
            _binTableFileName = "";
        }

        public override string ToString()
        {
            // Fixed text; unlike the application records, it does not identify the instance.
            return "PTxCore Terminal Properties";
        }

        /// <summary>
        /// Resets every field, including BinTableFileName, so earlier settings are lost.
        /// </summary>
        public void SetDefaultValues()
        {
            _keyManagement = PTxCore.KeyManagement.DUKPT;
            _e2eeMode = PTxCore.E2EEMode.NotEnabled;
            _enableDebitCashback = false;
            _enableCreditCashback = false;
            _enableTipPrompt = false;
            _enablePinBypass = false;
            _enableBranchTerminal = false;
            _pinEntryTimeout = 30;
            _standardEntryTimeout = 30;
            _cardEntryTimeout = 60;
            _binTableFileName = "";
        }

        /// <summary>
        /// Each timeout must be at least one second; zero or a negative value in any of the three
        /// throws. All other fields, including an empty BinTableFileName, are accepted as they are.
        /// </summary>
        public void Validate()
        {
            if (_pinEntryTimeout <= 0 || _standardEntryTimeout <= 0 || _cardEntryTimeout <= 0)
            {
                throw new PTxCoreException("Terminal entry timeout values must be > 0");
            }
        }
    }
}
