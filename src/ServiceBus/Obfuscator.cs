using System;
using System.Text;

namespace ServiceBus
{
    public static class Obfuscator
    {
        private static string Header = "VALID";

        public static string Obfuscate(string s, string salt)
        {
            s = Header + s;
            var buffer = Encoding.UTF8.GetBytes(s);

            var saltBuffer = Encoding.UTF8.GetBytes(salt);

            for (int i = 0; i < buffer.Length; i++)
            {
                // Salt bytes repeat through the modulo; an empty salt throws DivideByZeroException
                // here.
                buffer[i] = (byte)(buffer[i] ^ saltBuffer[i % saltBuffer.Length] ^ 0xBF);
            }

            return Convert.ToBase64String(buffer);
        }

        public static bool TryUnobfuscate(string s, string salt, out string result)
        {
            result = null;

            byte[] buffer = Convert.FromBase64String(s);

            var saltBuffer = Encoding.UTF8.GetBytes(salt);

            for (int i = 0; i < buffer.Length; i++)
            {
                buffer[i] = (byte)(buffer[i] ^ 0xBF ^ saltBuffer[i % saltBuffer.Length]);
            }

            result = Encoding.UTF8.GetString(buffer, 0, buffer.Length);
            
            // A wrong salt loses the prefix, so false comes back with result still set to the
            // garbled text.
            if (result.StartsWith(Header))
            {
                result = result.Substring(Header.Length);
                return true;
            }
            
            return false;
        }
    }
}
