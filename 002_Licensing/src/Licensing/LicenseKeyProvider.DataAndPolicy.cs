/*
 * Turns a set of license fields into an encrypted Base64 token and back, and holds loader settings
 * plus a check on a signed byte buffer. SerializeEncrypted builds a key/value text in the shared
 * pendingToken field through AppendKey and AppendValue, encodes it as UTF-16, encrypts it in CBC
 * mode with the caller's key and IV, and Base64-encodes the result. TryLoadEncrypted reverses
 * those steps and maps each recognised key back onto a field through the Parse helpers.
 * LicenseLoader carries configuration defaults, and VerifyChecksum splits a length-prefixed buffer
 * into signature and data for an RSA verification.
 */
namespace Licensing
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;

    internal partial class LicenseKeyProvider : LicenseProvider
    {
        internal partial class LicenseData
        {
            /// <summary>
            /// Decodes the Base64 text, decrypts it with key n and IV o, reads it as UTF-16 and
            /// assigns every recognised key's value to its field. Only errors raised while parsing
            /// the values return false; failures in Base64 decoding or decryption happen before the
            /// try block and propagate to the caller.
            /// </summary>
            internal bool TryLoadEncrypted(string e, byte[] n, byte[] o)
            {
                byte[] p = Convert.FromBase64String(e);
                SymmetricAlgorithm q = StringResources.CryptoHelpers.se2IRO2neb();
                q.Mode = CipherMode.CBC;
                ICryptoTransform r = q.CreateDecryptor(n, o);
                MemoryStream s = new MemoryStream();
                CryptoStream t = new CryptoStream(s, r, CryptoStreamMode.Write);
                t.Write(p, 0, p.Length);
                // FlushFinalBlock processes the last padded block; without it, the final bytes
                // would be missing from the memory stream when ToArray reads it.
                t.FlushFinalBlock();
                byte[] u = s.ToArray();
                s.Close();
                t.Close();
                // The parameter is reused to hold the decrypted text, so the Base64 input is no
                // longer available after this point.
                e = Encoding.Unicode.GetString(u, 0, u.Length);
                try
                {
                    // The text is read as alternating key and value items, so "A|1|B|2" gives four
                    // items and two pairs.
                    string[] v = e.Split(new char[] { '|' });
                    // Integer division drops an odd trailing item, so a key without a value is
                    // ignored. Unknown keys are skipped, and a key that appears twice keeps the
                    // later value. Fields whose key is absent keep their current values.
                    for (int w = 0; w < v.Length / 2; w++)
                        if (v[w * 2] == LicensePaths.LookupText27)
                            this.Edition = this.ParseInt(v[w * 2 + 1]);
                        else if (v[w * 2] == LicenseKeyProvider.LicensePaths.LookupText28)
                            this.UserCount = this.ParseInt(v[w * 2 + 1]);
                        else if (v[w * 2] == LicenseKeyProvider.LicensePaths.LookupText29)
                            this.UsedDays = this.ParseInt(v[w * 2 + 1]);
                        else if (v[w * 2] == LicenseKeyProvider.LicensePaths.LookupText30)
                            this.Revision = this.ParseInt(v[w * 2 + 1]);
                        else if (v[w * 2] == LicenseKeyProvider.LicensePaths.LookupText31)
                            this.SerialNumber = this.ParseULong(v[w * 2 + 1]);
                        else if (v[w * 2] == LicenseKeyProvider.LicensePaths.LookupText32)
                            this.IssueDate = this.ParseDate(v[w * 2 + 1]);
                        else if (v[w * 2] == LicenseKeyProvider.LicensePaths.LookupText33)
                            this.LastRunDate = this.ParseDate(v[w * 2 + 1]);
                        else if (v[w * 2] == LicenseKeyProvider.LicensePaths.LookupText35)
                            this.LastCheckDate = this.ParseDate(v[w * 2 + 1]);
                        else if (v[w * 2] == LicenseKeyProvider.LicensePaths.LookupText36)
                            this.IsPerpetual = this.ParseBool(v[w * 2 + 1]);
                        else if (v[w * 2] == LicenseKeyProvider.LicensePaths.LookupText34)
                            this.CustomerName = v[w * 2 + 1];
                        else if (v[w * 2] == LicenseKeyProvider.LicensePaths.LookupText37)
                            this.MachineId = v[w * 2 + 1];
                        else if (v[w * 2] == LicenseKeyProvider.LicensePaths.LookupText38)
                            this.ProductName = v[w * 2 + 1];
                }
                catch
                {
                    // Reached when a value cannot be converted, for example a non-numeric count or
                    // a date shorter than eight characters. Fields assigned before the failing
                    // pair keep their new values.
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Only an exact match with the same resource string that AppendValue writes for true
            /// gives true; every other value, including null, gives false.
            /// </summary>
            internal bool ParseBool(string e)
            {
                if (e == StringResources.CryptoHelpers.v0kIkNYqPh(6450)) return true;
                return false;
            }

            /// <summary>
            /// Convert.ToInt32 returns 0 for null and throws on non-numeric or out-of-range text,
            /// and TryLoadEncrypted turns that exception into a false result.
            /// </summary>
            internal int ParseInt(string e)
            {
                return Convert.ToInt32(e);
            }

            internal ulong ParseULong(string e)
            {
                return Convert.ToUInt64(e);
            }

            /// <summary>
            /// Expects the year in characters 0 to 3, the month in 4 and 5 and the day in 6 and 7,
            /// with no separators. Shorter text makes Substring throw, and an impossible month or
            /// day makes the DateTime constructor throw.
            /// </summary>
            internal DateTime ParseDate(string e)
            {
                string n = e.Substring(0, 4);
                string o = e.Substring(4, 2);
                string p = e.Substring(6, 2);
                return new DateTime(Convert.ToInt32(n), Convert.ToInt32(o), Convert.ToInt32(p));
            }

            internal string SerializeEncrypted(byte[] e, byte[] n)
            {
                // Clearing the buffer first makes AppendKey put no separator before the first key,
                // and keeps output from an earlier call out of this token.
                this.pendingToken = "";
                this.AppendKey(LicensePaths.LookupText27);
                this.AppendValue(this.Edition);
                this.AppendKey(LicenseKeyProvider.LicensePaths.LookupText28);
                this.AppendValue(this.UserCount);
                this.AppendKey(LicenseKeyProvider.LicensePaths.LookupText29);
                this.AppendValue(this.UsedDays);
                this.AppendKey(LicenseKeyProvider.LicensePaths.LookupText30);
                this.AppendValue(this.Revision);
                this.AppendKey(LicenseKeyProvider.LicensePaths.LookupText31);
                this.AppendValue(this.SerialNumber);
                this.AppendKey(LicenseKeyProvider.LicensePaths.LookupText32);
                this.AppendValue(this.IssueDate);
                this.AppendKey(LicenseKeyProvider.LicensePaths.LookupText33);
                this.AppendValue(this.LastRunDate);
                this.AppendKey(LicenseKeyProvider.LicensePaths.LookupText35);
                this.AppendValue(this.LastCheckDate);
                this.AppendKey(LicenseKeyProvider.LicensePaths.LookupText36);
                this.AppendValue(this.IsPerpetual);
                this.AppendKey(LicenseKeyProvider.LicensePaths.LookupText34);
                this.AppendValue(this.CustomerName);
                this.AppendKey(LicenseKeyProvider.LicensePaths.LookupText37);
                this.AppendValue(this.MachineId);
                this.AppendKey(LicenseKeyProvider.LicensePaths.LookupText38);
                this.AppendValue(this.ProductName);
                // UTF-16 is used here, matching the Encoding.Unicode decoding in TryLoadEncrypted;
                // changing either side alone would break the round trip.
                byte[] o = Encoding.Unicode.GetBytes(this.pendingToken);
                SymmetricAlgorithm p = StringResources.CryptoHelpers.se2IRO2neb();
                p.Mode = CipherMode.CBC;
                // e is the key and n the IV; TryLoadEncrypted must get the same pair to decrypt
                // the token.
                ICryptoTransform q = p.CreateEncryptor(e, n);
                MemoryStream r = new MemoryStream();
                CryptoStream s = new CryptoStream(r, q, CryptoStreamMode.Write);
                s.Write(o, 0, o.Length);
                s.FlushFinalBlock();
                byte[] t = r.ToArray();
                r.Close();
                s.Close();
                // The Base64 result replaces the plain key/value text in pendingToken, so the
                // field holds the encrypted token after this call.
                this.pendingToken = Convert.ToBase64String(t);
                return this.pendingToken;
            }

            /// <summary>
            /// Puts a separator before every key except the first, because AppendValue has already
            /// put one before each value.
            /// </summary>
            internal void AppendKey(string e)
            {
                // After the first key, the buffer is never empty again, so each later key gets a
                // separator.
                if (this.pendingToken.Length > 0)
                    this.pendingToken += StringResources.CryptoHelpers.v0kIkNYqPh(10138);
                this.pendingToken += e;
            }

            /// <summary>
            /// Always writes a separator first, so together with AppendKey the buffer reads key,
            /// separator, value, separator, key and so on.
            /// </summary>
            internal void AppendValue(object e)
            {
                this.pendingToken += StringResources.CryptoHelpers.v0kIkNYqPh(10138);
                if (e is int)
                {
                    this.pendingToken += ((int)e).ToString();
                    return;
                }
                else if (e is DateTime)
                {
                    // Year, month and day are each formatted with a resource format string and
                    // joined with no separator, giving the fixed-position text that ParseDate
                    // reads back.
                    this.pendingToken = this.pendingToken +
                       ((DateTime)e).Year.ToString(StringResources.CryptoHelpers.v0kIkNYqPh(10144)) +
                       ((DateTime)e).Month.ToString(StringResources.CryptoHelpers.v0kIkNYqPh(10152)) +
                       ((DateTime)e).Day.ToString(StringResources.CryptoHelpers.v0kIkNYqPh(10152));
                    return;
                }
                else if (e is ulong)
                {
                    this.pendingToken += ((ulong)e).ToString();
                    return;
                }
                else if (e is string)
                {
                    // A null string does not match the "is string" test, so a null CustomerName,
                    // MachineId or ProductName reaches the throw at the end of this method.
                    this.pendingToken += e.ToString();
                    return;
                }
                else if (e is bool)
                {
                    // True writes the same resource string that ParseBool compares against, and
                    // false writes a different one that ParseBool reads as false.
                    if ((bool)e)
                        this.pendingToken += StringResources.CryptoHelpers.v0kIkNYqPh(6450);
                    else
                        this.pendingToken += StringResources.CryptoHelpers.v0kIkNYqPh(1998);
                    return;
                }
                // Any value of a type not handled above ends serialization with an exception,
                // leaving pendingToken partly built.
                throw new Exception(StringResources.CryptoHelpers.v0kIkNYqPh(10160));
            }
        }

        internal partial class LicenseLoader
        {
            internal string LicenseKey = "";
            internal bool AllowOffline;
            internal bool AllowTrial;
            internal bool AllowRegistration;
            internal bool CheckOnStartup;
            internal bool AutoRenew;
            internal bool EnableLogging;
            internal bool ShowExpiryWarning;
            internal bool AllowExport;
            internal bool AllowPrint;
            internal bool ShowSplash;
            internal bool ValidateClock;
            internal bool AllowNetwork;
            internal bool AllowUpgrade;
            internal System.Collections.ArrayList Messages = new System.Collections.ArrayList();
            internal bool AllowEvaluation = true;
            internal bool EnableTelemetry = true;
            internal string SupportEmail = "";
            internal string SupportUrl = "";
            internal bool RequireOnline = true;
            internal bool ShowTrialPrompt = true;
            internal string ProductEdition = "";
            internal bool AllowOfflineActivation = true;
            internal string ApplicationName = StringResources.CryptoHelpers.v0kIkNYqPh(2360);
            internal int ReminderIntervalDays = 28;
            internal string ServerAddress = LicensePaths.LookupText14;
            internal int MaxRetryCount = 5;
            internal int ExpiryWarningDays = 31;
            /// <summary>
            /// Computed when the instance is constructed, one day after the local time at that
            /// moment.
            /// </summary>
            internal DateTime NextCheckTime = DateTime.Now.AddDays(1F);
            internal int GracePeriodDays;
            internal int ConnectTimeoutSeconds = 20;
            internal int RetryDelaySeconds = 10;
            internal int CacheMinutes = 60;
            internal int SchemaVersion = 1;
            internal bool NotifyByEmail;
            internal bool ValidateSignature = true;
            internal bool ValidateChecksum = true;
            internal bool UseCompression = true;
            internal bool UseEncryption = true;
            internal bool CheckDebugger = true;
            internal bool CheckVirtualMachine = true;
            internal bool ReportErrors = true;
            internal bool LogInvalidAttempts = true;
            internal bool ShowHelpLinks = true;
            internal bool ShowPurchaseLinks = true;
            internal bool ShowContactLinks = true;
            internal bool AllowThemeChange = true;
            internal bool AllowTrialExtension = true;
            internal bool AllowOfflineTrial = true;
            internal bool AllowProxy = true;
            internal bool AllowReactivation;
            internal bool ShowUsageStats;
            internal bool AllowMultiSeat;
            internal bool StrictMode;
            internal bool AllowRemoteCheck;
            internal bool ShowDialog;
            internal bool AllowDebug;
            internal bool AllowSkip;
            internal string TrialMessage = StringResources.CryptoHelpers.v0kIkNYqPh(10196);
            internal string ExpiredMessage = StringResources.CryptoHelpers.v0kIkNYqPh(10508);
            internal string InvalidKeyMessage = StringResources.CryptoHelpers.v0kIkNYqPh(10730);
            internal string ActivationMessage = StringResources.CryptoHelpers.v0kIkNYqPh(11158);
            internal string DeactivationMessage = StringResources.CryptoHelpers.v0kIkNYqPh(11428);
            internal string NetworkErrorMessage = StringResources.CryptoHelpers.v0kIkNYqPh(11602);
            internal string StatusMessage = StringResources.CryptoHelpers.v0kIkNYqPh(11936);
            internal string RenewalMessage = StringResources.CryptoHelpers.v0kIkNYqPh(11990);
            internal string PurchaseMessage = StringResources.CryptoHelpers.v0kIkNYqPh(12152);
            internal string SupportMessage = StringResources.CryptoHelpers.v0kIkNYqPh(12344);
            internal string ExitMessage = StringResources.CryptoHelpers.v0kIkNYqPh(12530);
            internal bool ShowWarnings = true;
            internal int WarningThresholdPercent = 90;
            internal string LastError = "";
            internal string ContactInfo = StringResources.CryptoHelpers.v0kIkNYqPh(12640);
            internal System.Collections.Hashtable ExtraValues = new System.Collections.Hashtable();
            /// <summary>
            /// Static, so it is shared by every LicenseLoader instance rather than held per
            /// instance.
            /// </summary>
            internal static LicenseSet ActiveLicenses;
            public LicenseLoader()
            {
            }

            /// <summary>
            /// Expects a little-endian Int32 signature length, then the signature bytes, then the
            /// signed data in the rest of the buffer. For a buffer of 1000 bytes starting with 256,
            /// the signature is 256 bytes and the data is 1000 - 4 - 256 = 740 bytes.
            /// </summary>
            internal bool VerifyChecksum(byte[] e)
            {
                try
                {
                    MemoryStream n = new MemoryStream(e);
                    BinaryReader o = new BinaryReader(n);
                    n.Position = 0L;
                    // ReadBytes returns fewer bytes than asked when the buffer ends early, and the
                    // data length on the next line is then computed from that shorter signature.
                    byte[] p = o.ReadBytes(o.ReadInt32());
                    // A negative length, which arises when the prefix is negative, throws, and the
                    // catch below turns that into a false result.
                    byte[] q = o.ReadBytes((int)(n.Length - 4 - p.Length));
                    o.Close();
                    // The RSA key comes from a resource XML string with size 2048, and the data is
                    // passed before the signature.
                    if (VerifySignature(CreateRsaFromXml(StringResources.CryptoHelpers.v0kIkNYqPh(6556), 2048), q, p))
                        return true;
                    return false;
                }
                catch { return false; }
            }

            /// <summary>
            /// Reads a one-byte length at index e, copies that many following bytes and moves e
            /// past them. With e at 0 and n[0] equal to 3, it copies n[1] through n[3] and leaves e
            /// at 4.
            /// </summary>
            private static byte[] ReadLengthPrefixed(ref int e, byte[] n)
            {
                // Because the length is a single byte, at most 255 bytes can be read in one call.
                byte[] o = new byte[(int)n[e]];
                System.Array.Copy(n, e + 1, o, 0, o.Length);
                // Advancing the index through ref lets a caller read several length-prefixed
                // fields in a row from one array.
                e = e + 1 + o.Length;
                return o;
            }
        }
    }
}
