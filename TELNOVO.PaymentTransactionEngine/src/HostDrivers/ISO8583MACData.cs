/*
 * Holds ten string slots addressed 1 to 10 and joins them in slot order into one string. Before
 * Clear runs the slots are null, which string.Join treats as empty.
 */
namespace TELNOVO.PaymentTransactionEngine.HostDrivers
{
    public class ISO8583MACData
    {
        private const int MaxDataElements = 10;
        private string[] _dataList = new string[MaxDataElements];

        public ISO8583MACData()
        {

        }

        public void Clear()
        {
            for (int dataElement = 0; dataElement < MaxDataElements; dataElement++)
                _dataList[dataElement] = string.Empty;
        }

        /// <summary>
        /// Positions are 1-based. Position 0 or above 10 throws IndexOutOfRangeException.
        /// </summary>
        public void Set(int i, string dataElement)
        {
            _dataList[i - 1] = dataElement;
        }

        public string Get(int i)
        {
            return _dataList[i - 1];
        }

        public string GetDataElementString()
        {
            return string.Join(string.Empty, _dataList);
        }
    }
}
