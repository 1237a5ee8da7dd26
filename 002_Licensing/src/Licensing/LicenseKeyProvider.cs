/*
 * Supplies component licenses through the .NET LicenseProvider model, keeping its licensing state
 * in static fields shared by every instance. GetLicense is the entry point: it marks the request
 * on LicenseService, guards against re-entry with IsLicensing, and calls CheckLicense either
 * directly or through a BackgroundWorker. The worker's handlers repeat that call under the
 * SyncRoot lock and then notify LicenseService. EnsureInitialized runs one such check with no
 * caller-supplied context. Three helpers build file paths by joining a folder with the assembly
 * name, a hyphen and a suffix.
 */
using System;
using System.Threading;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Collections;
using System.Text;
using System.Management;
using System.IO;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Net.Sockets;
using System.Windows.Forms;

namespace Licensing
{
    [DesignTimeVisible(false)]
    internal partial class LicenseKeyProvider : LicenseProvider
    {
        private static string MachineId = null;
        internal static string LastBuiltKey = "";
        internal static string CompanyName = "";
        internal static object SyncRoot;
        internal static bool IsRegistered = false;
        internal static int ExpiryDays = -1;
        private static SortedList LicenseCache = null;
        private static SortedList KeyCache = null;
        private static string ActivationCode = "";
        private static bool IsActivated = false;
        private static string ServerUrl = "";
        private static bool IsOnline = false;
        private static string ProxyHost = "";
        private static bool UseProxy = false;
        private static string Signature = "";
        private static bool IsSigned = false;
        private static string Nonce = "";
        private static bool IsLocked = false;
        private static string LockReason = "";
        private static bool IsBlocked = false;
        private static string AuthToken = "";
        private static bool IsCached = false;
        private static string CachePath = "";
        private static bool IsStale = false;
        private static string Comment = "";
        private static bool IsDisposed = false;
        private const int VersionStamp = 1718264361;
        private const double RandomScale = 4.656612873077393E-10;
        private const double RandomScaleAlt = 2.3283064365386963E-10;
        internal static object InitLock = null;
        /// <summary>
        /// Set while a GetLicense call is in progress, so a nested call gets a PendingLicense
        /// instead of recursing into CheckLicense.
        /// </summary>
        private static bool IsLicensing = false;
        /// <summary>
        /// Flips to true at the start of EnsureInitialized, so its check runs at most once even if
        /// it throws or re-enters.
        /// </summary>
        private static bool IsInitialized = false;
        internal static byte[] PendingBytes = new byte[0];
        private const uint MulSeedA = 842502087u;
        private const uint MulSeedB = 3579807591u;
        private const uint MulSeedC = 273326509u;
        private const uint BitFlag30 = 1073741824u;
        private const uint SignBit = 2147483648u;
        private const uint ConstOne = 1u;
        private const uint ConstTwo = 2u;
        private const uint ConstOneB = 1u;
        private const uint ConstTwoB = 2u;
        private const uint ConstThree = 3u;
        private const uint ConstFour = 4u;
        private uint RotState1 = 0u;
        private uint RotState2 = 0u;
        private uint RotState3 = 0u;
        private uint RotState4 = 0u;
        private uint RotState5 = 0u;
        internal static byte[] KeyMaterial;
        internal static byte[] IvMaterial;
        internal static string KeyPrefix;
        internal static string ProductVersion;
        private static System.Timers.Timer RefreshTimer;
        private static DateTime LastRefresh;
        private static byte[] CachedBlob;
        private static bool HasCachedBlob;
        private static string LicenseKey;
        private static string LicenseOwner;
        private static string LicenseEmail;
        private static string LicenseSerial;
        internal static bool IsTrial;
        private static bool IsExpired;
        private static object StateLock;
        private static bool IsValidated;
        [DllImport("user32.dll")]
        internal static extern bool EnableWindow(IntPtr p0, bool p1);
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern uint GetModuleFileName(
#pragma warning disable 1591
            [In] IntPtr p0, [Out] StringBuilder p1, [In, MarshalAs(UnmanagedType.U4)] int p2);
#pragma warning restore 1591
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern bool TerminateProcess(IntPtr p0, int p1);
        [DllImport("kernel32", SetLastError = true)]
        private static extern UInt32 GetFileSize(UInt32 p0, IntPtr p1);
        [DllImport("kernel32", SetLastError = true)]
        private static extern UInt32 ReadFile(UInt32 p0, Byte[] p1, UInt32 p2, ref UInt32 p3, IntPtr p4);
        [DllImport("kernel32", SetLastError = true)]
        private static extern UInt32 CreateFile(string p0, uint p1, uint p2, IntPtr p3, uint p4, uint p5, IntPtr p6);
        [DllImport("kernel32.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern IntPtr GetCurrentProcess();
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(uint p0);
        [DllImport("kernel32.dll")]
        private static extern IntPtr CreateFile(string p0, uint p1, int p2, IntPtr p3, int p4, int p5, IntPtr p6);
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool WriteFile(uint p0, Byte[] p1, uint p2, ref uint p3, IntPtr p4);      
        [DllImport("iphlpapi.dll", CharSet = CharSet.Ansi)]
        internal static extern int GetAdaptersInfo(IntPtr p0, ref long p1);        

        [MethodImpl(MethodImplOptions.NoInlining)]
        static LicenseKeyProvider()
        {
            // The lock objects and caches are created here so later members can use them without
            // null checks.
            SyncRoot = new object();
            InitLock = new object();
            LicenseCache = new SortedList();
            KeyCache = new SortedList();
            IsLicensing = false;
            IsInitialized = false;
            PendingBytes = new byte[0];
            // Fixed-length buffers of 32 key bytes and 16 IV bytes, zero-filled at this point.
            KeyMaterial = new byte[32];
            IvMaterial = new byte[16];
            KeyPrefix = "";
            ProductVersion = "";
            CachedBlob = new byte[0];
            HasCachedBlob = false;
            LicenseKey = string.Empty;
            LicenseOwner = string.Empty;
            LicenseEmail = string.Empty;
            LicenseSerial = string.Empty;
            IsTrial = false;
            IsExpired = false;
            StateLock = new object();
            IsValidated = false;
            IsRegistered = false;
            ExpiryDays = -1;
            MachineId = null;
            LastBuiltKey = "";
            CompanyName = "";
            ActivationCode = "";
            IsActivated = false;
            ServerUrl = "";
            IsOnline = false;
            ProxyHost = "";
            UseProxy = false;
            Signature = "";
            IsSigned = false;
            Nonce = "";
            IsLocked = false;
            LockReason = "";
            IsBlocked = false;
            AuthToken = "";
            IsCached = false;
            CachePath = "";
            IsStale = false;
            Comment = "";
            IsDisposed = false;
        }

        private static int GetVersionStamp() => VersionStamp;

        private void OnLicenseWork(object e, DoWorkEventArgs n)
        {
            // This array is the one packed in GetLicense, so the order context, type, instance,
            // allowExceptions must stay in step with that code. Unboxing the fourth element throws
            // if it is not a bool.
            object[] arguments = (object[])n.Argument;
            LicenseContext context = arguments[0] as LicenseContext;
            Type type = arguments[1] as Type;
            object instance = arguments[2];
            bool allowExceptions = (bool)arguments[3];
            bool lockTaken = false;
            try
            {
                // Monitor.Enter sets lockTaken only once the lock is held, so the finally block
                // releases SyncRoot only when it was actually acquired.
                Monitor.Enter(SyncRoot, ref lockTaken);
                // The returned license goes into n.Result for the RunWorkerCompleted side. The
                // trailing arguments are the same defaults that GetLicense and EnsureInitialized
                // pass.
                n.Result = CheckLicense(context, type, instance, allowExceptions, false, false, false, "", "", null, false, false, false);
            }
            finally
            {
                if (lockTaken) Monitor.Exit(SyncRoot);
            }
        }

        /// <summary>
        /// Runs after OnLicenseWork finishes. It takes the same lock, so the notification cannot
        /// interleave with another caller that holds SyncRoot around a check.
        /// </summary>
        private void OnLicenseWorkCompleted(object e, RunWorkerCompletedEventArgs n)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(SyncRoot, ref lockTaken);
                LicenseService.Instance.NotifyLicenseChecked();
            }
            finally
            {
                if (lockTaken) Monitor.Exit(SyncRoot);
            }
        }

        public override License GetLicense(LicenseContext e, Type n, object o, bool p)
        {
            // Recorded before the re-entry test, so even a nested call that only gets a
            // PendingLicense marks the request on LicenseService.
            LicenseService.Instance.LicenseRequested = true;
            if (IsLicensing) return new PendingLicense(this, "");
            IsLicensing = true;
            bool q = true;
            // A design-time context forces the synchronous path. A null context counts as runtime
            // use.
            if (e != null && e.UsageMode == LicenseUsageMode.Designtime) q = false;
            if (q && GetVersionStamp() != VersionStamp)
            {
                BackgroundWorker r = new BackgroundWorker();
                r.DoWork += OnLicenseWork;
                r.RunWorkerCompleted += OnLicenseWorkCompleted;
                BackgroundWorker s = r;
                // Packed in the order that OnLicenseWork unpacks it by index.
                object[] t = new object[4] { e, n, o, p };
                s.RunWorkerAsync(t);
                return new PendingLicense(this, "");
            }
            // On the synchronous path, the check runs on the caller's thread without taking
            // SyncRoot. Afterwards the guard is cleared so later calls reach CheckLicense again.
            License u = CheckLicense(e, n, o, p, false, false, false, "", "", null, false, false, false);
            IsLicensing = false;
            // Notification follows the check, so LicenseService is told only after the result
            // exists.
            LicenseService.Instance.NotifyLicenseChecked();
            return u;
        }

        internal static void EnsureInitialized()
        {
            if (!IsInitialized)
            {
                IsInitialized = true;
                // CheckLicense is called on an instance, so a throwaway provider is created for
                // this one check.
                LicenseKeyProvider f = new LicenseKeyProvider();
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(SyncRoot, ref lockTaken);
                    // Passes a null context, a type resolved from a handle-table token, the boxed
                    // value true as the instance, and true for allowExceptions. The remaining
                    // arguments are the usual defaults.
                    f.CheckLicense(null, Type.GetTypeFromHandle(ResourceLocator.HandleTable.GetTypeHandle(33554448)), true, true, false, false, false, "", "", null, false, false, false);
                    // Still inside the lock, so the notification is ordered after the check with
                    // respect to other SyncRoot holders.
                    LicenseService.Instance.NotifyLicenseChecked();
                }
                finally
                {
                    if (lockTaken) Monitor.Exit(SyncRoot);
                }
            }
        }

        /// <summary>
        /// Joins the folder returned by GetLicenseFolder for the current context with the assembly
        /// name, a hyphen and the suffix, with no separator added. For example, folder "C:\Lic\",
        /// assembly "Licensing" and suffix "err.log" give "C:\Lic\Licensing-err.log". A folder
        /// without a trailing backslash would fuse with the name.
        /// </summary>
        internal static string BuildErrorMessage(string e)
        {
            string n = GetLicenseFolder(LicenseManager.CurrentContext);
            return string.Format("{0}{1}", n, typeof(LicenseKeyProvider).Assembly.GetName().Name + "-" + e);
        }

        internal static string BuildWarningMessage(string e)
        {
            string n = GetLicenseFolder(LicenseManager.CurrentContext);
            return string.Format("\\{0}", n, typeof(LicenseKeyProvider).Assembly.GetName().Name + "-" + e);
        }

        /// <summary>
        /// Path.GetTempPath ends with a directory separator, so concatenation alone forms a valid
        /// path. For example, a temp folder of "C:\Temp\" with suffix "state.bin" gives
        /// "C:\Temp\Licensing-state.bin" when the assembly name is "Licensing".
        /// </summary>
        internal static string BuildTempMessage(string e) => string.Format("{0}{1}", Path.GetTempPath(), typeof(LicenseKeyProvider).Assembly.GetName().Name + "-" + e);
    }
}
