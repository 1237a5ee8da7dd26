/*
 * Derives machine-bound license key strings from hashed hardware identifiers, and builds formatted
 * keys from an identifier or stored serial that is encrypted, Base64-encoded and reformatted.
 * ComposeLicenseKey hashes hardware values into six two-byte groups. GenerateKey and
 * BuildFormattedKey share one pipeline: text is run through EncryptToBase64, then 16 bytes of the
 * result are formatted, wrapped and split with separators. GenerateKey writes its result to the
 * shared CompanyName field, and BuildFormattedKey calls it first when asked to generate.
 * ComputeCheckValue wraps WriteBytesToDevice so that any exception becomes a return value of 0.
 */
using Licensing;
using System;
using System.ComponentModel;

namespace Licensing
{
    internal partial class LicenseKeyProvider : LicenseProvider
    {
        internal static string ComposeLicenseKey(bool includeId1, bool includeId2, bool includeId3, bool includeId4, bool includeId5, bool includeId6, bool applyStoredFlags)
        {
            // All work happens under InitLock, so concurrent callers cannot interleave while
            // reading the shared LicenseEmail field.
            lock (InitLock)
            {
                // ComposeKeyFromText runs only when a stored email of at least 29 characters
                // exists. The key below is still built from the boolean arguments.
                if (applyStoredFlags && LicenseEmail != null && LicenseEmail.Length >= 29) ComposeKeyFromText(LicenseEmail, includeId1, includeId2, includeId3, includeId4, includeId5, includeId6);

                string key = "";

                // Every later segment that is not hardware-based hashes the key built so far. The
                // segments must therefore stay in this order, because changing an earlier segment
                // changes the fallback bytes of all later ones.
                if (includeId5)
                {
                    // The identifier is hashed as UTF-16 bytes. Only bytes 3 and 11 of the hash
                    // are kept, each formatted with the format string from entry 7860.
                    byte[] hash = StringResources.CryptoHelpers.ComputeHash(System.Text.Encoding.Unicode.GetBytes(GetBaseboardSerial()));
                    key = hash[3].ToString(StringResources.CryptoHelpers.GetString(7860));
                    key += hash[11].ToString(StringResources.CryptoHelpers.GetString(7860)) + StringResources.CryptoHelpers.GetString(4528);
                }
                else key = StringResources.CryptoHelpers.GetString(7868);

                if (includeId1)
                {
                    byte[] hash = StringResources.CryptoHelpers.ComputeHash(System.Text.Encoding.Unicode.GetBytes(GetBiosSerialNumber()));
                    key += hash[3].ToString(StringResources.CryptoHelpers.GetString(7860));
                    key += hash[11].ToString(StringResources.CryptoHelpers.GetString(7860)) + StringResources.CryptoHelpers.GetString(4528);
                }
                else
                {
                    // Without the BIOS value, this segment is taken from bytes 6 and 7 of a hash
                    // of the key text so far. The segment is still two bytes, so the key keeps its
                    // layout.
                    byte[] hash = StringResources.CryptoHelpers.ComputeHash(System.Text.Encoding.Unicode.GetBytes(key));
                    key += hash[6].ToString(StringResources.CryptoHelpers.GetString(7860));
                    key += hash[7].ToString(StringResources.CryptoHelpers.GetString(7860)) + StringResources.CryptoHelpers.GetString(4528);
                }


                if (includeId2)
                {
                    byte[] hash = StringResources.CryptoHelpers.ComputeHash(System.Text.Encoding.Unicode.GetBytes(GetVolumeSerial()));
                    key += hash[3].ToString(StringResources.CryptoHelpers.GetString(7860));
                    key += hash[11].ToString(StringResources.CryptoHelpers.GetString(7860)) + StringResources.CryptoHelpers.GetString(4528);
                }
                else
                {
                    byte[] hash = StringResources.CryptoHelpers.ComputeHash(System.Text.Encoding.Unicode.GetBytes(key));
                    key += hash[15].ToString(StringResources.CryptoHelpers.GetString(7860));
                    key += hash[7].ToString(StringResources.CryptoHelpers.GetString(7860)) + StringResources.CryptoHelpers.GetString(4528);
                }


                if (includeId3)
                {
                    byte[] hash = StringResources.CryptoHelpers.ComputeHash(System.Text.Encoding.Unicode.GetBytes(GetProcessorId()));
                    key += hash[3].ToString(StringResources.CryptoHelpers.GetString(7860));
                    key += hash[11].ToString(StringResources.CryptoHelpers.GetString(7860)) + StringResources.CryptoHelpers.GetString(4528);
                }
                else
                {
                    byte[] hash = StringResources.CryptoHelpers.ComputeHash(System.Text.Encoding.Unicode.GetBytes(key));
                    key += hash[2].ToString(StringResources.CryptoHelpers.GetString(7860));
                    key += hash[14].ToString(StringResources.CryptoHelpers.GetString(7860)) + StringResources.CryptoHelpers.GetString(4528);
                }

                if (includeId4)
                {
                    byte[] hash = StringResources.CryptoHelpers.ComputeHash(System.Text.Encoding.Unicode.GetBytes(GetDiskModel()));
                    key += hash[3].ToString(StringResources.CryptoHelpers.GetString(7860));
                    key += hash[11].ToString(StringResources.CryptoHelpers.GetString(7860)) + StringResources.CryptoHelpers.GetString(4528);
                }
                else
                {
                    byte[] hash = StringResources.CryptoHelpers.ComputeHash(System.Text.Encoding.Unicode.GetBytes(key));
                    key += hash[1].ToString(StringResources.CryptoHelpers.GetString(7860));
                    key += hash[9].ToString(StringResources.CryptoHelpers.GetString(7860)) + StringResources.CryptoHelpers.GetString(4528);
                }

                // The last segment adds no trailing separator. The key ends up with six groups
                // whether each flag is set or not, except that an unset includeId5 replaces the
                // first group with a constant.
                if (includeId6)
                {
                    byte[] hash = StringResources.CryptoHelpers.ComputeHash(System.Text.Encoding.Unicode.GetBytes(GetSystemUuid()));
                    key += hash[3].ToString(StringResources.CryptoHelpers.GetString(7860));
                    key += hash[11].ToString(StringResources.CryptoHelpers.GetString(7860));
                }
                else
                {
                    byte[] hash = StringResources.CryptoHelpers.ComputeHash(System.Text.Encoding.Unicode.GetBytes(key));
                    key += hash[6].ToString(StringResources.CryptoHelpers.GetString(7860));
                    key += hash[8].ToString(StringResources.CryptoHelpers.GetString(7860));
                }

                return key;
            }
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string EncryptToBase64(string text)
        {
            // The key and IV arrays are set up the same way on every call, so the same text always
            // encrypts to the same Base64 string.
            byte[] cipherKey = new byte[32];
            byte[] cipherIv = new byte[16];

            System.Security.Cryptography.SymmetricAlgorithm cipher = StringResources.CryptoHelpers.CreateCipher();
            cipher.Mode = System.Security.Cryptography.CipherMode.CBC;
            System.Security.Cryptography.ICryptoTransform encryptor = cipher.CreateEncryptor(cipherKey, cipherIv);
            System.IO.MemoryStream buffer = new System.IO.MemoryStream();
            System.Security.Cryptography.CryptoStream cryptoStream = new System.Security.Cryptography.CryptoStream((System.IO.Stream)buffer, encryptor, System.Security.Cryptography.CryptoStreamMode.Write);
            // The text is encrypted as UTF-16 bytes.
            byte[] data = System.Text.Encoding.Unicode.GetBytes(text);
            cryptoStream.Write(data, 0, data.Length);
            // FlushFinalBlock writes the padded last block. Without it, the buffer would lack the
            // final ciphertext block.
            cryptoStream.FlushFinalBlock();
            // The buffer is copied before the streams are closed.
            byte[] encrypted = buffer.ToArray();
            buffer.Close();
            cryptoStream.Close();
            return System.Convert.ToBase64String(encrypted);
        }

        internal static string BuildFormattedKey(bool generate)
        {
            // GenerateKey refreshes CompanyName, and its return value is not used here. KeyPrefix
            // must be non-null, because its Length is read directly.
            if (generate) GenerateKey();
            string n = StringResources.CryptoHelpers.GetString(7890);
            if (generate && KeyPrefix.Length > 0) n = KeyPrefix + n;

            n = EncryptToBase64(n);

            // Base64 characters are ASCII, so in UTF-16 each character gives its code byte
            // followed by a zero byte. The 16 bytes read below are therefore 8 character codes
            // with a 0 after each, and only the first 8 Base64 characters affect the key.
            byte[] o = System.Text.Encoding.Unicode.GetBytes(n);
            n = "";
            for (int p = 0; p < 16; p++) n += o[p].ToString(StringResources.CryptoHelpers.GetString(7860));
            n = StringResources.CryptoHelpers.GetString(7974) + n + StringResources.CryptoHelpers.GetString(7980);
            // Each insert index counts positions in the string as already lengthened by earlier
            // inserts, so the indices must be applied in this order.
            n = n.Insert(9, StringResources.CryptoHelpers.GetString(4528));
            n = n.Insert(14, StringResources.CryptoHelpers.GetString(4528));
            n = n.Insert(19, StringResources.CryptoHelpers.GetString(4528));
            n = n.Insert(24, StringResources.CryptoHelpers.GetString(4528));
            // Only a generated key is cached in LastBuiltKey. A plain call leaves the cache
            // unchanged.
            if (generate) LastBuiltKey = n;
            return n;
        }

        internal static string GenerateKey()
        {
            CompanyName = "";
            // A stored serial of at least 29 characters takes precedence over hardware
            // identifiers.
            if (LicenseSerial != null && LicenseSerial.Length >= 29) CompanyName = LicenseSerial;
            else
            {
                // The fallback chain tries the processor ID first, then the MAC address, then the
                // BIOS serial. The first one that does not throw wins, and an empty string is used
                // if all three fail.
                try
                {
                    CompanyName = GetProcessorId();
                }
                catch
                {

                    try
                    {
                        CompanyName = GetPrimaryMacAddress();
                    }
                    catch
                    {

                        try
                        {
                            CompanyName = GetBiosSerialNumber();
                        }
                        catch
                        {
                            CompanyName = "";
                        }


                    }
                }
            }


            // A constant suffix is appended before the optional prefix, so the encrypted text is
            // prefix, then identifier, then suffix.
            CompanyName += StringResources.CryptoHelpers.GetString(7986);


            if (KeyPrefix.Length > 0) CompanyName = KeyPrefix + CompanyName;

            CompanyName = EncryptToBase64(CompanyName);

            byte[] e = System.Text.Encoding.Unicode.GetBytes(CompanyName);
            CompanyName = "";
            // The steps here match BuildFormattedKey: 16 UTF-16 bytes of the Base64 text, wrapped
            // by two constants, with separators inserted at the same four positions.
            for (int n = 0; n < 16; n++) CompanyName += e[n].ToString(StringResources.CryptoHelpers.GetString(7860));
            CompanyName = StringResources.CryptoHelpers.GetString(7974) + CompanyName + StringResources.CryptoHelpers.GetString(7980);
            CompanyName = CompanyName.Insert(9, StringResources.CryptoHelpers.GetString(4528));
            CompanyName = CompanyName.Insert(14, StringResources.CryptoHelpers.GetString(4528));
            CompanyName = CompanyName.Insert(19, StringResources.CryptoHelpers.GetString(4528));
            CompanyName = CompanyName.Insert(24, StringResources.CryptoHelpers.GetString(4528));
        
            // The result is also left in the static CompanyName field, which BuildFormattedKey
            // depends on having been refreshed.
            return CompanyName;
        }

        internal static uint ComputeCheckValue(string first, string second, string third)
        {
            try
            {
                // The arguments are passed on in a different order from this method's parameters:
                // third, first, second.
                return WriteBytesToDevice(third, first, second);
            }
            catch
            {
                // Any exception from the device write turns into a return value of 0.
                return 0u;
            }
        }
    }
}
