// Stand-in for the protection tool's runtime that the licence code calls: the hidden-string
// lookup, its hash and cipher helpers, and the type-handle table. It is not this program's own
// code. The lookup decodes nothing and holds no text: it hands back the number it is given.
using System;
using System.Reflection;
using System.Security.Cryptography;

namespace Licensing.StringResources
{
    internal static class CryptoHelpers
    {
        internal static string GetString(int id)
        {
            return id.ToString();
        }

        internal static string v0kIkNYqPh(int id)
        {
            return GetString(id);
        }

        internal static byte[] ComputeHash(byte[] data)
        {
            using (MD5 md5 = MD5.Create())
            {
                return md5.ComputeHash(data);
            }
        }

        internal static byte[] iYvI3GG5cg(byte[] data)
        {
            return ComputeHash(data);
        }

        internal static SymmetricAlgorithm CreateCipher()
        {
            return new RijndaelManaged();
        }

        internal static SymmetricAlgorithm CreateAlgorithm()
        {
            return CreateCipher();
        }

        internal static SymmetricAlgorithm se2IRO2neb()
        {
            return CreateCipher();
        }

        internal static string GetAssemblyLocation(Assembly assembly)
        {
            return assembly.Location;
        }
    }
}

namespace Licensing.ResourceLocator
{
    internal static class HandleTable
    {
        internal static RuntimeTypeHandle GetTypeHandle(int token)
        {
            return typeof(HandleTable).Module.ResolveType(token).TypeHandle;
        }

        internal static RuntimeTypeHandle e53w34m968awCm9P85taUZe(int token)
        {
            return GetTypeHandle(token);
        }
    }
}
