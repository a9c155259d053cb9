using System;
using System.Text;

namespace MiveNix.Storage
{
    static class Obfuscator
    {
        static string Header = "VALID";

        internal static string Obfuscate(string s, string salt)
        {
            // The fixed prefix is scrambled along with the text, so reading it back after
            // unscrambling shows that the salt matched.
            s = Header + s;

            byte[] bytes = Encoding.UTF8.GetBytes(s);
            byte[] bsalt = Encoding.UTF8.GetBytes(salt);

            for (int i = 0; i < bytes.Length; i++)
            {
                // Each character gets extra salting on top of the key.
                bytes[i] = (byte)(bytes[i] ^ bsalt[i % bsalt.Length] ^ 0xbf);
            }
            return Convert.ToBase64String(bytes);
        }

        // Tries to decrypt the string, returning true if success.
        // On failure the result should not be used.
        internal static bool TryUnobfuscate(string s, string salt, out string result)
        {
            result = null;
            // Input that is not Base64 throws FormatException rather than returning false.
            byte[] bytes = Convert.FromBase64String(s);
            byte[] keysalt = Encoding.UTF8.GetBytes(salt);
            for (int i = 0; i < bytes.Length; i++)
            {
                // Unhashing requires the same hash structure as hashing, but in reverse order.
                // In this case, it doesn't matter, since all the hashes are logically commutative
                // and associative anyway, but in the future, we may need to be careful about things
                // like this.
                bytes[i] = (byte)(bytes[i] ^ 0xbf ^ keysalt[i % keysalt.Length]);
            }

            // A valid file will have the Header key in its plaintext form.
            result = Encoding.UTF8.GetString(bytes, 0, bytes.Length);
            // A wrong salt yields bytes that do not start with the prefix, so the check returns
            // false; result still holds the garbled text.
            if (result.StartsWith(Header))
            {
                // Strip off the key.
                result = result.Substring(Header.Length);
                return true;
            }
            return false;
        }
    }
}
