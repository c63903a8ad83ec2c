// Stand-in for the Ingenico CPX/Vega PIN pad device: the key operations the pad performs (PIN
// block, MAC, card cryptogram), done for real with DES from the framework.
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace VegaPinPad
{
    public static class VegaPinPadCrypto
    {
        /// <summary>
        /// ISO 9564 format 0 PIN block (the PIN field exclusive-ored with the 16-digit account
        /// field the terminal sends), encrypted with a double-length key; 16 hex characters.
        /// </summary>
        public static string PinBlock(string pin, string accountField, string keyHex)
        {
            string pinField = ("0" + pin.Length.ToString("X", CultureInfo.InvariantCulture) + pin).PadRight(16, 'F');
            byte[] clear = FromHex(pinField);
            byte[] account = FromHex(accountField);
            for (int i = 0; i < 8; i++)
                clear[i] ^= account[i];
            using (var tdes = new TripleDESCryptoServiceProvider { Mode = CipherMode.ECB, Padding = PaddingMode.None })
            using (ICryptoTransform encryptor = tdes.CreateEncryptor(FromHex(keyHex), null))
                return ToHex(encryptor.TransformFinalBlock(clear, 0, 8));
        }

        /// <summary>
        /// ANSI X9.19 retail MAC of ASCII text: DES-CBC with the left key half over the
        /// zero-padded data, then the last block decrypted with the right half and encrypted with
        /// the left half again; 16 hex characters.
        /// </summary>
        public static string RetailMac(string text, string keyHex)
        {
            return RetailMac(Encoding.ASCII.GetBytes(text), keyHex);
        }

        public static string RetailMac(byte[] data, string keyHex)
        {
            byte[] key = FromHex(keyHex);
            byte[] left = new byte[8], right = new byte[8];
            Array.Copy(key, 0, left, 0, 8);
            Array.Copy(key, 8, right, 0, 8);
            byte[] block = new byte[8];
            for (int offset = 0; offset < Math.Max(data.Length, 1); offset += 8)
            {
                for (int i = 0; i < 8 && offset + i < data.Length; i++)
                    block[i] ^= data[offset + i];
                block = Des(left, block, true);
            }
            return ToHex(Des(left, Des(right, block, false), true));
        }

        private static byte[] Des(byte[] key, byte[] block, bool encrypt)
        {
            using (var des = new DESCryptoServiceProvider { Mode = CipherMode.ECB, Padding = PaddingMode.None })
            using (ICryptoTransform transform = encrypt ? des.CreateEncryptor(key, null) : des.CreateDecryptor(key, null))
                return transform.TransformFinalBlock(block, 0, 8);
        }

        public static byte[] FromHex(string hex)
        {
            byte[] data = new byte[hex.Length / 2];
            for (int i = 0; i < data.Length; i++)
                data[i] = byte.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return data;
        }

        public static string ToHex(byte[] data)
        {
            return BitConverter.ToString(data).Replace("-", "");
        }
    }
}
