/*
 * Checks a caller's license blob against entries loaded once from an embedded resource. On the
 * first call it reads a manifest resource, decrypts it with a CBC-mode symmetric cipher, and
 * splits the plaintext into length-prefixed entries in the shared ActiveLicenses set. Then the
 * blob is split into a token and a signature, and VerifySignature decides the result.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

namespace Licensing
{
    internal partial class LicenseKeyProvider : LicenseProvider
    {
        internal partial class LicenseLoader
        {
            /// <summary>
            /// NoInlining stops the JIT from inlining this method into its callers.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool ValidateLicense(byte[] e)
            {
                try
                {
                    // Loading has its own catch, so a resource that fails to load or decrypt does
                    // not stop validation. ActiveLicenses may then stay null or be only partly
                    // filled, and it is passed to VerifySignature as it is.
                    try
                    {
                        // ActiveLicenses is static state shared by every call. After a successful
                        // load, the resource is not read again. If the load failed before the
                        // assignment, the next call tries again.
                        if (ActiveLicenses == null)
                        {
                            BinaryReader binaryReader = new BinaryReader(Type.GetTypeFromHandle(ResourceLocator.HandleTable.e53w34m968awCm9P85taUZe(33554441)).Assembly.GetManifestResourceStream(StringResources.CryptoHelpers.v0kIkNYqPh(12662)));
                            binaryReader.BaseStream.Position = 0L;
                            byte[] inputBuffer = binaryReader.ReadBytes((int)binaryReader.BaseStream.Length);
                            byte[] array = new byte[32];
                            byte[] rgbKey = array;
                            byte[] rgbIV = new byte[16];
                            SymmetricAlgorithm symmetricAlgorithm = StringResources.CryptoHelpers.se2IRO2neb();
                            symmetricAlgorithm.Mode = CipherMode.CBC;
                            ICryptoTransform transform = symmetricAlgorithm.CreateDecryptor(rgbKey, rgbIV);
                            MemoryStream memoryStream = new MemoryStream();
                            // Writing through the CryptoStream decrypts into memoryStream.
                            // FlushFinalBlock must run before ToArray so that the last block is
                            // processed.
                            CryptoStream cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write);
                            cryptoStream.Write(inputBuffer, 0, inputBuffer.Length);
                            cryptoStream.FlushFinalBlock();
                            byte[] array2 = memoryStream.ToArray();
                            memoryStream.Close();
                            cryptoStream.Close();
                            binaryReader.Close();
                            ActiveLicenses = new LicenseSet(1024);
                            // Each ReadLengthPrefixed call moves position forward by reference, so
                            // the entries are read strictly in this order.
                            int position = 0;
                            ActiveLicenses.pyYy9gnnhL = new LicenseEntry(ReadLengthPrefixed(ref position, array2));
                            ActiveLicenses.jmsyA6BWXW = new LicenseEntry(ReadLengthPrefixed(ref position, array2));
                            // The first two entries are always read. The other six are read only
                            // if at least two bytes remain: with 100 bytes, position 98 goes on
                            // and position 99 stops.
                            if (position < array2.Length - 1)
                            {
                                ActiveLicenses.OAmywTN95m = new LicenseEntry(ReadLengthPrefixed(ref position, array2));
                                ActiveLicenses.gqLymsV16G = new LicenseEntry(ReadLengthPrefixed(ref position, array2));
                                ActiveLicenses.FdaydunOrb = new LicenseEntry(ReadLengthPrefixed(ref position, array2));
                                ActiveLicenses.dL5yDIvGPF = new LicenseEntry(ReadLengthPrefixed(ref position, array2));
                                ActiveLicenses.DgJyovmxnC = new LicenseEntry(ReadLengthPrefixed(ref position, array2));
                                ActiveLicenses.sstyBNiUeM = new LicenseEntry(ReadLengthPrefixed(ref position, array2));
                            }
                        }
                    }
                    catch
                    {
                    }
                    // A null blob returns false only after the load attempt has run.
                    if (e == null)
                    {
                        return false;
                    }
                    MemoryStream input = new MemoryStream(e);
                    BinaryReader binaryReader2 = new BinaryReader(input);
                    input.Position = 0L;
                    // The blob is laid out as an Int32 length, then that many token bytes, then
                    // the signature. For a 100-byte blob with a prefix of 16, the token is 16
                    // bytes and the signature is 100 - 20 = 80 bytes.
                    byte[] publicKeyToken = binaryReader2.ReadBytes(binaryReader2.ReadInt32());
                    byte[] signatureBlob = binaryReader2.ReadBytes((int)(input.Length - (4 + publicKeyToken.Length)));
                    binaryReader2.Close();
                    if (VerifySignature(ActiveLicenses, signatureBlob, publicKeyToken))
                    {
                        return true;
                    }
                    return false;
                }
                catch
                {
                    // Any exception here, such as a negative length prefix, gives false instead of
                    // being thrown to the caller.
                    return false;
                }
            }
        }
    }
}
