using System;
using System.Collections.Generic;

namespace TELNOVO.PaymentTransactionEngine
{
    /// <summary>
    /// One event-log entry from a driver: its detail level, its text lines and whether it reports
    /// an error. Level1 is the most important, Level4 the most detailed.
    /// </summary>
    public class EventLogArgs : EventArgs
    {
        public enum Level
        {
            Level1 = 1,
            Level2,
            Level3,
            Level4
        }

        private Level _logLevel;
        private List<string> _textLines;
        private bool _error;

        public EventLogArgs(Level level, string text, bool error)
        {
            _logLevel = level;
            _textLines = new List<string> { text };
            _error = error;
        }

        public EventLogArgs(Level level, List<string> textLines, bool error)
        {
            _logLevel = level;
            _textLines = textLines;
            _error = error;
        }

        public Level LogLevel { get { return _logLevel; } set { _logLevel = value; } }

        public List<string> TextLines { get { return _textLines; } set { _textLines = value; } }

        public bool Error { get { return _error; } set { _error = value; } }

        public override string ToString()
        {
            return string.Join(Environment.NewLine, _textLines);
        }
    }
}
