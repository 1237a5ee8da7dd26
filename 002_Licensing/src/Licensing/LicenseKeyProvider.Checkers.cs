/*
 * Enforces a license at run time through timer callbacks nested in LicenseKeyProvider. Two
 * heartbeat monitors send a random nonce to a server and declare the heartbeat lost once no
 * matching reply has arrived within the timeout. Three checkers watch a one-shot timer, a usage
 * deadline and a count of used days. When its condition holds, each checker increments a
 * LicenseCounters object it shares with the others. Once that counter reaches its limit, the
 * checker pushes an expired command through LicenseService, may show a message, and may terminate
 * the process. Each class keeps a static Instance and a Timer; Stop disposes the timer and clears
 * Instance, and the state-saving checkers serialize on SyncRoot.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;

namespace Licensing
{
    partial class LicenseKeyProvider: LicenseProvider
    {
        partial class HeartbeatMonitor
        {
            /// <summary>
            /// Stores the connection settings and starts LastSeen at construction, so the first
            /// timeout window is measured from when the monitor is created, not from a first reply.
            /// </summary>
            public HeartbeatMonitor(ulong licenseId, byte[] payload, Guid sessionId, int timeoutSeconds, string endpoint, int attempts, LicenseLoader policy)
            {
                LicenseId = licenseId;
                Payload = payload;
                SessionId = sessionId;
                TimeoutSeconds = timeoutSeconds;
                Endpoint = endpoint;
                Attempts = attempts;
                Policy = policy;
                LastSeen = DateTime.Now;
            }
            public void Stop()
            {
                if (Timer != null)
                    Timer.Dispose();
                Instance = null;
            }
            /// <summary>
            /// Timer callback. A tick first checks for timeout, then sends one heartbeat; only a
            /// valid reply moves LastSeen forward, so failures just let the timeout approach.
            /// </summary>
            internal void CheckHeartbeat(object state)
            {
                // Example: TimeoutSeconds 60, last good reply 61 seconds ago gives 61 > 60, so the
                // heartbeat is lost even if this tick's send would have succeeded, because the
                // check runs before the send.
                if ((DateTime.Now - LastSeen).TotalSeconds > TimeoutSeconds)
                {
                    // The peer notified depends on this process's role, so a host tells its
                    // clients and a client tells its host before the service is released.
                    if (LicenseService.Instance.Get().GetRole() == ServiceStatus.Role.Host)
                        LicenseService.Instance.Get().NotifyClients(ServiceCommand.CommandCode.HeartbeatLost);
                    if (LicenseService.Instance.Get().GetRole() == ServiceStatus.Role.Client)
                        LicenseService.Instance.Get().NotifyHost(ServiceCommand.CommandCode.HeartbeatLost);
                    // Stop comes before Release and the lost handler so no further tick can
                    // re-enter this branch while shutdown proceeds.
                    Stop();
                    LicenseService.Instance.Release();
                    HandleHeartbeatLost(Policy);
                    return;
                }
                try
                {
                    // BitConverter uses the platform's byte order, so the server must read the 8
                    // id bytes in that same order.
                    byte[] idBytes = System.BitConverter.GetBytes(LicenseId);
                    RandomNumberGenerator random = RandomNumberGenerator.Create();
                    // A fresh 8-byte nonce per tick ties the reply to this request; a reply
                    // replayed from an earlier tick will not match.
                    byte[] nonce = new byte[8];
                    random.GetBytes(nonce);
                    // Request layout is byte 0 kind, bytes 1-8 license id, 9-16 nonce, 17-32
                    // session GUID, then the payload from byte 33; a 10-byte payload gives a
                    // 43-byte request.
                    byte[] request = new byte[33 + Payload.Length];
                    request[0] = 1;
                    Array.Copy(idBytes, 0, request, 1, 8);
                    Array.Copy(nonce, 0, request, 9, 8);
                    Array.Copy(SessionId.ToByteArray(), 0, request, 17, 16);
                    Array.Copy(Payload, 0, request, 33, Payload.Length);
                    HeartbeatClient client = new HeartbeatClient(Endpoint);
                    byte[] response = client.Send(request);
                    // Replies shorter than 8 bytes cannot hold a nonce and are ignored without
                    // refreshing LastSeen.
                    if (response != null && response.Length >= 8)
                    {
                        byte[] decrypted = new byte[0];
                        SymmetricAlgorithm algorithm = StringResources.CryptoHelpers.CreateAlgorithm();
                        algorithm.Mode = CipherMode.CBC;
                        ICryptoTransform decryptor = algorithm.CreateDecryptor(KeyMaterial, IvMaterial);
                        MemoryStream output = new MemoryStream();
                        CryptoStream cryptoStream = new CryptoStream(output, decryptor, CryptoStreamMode.Write);
                        cryptoStream.Write(response, 0, response.Length);
                        // FlushFinalBlock removes the padding; if the reply is not valid
                        // ciphertext for KeyMaterial/IvMaterial it throws and the catch below
                        // drops the tick.
                        cryptoStream.FlushFinalBlock();
                        decrypted = output.ToArray();
                        output.Close();
                        cryptoStream.Close();
                        // Accepts only a plaintext of exactly 8 bytes equal to the nonce sent.
                        if (decrypted != null && decrypted.Length == 8 && BytesEqual(decrypted, nonce, 0, 0, 8))
                            LastSeen = DateTime.Now;
                    }
                }
                catch { }
            }
        }
        /// <summary>
        /// Same heartbeat protocol as HeartbeatMonitor, but sent over a WCF channel from
        /// ChannelFactory. Replies are checked as signed license data, not decrypted.
        /// </summary>
        class ChannelHeartbeatMonitor
        {
            internal static ChannelHeartbeatMonitor Instance;
            internal Timer Timer;
            ulong LicenseId;
            byte[] Payload;
            int TimeoutSeconds;
            string Endpoint;
            DateTime LastSeen;
            Guid SessionId;
            int Attempts;
            IHeartbeatService Channel;
            LicenseLoader Policy;
            ChannelFactory<IHeartbeatService> ChannelFactory;
            /// <summary>
            /// Reuses HeartbeatMonitor's lost-heartbeat handling so both monitors end the same way.
            /// </summary>
            private static void NotifyExpired(LicenseLoader policy) => HeartbeatMonitor.HandleHeartbeatLost(policy);
            public ChannelHeartbeatMonitor(ulong licenseId, byte[] payload, Guid sessionId, int timeoutSeconds, string endpoint, int attempts, LicenseLoader policy, IHeartbeatService channel, ChannelFactory<IHeartbeatService> _factory)
            {
                LicenseId = licenseId;
                Payload = payload;
                SessionId = sessionId;
                TimeoutSeconds = timeoutSeconds;
                Endpoint = endpoint;
                Attempts = attempts;
                Policy = policy;
                Channel = channel;
                LastSeen = DateTime.Now;
                ChannelFactory = _factory;
            }
            public void Stop()
            {
                if (Timer != null)
                    Timer.Dispose();
                Instance = null;
            }
            /// <summary>
            /// Closes gracefully unless the channel is Faulted, because Close on a faulted channel
            /// throws; any exception during Close falls back to Abort. Channel is always nulled
            /// afterwards so the next tick creates a new one.
            /// </summary>
            internal void CloseChannel()
            {
                IChannel _channel = null;
                try
                {
                    if (Channel != null)
                    {
                        // The proxy returned by ChannelFactory.CreateChannel implements IChannel,
                        // which exposes State, Close and Abort.
                        _channel = (IChannel)Channel;
                        if (_channel.State != CommunicationState.Faulted)
                        {
                            _channel.Close();
                        }
                        else
                        {
                            _channel.Abort();
                        }
                    }
                }
                catch (CommunicationException)
                {
                    if (_channel != null)
                        _channel.Abort();
                }
                catch (TimeoutException)
                {
                    if (_channel != null)
                        _channel.Abort();
                }
                catch (Exception)
                {
                    if (_channel != null)
                        _channel.Abort();
                }
                finally
                {
                    Channel = null;
                }
            }
            /// <summary>
            /// Sets IsCreatingChannel around CreateChannel so a tick arriving meanwhile returns
            /// early instead of building a second channel; a failed creation leaves Channel null.
            /// </summary>
            internal void OpenChannel()
            {
                IsCreatingChannel = true;
                try
                {
                    Channel = ChannelFactory.CreateChannel();
                }
                catch { }
                IsCreatingChannel = false;
            }
            bool IsCreatingChannel;
            /// <summary>
            /// Timer callback; a true bool state marks the request with kind 2 instead of 1,
            /// otherwise the request layout matches HeartbeatMonitor's.
            /// </summary>
            internal void CheckHeartbeat(object state)
            {
                if ((DateTime.Now - LastSeen).TotalSeconds > TimeoutSeconds)
                {
                    if (LicenseService.Instance.Get().GetRole() == ServiceStatus.Role.Host)
                        LicenseService.Instance.Get().NotifyClients(ServiceCommand.CommandCode.HeartbeatLost);
                    if (LicenseService.Instance.Get().GetRole() == ServiceStatus.Role.Client)
                        LicenseService.Instance.Get().NotifyHost(ServiceCommand.CommandCode.HeartbeatLost);
                    Stop();
                    LicenseService.Instance.Release();
                    NotifyExpired(Policy);
                    return;
                }
                // Skips the tick while a channel is being created, and also when creation failed,
                // leaving the timeout to catch a channel that never opens.
                if (IsCreatingChannel)return;
                if (Channel == null) 
                    OpenChannel();
                if (Channel == null) return;
                try
                {
                    byte[] idBytes = System.BitConverter.GetBytes(LicenseId);
                    RandomNumberGenerator random = RandomNumberGenerator.Create();
                    byte[] nonce = new byte[8];
                    random.GetBytes(nonce);
                    byte[] request = new byte[33 + Payload.Length];
                    if (state is bool && (bool)state)
                        request[0] = 2;
                    else
                        request[0] = 1;
                    
                    Array.Copy(idBytes, 0, request, 1, 8);
                    Array.Copy(nonce, 0, request, 9, 8);
                    Array.Copy(SessionId.ToByteArray(), 0, request, 17, 16);
                    Array.Copy(Payload, 0, request, 33, Payload.Length);
                    byte[] response = Channel.Heartbeat(request);
                    if (response != null && response.Length >= 8)
                    {
                        byte[] data = response;
                        // The reply must pass LicenseLoader.ValidateLicense before it is parsed;
                        // an invalid reply leaves LastSeen unchanged.
                        if (LicenseLoader.ValidateLicense(data))
                        {
                            MemoryStream stream = new MemoryStream(data);
                            BinaryReader reader = new BinaryReader(stream);
                            stream.Position = 0;
                            // Reply layout is an Int32 signature length, that many signature
                            // bytes, then the body. Example: a 100-byte reply with length 64 gives
                            // a 64-byte signature and a 100-4-64 = 32-byte body.
                            int length = reader.ReadInt32();
                            byte[] signature = reader.ReadBytes(length);
                            byte[] body = reader.ReadBytes((int)(stream.Length - 4 - signature.Length));
                            reader.Close();
                            // The body must start with the 8-byte nonce sent, followed by the
                            // 16-byte session GUID at offset 8, so it needs at least 24 bytes; a
                            // shorter body makes BytesEqual fail or throw into the catch.
                            if (BytesEqual(nonce, body, 0, 0, 8) && BytesEqual(SessionId.ToByteArray(), body, 0, 8, 16))
                                LastSeen = DateTime.Now;
                        }
                    }
                }
                catch
                {
                    // Any failure during send or parse recycles the channel so the next tick
                    // starts on a fresh one.
                    try
                    {
                        CloseChannel();
                        OpenChannel();
                    }
                    catch { }
                }
            }
        }
        /// <summary>
        /// Shared between checkers. CurrentCount counts checkers that found their own condition
        /// met, and MaxCount is the threshold compared against it.
        /// </summary>
        internal class LicenseCounters
        {
            internal int MaxCount;
            internal int CurrentCount;
        }
        /// <summary>
        /// One-shot check that marks the license expired when its timer fires; Counters must be
        /// assigned before the timer fires, since the constructor does not set it.
        /// </summary>
        internal class ExpiryWatcher
        {
            internal static ExpiryWatcher Instance;
            internal Timer Timer;
            bool HasCounted;
            LicenseLoader Policy;
            internal LicenseCounters Counters;
            Assembly Assembly;
            public ExpiryWatcher(LicenseLoader policy, Assembly assembly)
            {
                Assembly = assembly;
                Policy = policy;
            }
            public void Stop()
            {
                if (Timer != null)
                    Timer.Dispose();
                Instance = null;
            }
            /// <summary>
            /// Disposes its own timer first so the callback runs only once per timer.
            /// </summary>
            internal void OnTimerElapsed(object state)
            {
                try
                {
                    Timer.Dispose();
                }
                catch { }
                // HasCounted keeps this instance from adding more than 1 to the shared
                // CurrentCount.
                if(!HasCounted)
                {
                    Counters.CurrentCount++;
                    HasCounted = true;
                }

                try
                {
                    // With ValidateSignature, expiry needs CurrentCount >= MaxCount; example:
                    // MaxCount 3 and two other checkers already counted, this makes 3, and 3 <= 3
                    // expires. Without ValidateSignature, any count above 0 expires.
                    if ((Policy.ValidateSignature && Counters.MaxCount <= Counters.CurrentCount) || (!Policy.ValidateSignature && Counters.CurrentCount > 0))
                    {
                        if (Policy != null && Policy.ShowSplash)
                            LicenseService.Instance.Get().SetCommand(ServiceCommand.CommandCode.ExpiredWithSplash);
                        else
                            LicenseService.Instance.Get().SetCommand(ServiceCommand.CommandCode.Expired);
                        if (LicenseService.Instance.Get().GetRole() == ServiceStatus.Role.Host)
                            LicenseService.Instance.Get().NotifyClients(LicenseService.Instance.Get().GetCommand());
                        if (LicenseService.Instance.Get().GetRole() == ServiceStatus.Role.Client)
                            LicenseService.Instance.Get().NotifyHost(LicenseService.Instance.Get().GetCommand());
                        // The help path may schedule a forced shutdown, disable the main window
                        // and show ExitMessage. The shutdown timer is created before the message
                        // is shown, so its due time counts from before the message.
                        if (Policy.ShowHelpLinks)
                        {
                            if (IsRegistered)
                                ShutdownTimer.Timer = new Timer(new ShutdownTimer().Shutdown, null, ExpiryDays, 30000);
                            if (Policy.UseEncryption)
                            {
                                try { EnableWindow(Process.GetCurrentProcess().MainWindowHandle, false); }
                                catch { }
                            }
                            string message = Policy.ExitMessage;
                            ShowMessage(message);
                        }
                        // With UseEncryption the process is killed with exit code 1 right after
                        // any message; without it, only the command and notifications are issued.
                        if (Policy.UseEncryption)
                        {
                            try { TerminateProcess(GetCurrentProcess(), 1); }
                            catch { }
                        }
                    }
                }
                catch { }
            }
        }
        /// <summary>
        /// Holds the forced-shutdown timer in a static field so ShowMessage callers and the
        /// callback share it.
        /// </summary>
        class ShutdownTimer
        {
            internal static Timer Timer;
            internal void Shutdown(object state)
            {
                // Disposes the periodic timer before terminating so it does not keep firing every
                // 30 seconds if TerminateProcess fails.
                Timer.Dispose();
                try { TerminateProcess(GetCurrentProcess(), 1); }
                catch { }
            }
        }
        /// <summary>
        /// Timer-driven deadline check that keeps a high-water mark of the current time in
        /// State.IssueDate and persists it through SaveLicense.
        /// </summary>
        class UsageLimitChecker
        {
            internal static UsageLimitChecker Instance;
            internal Timer Timer;
            bool HasCounted;
            internal LicenseCounters Counters;
            LicenseLoader Policy;
            LicenseData State;
            byte[] Key = new byte[0];
            Type StateType;
            byte[] Iv = new byte[0];
            public UsageLimitChecker(LicenseLoader policy, LicenseData state, Type stateType, byte[] key, byte[] iv)
            {
                Policy = policy;
                State = state;
                StateType = stateType;
                Key = key;
                Iv = iv;
            }
            public void Stop()
            {
                if (Timer != null)
                    Timer.Dispose();
                Instance = null;
            }
            /// <summary>
            /// Runs under SyncRoot so it does not interleave with other checkers saving the same
            /// license state.
            /// </summary>
            internal void CheckUsage(object state)
            {
                bool lockTaken = false;
                Monitor.Enter(SyncRoot, ref lockTaken);
                try
                {
                    // IssueDate only moves forward. Example: NextCheckTime is noon and IssueDate
                    // already records 12:05; if the clock is set back to 11:00, IssueDate stays
                    // 12:05, so the test below still finds the deadline passed.
                    if (DateTime.Compare(DateTime.Now, State.IssueDate) >= 0)
                    {
                        State.IssueDate = DateTime.Now;
                        SaveLicense(ref State, StateType, true, null);
                    }
                    // The deadline counts as passed once the recorded high-water time reaches
                    // Policy.NextCheckTime.
                    if (State.IssueDate >= Policy.NextCheckTime)
                    {
                        if (!HasCounted)
                        {
                            Counters.CurrentCount++;
                            HasCounted = true;
                        }
                        if ((Policy.ValidateSignature && Counters.MaxCount <= Counters.CurrentCount) || (!Policy.ValidateSignature && Counters.CurrentCount > 0))
                        {
                            try
                            {
                                if (Policy != null && Policy.ShowSplash)
                                    LicenseService.Instance.Get().SetCommand(ServiceCommand.CommandCode.ExpiredWithSplash);
                                else
                                    LicenseService.Instance.Get().SetCommand(ServiceCommand.CommandCode.Expired);
                                if (LicenseService.Instance.Get().GetRole() == ServiceStatus.Role.Host)
                                    LicenseService.Instance.Get().NotifyClients(LicenseService.Instance.Get().GetCommand());
                                if (LicenseService.Instance.Get().GetRole() == ServiceStatus.Role.Client)
                                    LicenseService.Instance.Get().NotifyHost(LicenseService.Instance.Get().GetCommand());
                                // Stops further ticks once expiry has been declared, so the expiry
                                // steps run at most once per instance.
                                Timer.Dispose();
                                if (Policy.ReportErrors)
                                {
                                    string message = Policy.ExpiredMessage;
                                    // Fills placeholders in ExpiredMessage: LookupText19 becomes
                                    // the deadline and LookupText20 the current time, both in the
                                    // current culture's default format.
                                    message = message.Replace(LicensePaths.LookupText19, Policy.NextCheckTime.ToString());
                                    message = message.Replace(LicensePaths.LookupText20, DateTime.Now.ToString());
                                    if (Policy.UseEncryption)
                                    {
                                        if (IsRegistered)
                                            ShutdownTimer.Timer = new Timer(new ShutdownTimer().Shutdown, null, ExpiryDays, 30000);

                                        try { EnableWindow(Process.GetCurrentProcess().MainWindowHandle, false); }
                                        catch { }
                                    }
                                    ShowMessage(message);
                                }
                                if (Policy.UseEncryption)
                                {
                                    try { TerminateProcess(GetCurrentProcess(), 1); }
                                    catch { }
                                }
                            }
                            catch { }
                        }
                    }
                }
                finally
                {
                    if (lockTaken)
                        Monitor.Exit(SyncRoot);
                }
            }
        }
        /// <summary>
        /// Trial-day checker that adds elapsed whole days to State.UsedDays, persists them, and
        /// declares expiry once they exceed Policy.ExpiryWarningDays.
        /// </summary>
        internal class DateExpiryChecker
        {
            internal static DateExpiryChecker Instance;
            internal Timer Timer;
            LicenseLoader Policy;
            LicenseData State;
            internal LicenseCounters Counters;
            bool HasCounted;
            byte[] Key = new byte[0];
            Type StateType;
            byte[] Iv = new byte[0];
            public DateExpiryChecker(LicenseLoader policy, LicenseData state, Type stateType, byte[] key, byte[] iv)
            {
                Policy = policy;
                State = state;
                StateType = stateType;
                Key = key;
                Iv = iv;
            }
            public void Stop()
            {
                if (Timer != null)
                    Timer.Dispose();
                Instance = null;
            }
            /// <summary>
            /// Runs under SyncRoot because it updates and saves the same shared license state as
            /// the other checkers.
            /// </summary>
            internal void CheckDate(object state)
            {
                bool lockTaken = false;
                Monitor.Enter(SyncRoot, ref lockTaken);
                try
                {
                    int usedDays = State.UsedDays;
                    // Because usedDays was just read from State.UsedDays, this is true exactly
                    // when at least one whole day lies between now and LastRunDate, in either
                    // direction.
                    if (usedDays != State.UsedDays + Math.Abs(DateTime.Now.Subtract(State.LastRunDate).Days))
                    {
                        // Only forward time adds days. Example: LastRunDate at midnight and now 2
                        // days 15 hours later gives Days 2, so UsedDays grows by 2; if the clock
                        // went back, nothing is added.
                        if (DateTime.Now.CompareTo(State.LastRunDate) > 0)
                            State.UsedDays += Math.Abs(DateTime.Now.Subtract(State.LastRunDate).Days);
                        // LastRunDate is reset to today's midnight so later ticks count whole days
                        // from the start of today.
                        DateTime today = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                        State.LastRunDate = today;
                        // Publishes the new count through LicenseService before saving.
                        LicenseService.Instance.Get().SetUsedDays(State.UsedDays);
                        SaveLicense(ref State, StateType, true, null);
                    }
                    // Expiry starts strictly after the limit. Example: ExpiryWarningDays 30
                    // triggers on UsedDays 31, not 30.
                    if (State.UsedDays > Policy.ExpiryWarningDays)
                    {
                        if (!HasCounted)
                        {
                            Counters.CurrentCount++;
                            HasCounted = true;
                        }
                        if ((Policy.ValidateSignature && Counters.MaxCount <= Counters.CurrentCount) || (!Policy.ValidateSignature && Counters.CurrentCount > 0))
                        {
                            try
                            {
                                if (Policy != null && Policy.ShowSplash)
                                    LicenseService.Instance.Get().SetCommand(ServiceCommand.CommandCode.ExpiredWithSplash);
                                else
                                    LicenseService.Instance.Get().SetCommand(ServiceCommand.CommandCode.Expired);
                                if (LicenseService.Instance.Get().GetRole() == ServiceStatus.Role.Host)
                                    LicenseService.Instance.Get().NotifyClients(LicenseService.Instance.Get().GetCommand());
                                if (LicenseService.Instance.Get().GetRole() == ServiceStatus.Role.Client)
                                    LicenseService.Instance.Get().NotifyHost(LicenseService.Instance.Get().GetCommand());
                                Timer.Dispose();
                                if (Policy.CheckVirtualMachine)
                                {
                                    // Inside this branch UsedDays already exceeds
                                    // ExpiryWarningDays, so the difference is negative and clamps
                                    // to 0. Example: 30 - 32 = -2 becomes 0.
                                    int remainingDays = Policy.ExpiryWarningDays - State.UsedDays;
                                    if (remainingDays < 0)
                                        remainingDays = 0;

                                    string message = Policy.TrialMessage;
                                    // Fills TrialMessage placeholders: LookupText15 with days
                                    // used, LookupText17 with the day limit, and LookupText16 with
                                    // days remaining.
                                    message = message.Replace(LicensePaths.LookupText15, State.UsedDays.ToString());
                                    message = message.Replace(LicensePaths.LookupText17, Policy.ExpiryWarningDays.ToString());
                                    message = message.Replace(LicensePaths.LookupText16, remainingDays.ToString());
                                    if (Policy.UseEncryption)
                                    {
                                        if (IsRegistered)
                                            ShutdownTimer.Timer = new Timer(new ShutdownTimer().Shutdown, null, ExpiryDays, 30000);

                                        try { EnableWindow(Process.GetCurrentProcess().MainWindowHandle, false); }
                                        catch { }
                                    }
                                    ShowMessage(message);
                                }
                                if (Policy.UseEncryption)
                                {
                                    try { TerminateProcess(GetCurrentProcess(), 1); }
                                    catch { }
                                }
                            }
                            catch { }
                        }
                    }
                }
                finally
                {
                    if (lockTaken)
                        Monitor.Exit(SyncRoot);
                }
            }
        }
        partial class ExpiryTimerHolder
        {
            /// <summary>
            /// Holds the same policy, state and counter fields as the other checkers, with a static
            /// Instance and a Timer that Stop disposes.
            /// </summary>
            internal static ExpiryTimerHolder Instance;
            internal Timer Timer;
            LicenseLoader Policy;
            bool HasCounted;
            LicenseData State;
            byte[] Key = new byte[0];
            Type StateType;
            byte[] Iv = new byte[0];
            internal LicenseCounters Counters;
            public void Stop()
            {
                if (Timer != null)
                    Timer.Dispose();
                Instance = null;
            }
            /// <summary>
            /// Only stores its arguments. Counters and Timer stay unset until assigned from
            /// outside.
            /// </summary>
            public ExpiryTimerHolder(LicenseLoader policy, LicenseData state, Type stateType, byte[] key, byte[] iv)
            {
                Policy = policy;
                State = state;
                StateType = stateType;
                Key = key;
                Iv = iv;
            }
        }
    }
}
