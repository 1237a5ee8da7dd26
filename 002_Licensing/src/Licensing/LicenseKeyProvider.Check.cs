using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Text;
using System.Threading;

namespace Licensing
{
    internal partial class LicenseKeyProvider : LicenseProvider
    {
        /// <summary>
        /// The licence that the check accepted; null while the program runs as a trial.
        /// </summary>
        internal static LicenseData RegisteredLicense = null;

        /// <summary>
        /// Loads the stored trial state, looks for a licence file and starts the checkers that
        /// the outcome needs. A later call starts nothing again.
        /// </summary>
        internal License CheckLicense(LicenseContext context, Type type, object instance, bool allowExceptions, bool reserved1, bool reserved2, bool reserved3, string reserved4, string reserved5, object reserved6, bool reserved7, bool reserved8, bool reserved9)
        {
            if (IsValidated)
                return new PendingLicense(this, LastBuiltKey);
            LicenseLoader policy = new LicenseLoader();
            BuildFormattedKey(true);
            LicenseData state = null;
            LoadFromRegistry(ref state, null, LastBuiltKey);
            LoadFromAssemblyDirectory(ref state, type, null);
            LoadFromCommonData(ref state, null, true);
            if (state == null)
                state = new LicenseData();
            LicenseCounters counters = new LicenseCounters();
            List<Timer> periodicTimers = new List<Timer>();
            Timer watcherTimer = null;
            LicenseData license = ReadLicenseFile(policy);
            if (license != null)
            {
                IsTrial = false;
                IsRegistered = true;
                RegisteredLicense = license;
                if (!license.IsPerpetual)
                {
                    policy.NextCheckTime = license.ExpiryDate;
                    UsageLimitChecker.Instance = new UsageLimitChecker(policy, state, type, KeyMaterial, IvMaterial);
                    UsageLimitChecker.Instance.Counters = counters;
                    UsageLimitChecker.Instance.Timer = new Timer(UsageLimitChecker.Instance.CheckUsage, null, Timeout.Infinite, Timeout.Infinite);
                    periodicTimers.Add(UsageLimitChecker.Instance.Timer);
                    counters.MaxCount++;
                }
                if (license.UserCount > 0)
                {
                    byte[] payload = Encoding.Unicode.GetBytes(ComposeKeyAuto(true, true, true, true, true, true));
                    if (policy.ValidateChecksum)
                    {
                        ChannelFactory<IHeartbeatService> factory = new ChannelFactory<IHeartbeatService>(new BasicHttpBinding(), new EndpointAddress(policy.ServerAddress));
                        ChannelHeartbeatMonitor.Instance = new ChannelHeartbeatMonitor(license.SerialNumber, payload, Guid.NewGuid(), policy.ConnectTimeoutSeconds, policy.ServerAddress, policy.MaxRetryCount, policy, null, factory);
                        ChannelHeartbeatMonitor.Instance.Timer = new Timer(ChannelHeartbeatMonitor.Instance.CheckHeartbeat, null, Timeout.Infinite, Timeout.Infinite);
                        periodicTimers.Add(ChannelHeartbeatMonitor.Instance.Timer);
                    }
                    else
                    {
                        HeartbeatMonitor.Instance = new HeartbeatMonitor(license.SerialNumber, payload, Guid.NewGuid(), policy.ConnectTimeoutSeconds, policy.ServerAddress, policy.MaxRetryCount, policy);
                        HeartbeatMonitor.Instance.Timer = new Timer(HeartbeatMonitor.Instance.CheckHeartbeat, null, Timeout.Infinite, Timeout.Infinite);
                        periodicTimers.Add(HeartbeatMonitor.Instance.Timer);
                    }
                }
            }
            else
            {
                IsTrial = true;
                DateExpiryChecker.Instance = new DateExpiryChecker(policy, state, type, KeyMaterial, IvMaterial);
                DateExpiryChecker.Instance.Counters = counters;
                DateExpiryChecker.Instance.Timer = new Timer(DateExpiryChecker.Instance.CheckDate, null, Timeout.Infinite, Timeout.Infinite);
                periodicTimers.Add(DateExpiryChecker.Instance.Timer);
                ExpiryWatcher.Instance = new ExpiryWatcher(policy, type.Assembly);
                ExpiryWatcher.Instance.Counters = counters;
                ExpiryWatcher.Instance.Timer = watcherTimer = new Timer(ExpiryWatcher.Instance.OnTimerElapsed, null, Timeout.Infinite, Timeout.Infinite);
                counters.MaxCount += 2;
            }
            // The timers start only once every checker holds its timer and the counters are
            // complete, since a tick reads both.
            foreach (Timer timer in periodicTimers)
                timer.Change(0, policy.RetryDelaySeconds * 1000);
            if (watcherTimer != null)
                watcherTimer.Change(policy.CacheMinutes * 60000, Timeout.Infinite);
            SaveLicense(ref state, type, true, null);
            IsValidated = true;
            return new PendingLicense(this, LastBuiltKey);
        }

        /// <summary>
        /// The licence file beside the program, when its signature verifies and it is bound to no
        /// machine or to this one; else null.
        /// </summary>
        private static LicenseData ReadLicenseFile(LicenseLoader policy)
        {
            try
            {
                byte[] file = ReadAllBytesFromFile(BuildErrorMessage(LicensePaths.LookupText02));
                if (!policy.VerifyChecksum(file))
                    return null;
                int signatureLength = BitConverter.ToInt32(file, 0);
                LicenseData license = new LicenseData();
                if (!license.TryLoadEncrypted(Encoding.Unicode.GetString(file, 4 + signatureLength, file.Length - 4 - signatureLength), KeyMaterial, IvMaterial))
                    return null;
                if (license.MachineId.Length > 0 && license.MachineId != ComposeKeyAuto(true, true, true, true, true, true))
                    return null;
                return license;
            }
            catch
            {
                return null;
            }
        }

        internal static string GetLicenseFolder(LicenseContext context)
        {
            return Path.GetDirectoryName(GetAppPath()) + Path.DirectorySeparatorChar;
        }

        internal static bool BytesEqual(byte[] a, byte[] b, int aOffset, int bOffset, int count)
        {
            if (a.Length < aOffset + count || b.Length < bOffset + count)
                return false;
            for (int i = 0; i < count; i++)
                if (a[aOffset + i] != b[bOffset + i])
                    return false;
            return true;
        }

        internal partial class LicenseData
        {
            internal int UsedDays;
            internal DateTime LastRunDate = DateTime.Today;
        }

        internal class PendingLicense : License
        {
            private readonly LicenseProvider provider;
            private readonly string key;

            public PendingLicense(LicenseProvider provider, string key)
            {
                this.provider = provider;
                this.key = key;
            }

            public override string LicenseKey
            {
                get { return key; }
            }

            public override void Dispose()
            {
            }
        }

        /// <summary>
        /// The public key that licences are verified with. The first two entries are the modulus
        /// and exponent, the other six the private parts.
        /// </summary>
        internal class LicenseSet
        {
            internal LicenseEntry pyYy9gnnhL, jmsyA6BWXW, OAmywTN95m, gqLymsV16G, FdaydunOrb, dL5yDIvGPF, DgJyovmxnC, sstyBNiUeM;
            private readonly RSACryptoServiceProvider rsa;

            public LicenseSet(int keySize)
            {
                rsa = new RSACryptoServiceProvider(keySize);
            }

            internal void FromXmlString(string xml)
            {
                rsa.FromXmlString(xml);
            }

            internal bool g1uyfc1Y93(byte[] data, byte[] signature)
            {
                if (pyYy9gnnhL != null && jmsyA6BWXW != null)
                    rsa.ImportParameters(new RSAParameters { Modulus = pyYy9gnnhL.Bytes, Exponent = jmsyA6BWXW.Bytes });
                return rsa.VerifyData(data, new SHA1CryptoServiceProvider(), signature);
            }
        }

        internal class LicenseEntry
        {
            internal byte[] Bytes;

            public LicenseEntry(byte[] bytes)
            {
                Bytes = bytes;
            }
        }

        /// <summary>
        /// The leading fields of the adapter record that GetAdaptersInfo fills.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        internal struct AdapterInfoBlock
        {
            internal IntPtr Next;
            internal int ComboIndex;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            internal string AdapterName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 132)]
            internal string Description;
            internal uint ptf02M0Yww;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            internal byte[] Lgk0VAcESA;
        }
    }
}
