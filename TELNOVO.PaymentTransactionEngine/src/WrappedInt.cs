namespace TELNOVO.PaymentTransactionEngine
{
    /// <summary>
    /// Wrapped Int class - Define a wrapping number (e.g. Day 1 - 31). Auto-detect overflow and adjust or wrap
    /// </summary>
    public class WrappedInt
    {
        private int _curr;
        private int _min, _minNext;
        private int _max, _maxNext;

        /// <summary>
        /// Wrapped integer with minimum and maximum limits
        /// </summary>
        /// <param name="minValue">Minimum Value</param>
        /// <param name="maxValue">Maximum Value</param>
        public WrappedInt(int minValue, int maxValue)
        {
            Initialize(minValue, maxValue, minValue, minValue, minValue);
        }

        /// <summary>
        /// Wrapped integer with minimum and maximum limits with initial value
        /// </summary>
        /// <param name="minValue">Minimum Value</param>
        /// <param name="maxValue">Maximum Value</param>
        /// <param name="initValue">Initial Value</param>
        public WrappedInt(int minValue, int maxValue, int initValue)
        {
            Initialize(minValue, maxValue, minValue, minValue, initValue);
        }

        /// <summary>
        /// Wrapped integer with minimum and maximum limits with minimum and maximum restart values
        /// </summary>
        /// <param name="minValue">Minimum Value</param>
        /// <param name="maxValue">Maximum Value</param>
        /// <param name="minNext">Next Value When Wrapped At Minimum Limit</param>
        /// <param name="maxNext">Next Value When Wrapped At Maximum Limit</param>
        public WrappedInt(int minValue, int maxValue, int minNext, int maxNext)
        {
            Initialize(minValue, maxValue, minNext, maxNext, minValue);
        }

        /// <summary>
        /// Wrapped integer with minimum and maximum limits with minimum and maximum restart values and initial value
        /// </summary>
        /// <param name="minValue">Minimum Value</param>
        /// <param name="maxValue">Maximum Value</param>
        /// <param name="minNext">Next Value When Wrapped At Minimum Limit</param>
        /// <param name="maxNext">Next Value When Wrapped At Maximum Limit</param>
        /// <param name="initValue">Initial Value</param>
        public WrappedInt(int minValue, int maxValue, int minNext, int maxNext, int initValue)
        {
            Initialize(minValue, maxValue, minNext, maxNext, initValue);
        }

        /// <summary>
        /// Initialize
        /// </summary>
        /// <param name="minValue">Minimum Value</param>
        /// <param name="maxValue">Maximum Value</param>
        /// <param name="minNext">Next Value When Wrapped At Minimum Limit</param>
        /// <param name="maxNext">Next Value When Wrapped At Maximum Limit</param>
        /// <param name="initValue">Initial Value</param>
        private void Initialize(int minValue, int maxValue, int minNext, int maxNext, int initValue)
        {
            _min = minValue;
            _max = maxValue;

            // A restart value outside min to max falls back to min.
            if (minNext < _min || minNext > _max)
                _minNext = _min;
            else
                _minNext = minNext;

            // An out-of-range maxNext also falls back to min, not max.
            if (maxNext < _min || maxNext > _max)
                _maxNext = _min;
            else
                _maxNext = maxNext;

            Val = initValue;
        }

        /// <summary>
        /// Get wrapped value
        /// </summary>
        public int Val
        {
            get { return _curr; }
            set
            {
                _curr = value;
                // Values are not taken modulo the range; any value above max becomes maxNext, e.g.
                // range 1 to 31 set to 40 gives 1, not 9.
                if (_curr < _min) _curr = _minNext;
                if (_curr > _max) _curr = _maxNext;
            }
        }
    }
}
