using System;
using System.IO;
using System.Linq;
using ModelData;

namespace DAL
{
    /// <summary>
    /// A negative card file (NEG.BIN, NEGMIN.BIN): blocked cards, each a 33-byte record of the
    /// SHA-256 hash of the card number (left-padded with zeros to 19 digits, as the callers hash
    /// it) and a byte holding the BlockStatus of the block. status is 0 while all is well, and
    /// -1 (no file), -2 (size not a whole number of records) or -3 (read failure) otherwise,
    /// with the reason in sException.
    /// </summary>
    public class clsNeg
    {
        const int HashSize = 32, RecordSize = HashSize + 1;

        readonly string fileName;
        BinaryReader reader;

        public int status { get; private set; }
        public string sException { get; private set; } = "";

        public clsNeg(string sourceDir, string negFileName)
        {
            fileName = Path.Combine(sourceDir ?? "", negFileName);
        }

        /// <summary>Opens the file for reading.</summary>
        public void openBR()
        {
            try
            {
                if (!File.Exists(fileName))
                {
                    fail(-1, "file " + fileName + " not found");
                    return;
                }
                reader = new BinaryReader(File.OpenRead(fileName));
                if (reader.BaseStream.Length % RecordSize != 0)
                    fail(-2, fileName + " holds " + reader.BaseStream.Length + " bytes, not whole " + RecordSize + "-byte records");
            }
            catch (Exception e)
            {
                fail(-3, e.Message);
            }
        }

        /// <summary>
        /// True when the card whose hash is hashedPan is in the file; reason is then its block
        /// reason and result says which record held it.
        /// </summary>
        public bool findCardBin(byte[] hashedPan, ref BlockStatus reason, ref string result)
        {
            if (reader == null || status != 0)
            {
                if (status == 0) fail(-3, "file not open");
                return false;
            }
            try
            {
                long count = reader.BaseStream.Length / RecordSize;
                reader.BaseStream.Position = 0;
                for (long i = 0; i < count; i++)
                {
                    byte[] record = reader.ReadBytes(RecordSize);
                    if (hashedPan != null && record.Take(HashSize).SequenceEqual(hashedPan))
                    {
                        reason = (BlockStatus)record[HashSize];
                        result = "record " + (i + 1) + " of " + count + ", reason " + reason;
                        return true;
                    }
                }
                result = "not among " + count + " records";
            }
            catch (Exception e)
            {
                fail(-3, e.Message);
            }
            return false;
        }

        public void closeBR()
        {
            reader?.Close();
            reader = null;
        }

        void fail(int code, string text)
        {
            status = code;
            sException = text;
            closeBR();
        }
    }
}
