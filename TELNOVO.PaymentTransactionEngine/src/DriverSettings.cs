using System;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;

namespace TELNOVO.PaymentTransactionEngine
{
    /// <summary>
    /// A device driver's own settings, kept as an XML file (in PTxCoreProperties.DriversFolder)
    /// whose root element is the one the settings class names.
    /// </summary>
    public class DriverSettings<T> where T : class, new()
    {
        private string _fileName;
        private XmlFileHelper<T> _xmlFile;

        public T DriverProperties { get; set; }

        /// <summary>
        /// Reads the settings; a file that does not exist yet gives the defaults, which Save then
        /// writes. False when the file cannot be read.
        /// </summary>
        public bool Open(string fileName)
        {
            XmlRootAttribute root = typeof(T).GetCustomAttribute<XmlRootAttribute>();
            _fileName = fileName;
            _xmlFile = new XmlFileHelper<T>(root != null ? root.ElementName : typeof(T).Name);
            try
            {
                DriverProperties = File.Exists(fileName) ? _xmlFile.LoadFromFile(fileName) : new T();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void Save()
        {
            if (_xmlFile == null)
                throw new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.DRIVER_SETTINGS_OBJECT_ERROR));
            try
            {
                _xmlFile.SaveToFile(_fileName, DriverProperties);
            }
            catch (Exception ex)
            {
                throw new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.DRIVER_SETTINGS_FILE_WRITE_ERROR) + ": " + ex.Message, ex.GetType().Name);
            }
        }
    }
}
