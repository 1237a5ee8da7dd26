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
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool ValidateLicense(byte[] e)
            {
                try
                {
                    try
                    {
                        if (Ureh1LccJu == null)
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
                            CryptoStream cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write);
                            cryptoStream.Write(inputBuffer, 0, inputBuffer.Length);
                            cryptoStream.FlushFinalBlock();
                            byte[] array2 = memoryStream.ToArray();
                            memoryStream.Close();
                            cryptoStream.Close();
                            binaryReader.Close();
                            Ureh1LccJu = new LicenseSet(1024);
                            int position = 0;
                            Ureh1LccJu.pyYy9gnnhL = new LicenseEntry(IQtuxiQcPF(ref position, array2));
                            Ureh1LccJu.jmsyA6BWXW = new LicenseEntry(IQtuxiQcPF(ref position, array2));
                            if (position < array2.Length - 1)
                            {
                                Ureh1LccJu.OAmywTN95m = new LicenseEntry(IQtuxiQcPF(ref position, array2));
                                Ureh1LccJu.gqLymsV16G = new LicenseEntry(IQtuxiQcPF(ref position, array2));
                                Ureh1LccJu.FdaydunOrb = new LicenseEntry(IQtuxiQcPF(ref position, array2));
                                Ureh1LccJu.dL5yDIvGPF = new LicenseEntry(IQtuxiQcPF(ref position, array2));
                                Ureh1LccJu.DgJyovmxnC = new LicenseEntry(IQtuxiQcPF(ref position, array2));
                                Ureh1LccJu.sstyBNiUeM = new LicenseEntry(IQtuxiQcPF(ref position, array2));
                            }
                        }
                    }
                    catch
                    {
                    }
                    if (e == null)
                    {
                        return false;
                    }
                    MemoryStream input = new MemoryStream(e);
                    BinaryReader binaryReader2 = new BinaryReader(input);
                    input.Position = 0L;
                    byte[] publicKeyToken = binaryReader2.ReadBytes(binaryReader2.ReadInt32());
                    byte[] signatureBlob = binaryReader2.ReadBytes((int)(input.Length - (4 + publicKeyToken.Length)));
                    binaryReader2.Close();
                    if (Ru2XYZiwcd(Ureh1LccJu, signatureBlob, publicKeyToken))
                    {
                        return true;
                    }
                    return false;
                }
                catch
                {
                    return false;
                }
            }
        }
    }
}
