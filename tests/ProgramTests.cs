using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using AppBootstrap;
using Engine.MultiThreading;
using Engine.MultiThreading.Common;
using Engine.MultiThreading.License;
using Engine.MultiThreading.WebScraper.Override;
using Licensing;
using Licensing.Stubs;
using WebScraper;
using Xunit;
using Code = Licensing.LicenseKeyProvider.ServiceCommand.CommandCode;
using Provider = Licensing.LicenseKeyProvider;

namespace Tests
{
    public class ProgramTests
    {
        private static readonly string programFolder = Path.GetDirectoryName(typeof(Launcher).Assembly.Location);

        static ProgramTests()
        {
            // The copy of the licence service that this process starts keeps off the program's port.
            Provider.LicenseService.Port = FreePort();
        }

        private static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// A policy that neither shows a message nor ends this process.
        /// </summary>
        private static Provider.LicenseLoader QuietPolicy()
        {
            return new Provider.LicenseLoader { ShowHelpLinks = false, CheckVirtualMachine = false, ShowWarnings = false, UseEncryption = false };
        }

        private static Code Command
        {
            get { return Provider.LicenseService.Instance.Get().GetCommand(); }
            set { Provider.LicenseService.Instance.Get().SetCommand(value); }
        }

        private static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
                Thread.Sleep(100);
        }

        private static string Run(string file, string arguments)
        {
            using (Process process = Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output.Trim();
            }
        }

        /// <summary>
        /// Runs Launcher.Main as the program does, hands its main window to the action on the
        /// window's thread, then closes the window and waits for Main to return.
        /// </summary>
        private static void RunMain(string[] args, Action<MainForm> action)
        {
            Exception error = null;
            Thread thread = new Thread(() =>
            {
                try { typeof(Launcher).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { args }); }
                catch (Exception ex) { error = ex; }
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            MainForm form = null;
            WaitFor(() => (form = Application.OpenForms.OfType<MainForm>().FirstOrDefault()) != null && form.IsHandleCreated);
            Assert.NotNull(form);
            form.Invoke(new Action(() =>
            {
                try { action(form); }
                finally { form.Close(); }
            }));
            Assert.True(thread.Join(10000));
            Assert.Null(error);
        }

        [Fact]
        public void RegisterShowsTheEditionsAndEndsWithoutTheMainWindow()
        {
            using (Process program = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(programFolder, "WebScraper.exe") + "\" /register") { UseShellExecute = false }))
            {
                string box = "";
                WaitFor(() => (box = Run("xdotool", "search --name \"^Web Data Extractor Pro$\"")).Length > 0);
                Assert.NotEqual("", box);
                Run("xdotool", "key --window " + box.Split('\n')[0] + " Return");
                Assert.True(program.WaitForExit(20000));
                Assert.Equal(0, program.ExitCode);
            }
        }

        [Fact]
        public void PlainStartRunsTheTrialAndOpensTheMainWindowWhereItWasClosed()
        {
            RunMain(new string[0], form =>
            {
                Assert.Equal("Web Data Extractor Pro v3.5", form.Text);
                form.Location = new Point(130, 90);
                form.Size = new Size(640, 480);
            });
            Assert.True(LicenseUtils.License.IsTrial);
            Assert.Equal("", LicenseUtils.License.ReadAdditonalLicenseInformation(true));
            Provider.LicenseData stored = null;
            Provider.LoadFromRegistry(ref stored, null, Provider.LastBuiltKey);
            Assert.NotNull(stored);

            WebScraper.Properties.Settings.Default.Reload();
            RunMain(new string[0], form =>
            {
                Assert.Equal(new Point(130, 90), form.Location);
                Assert.Equal(new Size(640, 480), form.Size);
            });
        }

        [Fact]
        public void DebuggingSwitchesAreSet()
        {
            RunMain(new[] { "/includedebugging", "-IncludeDebugging23" }, form => { });
            Assert.True(WebPageTask.IsDebug);
            Assert.True(EngineGlobal.Behaviour.UsesAdvancedVisualCustomDataEditor);
            Assert.True(EngineGlobal.Behaviour.UsesUnderConstruction);
            Assert.False(EngineGlobal.Behaviour.UsesGZip);
            Assert.True(EngineGlobal.Behaviour.UsesSaveSessionToFile);
        }

        [Fact]
        public void UnhandledExceptionIsLoggedWithItsTypeAndStackTrace()
        {
            Exception thrown;
            try { throw new InvalidOperationException("lost the page"); }
            catch (Exception ex) { thrown = ex; }
            MTLog.AppName = "WebScraper";
            MTLog.Init();
            typeof(Launcher).GetMethod("UncaughtApplicationKillerExceptionHandler", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { null, new UnhandledExceptionEventArgs(thrown, true) });
            MTLog.Close();
            string log = File.ReadAllText(MTLog.FileName);
            Assert.Contains("Exception: System.InvalidOperationException", log);
            Assert.Contains("System.InvalidOperationException: lost the page", log);
            Assert.Contains("UnhandledExceptionIsLoggedWithItsTypeAndStackTrace", log);
        }

        [Fact]
        public void TeamLicenseEndsTheStart()
        {
            Assert.False(Launcher.ExitIfLicenseExpired());
            LicenseUtils.License.IsExtractWebDataComTeamLicense = true;
            try
            {
                Assert.True(Launcher.ExitIfLicenseExpired());
            }
            finally
            {
                LicenseUtils.License.IsExtractWebDataComTeamLicense = false;
            }
        }

        private static Code CheckTrialDays(int usedDays, Provider.LicenseLoader policy, int maxCount)
        {
            Command = Code.None;
            Provider.LicenseData state = new Provider.LicenseData { UsedDays = usedDays };
            Provider.DateExpiryChecker checker = new Provider.DateExpiryChecker(policy, state, typeof(Launcher), Provider.KeyMaterial, Provider.IvMaterial);
            checker.Counters = new Provider.LicenseCounters { MaxCount = maxCount };
            checker.Timer = new System.Threading.Timer(s => { });
            checker.CheckDate(null);
            return Command;
        }

        [Fact]
        public void TrialExpiresOncePastTheLimit()
        {
            Provider.LicenseLoader policy = QuietPolicy();
            Assert.Equal(Code.None, CheckTrialDays(policy.ExpiryWarningDays, policy, 1));
            Assert.Equal(Code.Expired, CheckTrialDays(policy.ExpiryWarningDays + 1, policy, 1));
            policy.ShowSplash = true;
            Assert.Equal(Code.ExpiredWithSplash, CheckTrialDays(policy.ExpiryWarningDays + 1, policy, 1));
        }

        [Fact]
        public void DateExpiryCountsTheDaysSinceTheLastRun()
        {
            Provider.LicenseLoader policy = QuietPolicy();
            Provider.LicenseData state = new Provider.LicenseData { UsedDays = 5, LastRunDate = DateTime.Today.AddDays(-3) };
            Provider.DateExpiryChecker checker = new Provider.DateExpiryChecker(policy, state, typeof(Launcher), Provider.KeyMaterial, Provider.IvMaterial);
            checker.Counters = new Provider.LicenseCounters { MaxCount = 1 };
            checker.CheckDate(null);
            Assert.Equal(8, state.UsedDays);
            Assert.Equal(DateTime.Today, state.LastRunDate);

            state.LastRunDate = DateTime.Today.AddDays(4);
            checker.CheckDate(null);
            Assert.Equal(8, state.UsedDays);
            Assert.Equal(DateTime.Today, state.LastRunDate);
        }

        [Fact]
        public void ExpiryWaitsForTheCountersOnlyWithValidateSignature()
        {
            foreach (bool validateSignature in new[] { true, false })
            {
                Command = Code.None;
                Provider.LicenseLoader policy = QuietPolicy();
                policy.ValidateSignature = validateSignature;
                Provider.LicenseCounters counters = new Provider.LicenseCounters { MaxCount = 2 };
                new Provider.ExpiryWatcher(policy, typeof(Launcher).Assembly) { Counters = counters }.OnTimerElapsed(null);
                Assert.Equal(validateSignature ? Code.None : Code.Expired, Command);
                new Provider.ExpiryWatcher(policy, typeof(Launcher).Assembly) { Counters = counters }.OnTimerElapsed(null);
                Assert.Equal(Code.Expired, Command);
            }
        }

        private static void ResetCheck()
        {
            typeof(Provider).GetField("IsValidated", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        }

        [Fact]
        public void LicenseFileSignedWithAnotherKeyIsRefused()
        {
            Provider.LicenseData license = new Provider.LicenseData { ProductName = "Team", UserCount = 0 };
            byte[] body = Encoding.Unicode.GetBytes(license.SerializeEncrypted(Provider.KeyMaterial, Provider.IvMaterial));
            byte[] signature;
            using (RSACryptoServiceProvider key = new RSACryptoServiceProvider(2048))
                signature = key.SignData(body, new SHA1CryptoServiceProvider());
            MemoryStream file = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(file);
            writer.Write(signature.Length);
            writer.Write(signature);
            writer.Write(body);
            string path = Provider.BuildErrorMessage(Provider.LicensePaths.LookupText02);
            File.WriteAllBytes(path, file.ToArray());
            try
            {
                Assert.False(new Provider.LicenseLoader().VerifyChecksum(file.ToArray()));
                ResetCheck();
                Assert.Equal(Provider.LastBuiltKey, new Provider().CheckLicense(null, typeof(Launcher), null, false, false, false, false, "", "", null, false, false, false).LicenseKey);
                Assert.True(LicenseUtils.License.IsTrial);
                Assert.Null(Provider.RegisteredLicense);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ASecondCheckStartsNothingAgain()
        {
            ResetCheck();
            Provider provider = new Provider();
            provider.CheckLicense(null, typeof(Launcher), null, false, false, false, false, "", "", null, false, false, false);
            Provider.DateExpiryChecker checker = Provider.DateExpiryChecker.Instance;
            Assert.Equal(2, checker.Counters.MaxCount);
            provider.CheckLicense(null, typeof(Launcher), null, false, false, false, false, "", "", null, false, false, false);
            Assert.Same(checker, Provider.DateExpiryChecker.Instance);
        }

        [Fact]
        public void HeartbeatAgainstTheRefusingServerLapses()
        {
            Command = Code.None;
            using (LicenseServerStub server = new LicenseServerStub(FreePort()))
            {
                Provider.HeartbeatMonitor monitor = new Provider.HeartbeatMonitor(7, new byte[4], Guid.NewGuid(), 1, server.Address, 5, QuietPolicy());
                monitor.CheckHeartbeat(null);
                Assert.Equal(Code.None, Command);
                Thread.Sleep(1200);
                monitor.CheckHeartbeat(null);
                Assert.Equal(Code.HeartbeatLost, Command);
            }
        }

        [Fact]
        public void TwoCopiesAreHostAndClientAndPassCommands()
        {
            Provider.LicenseService.Port = FreePort();
            Provider.LicenseService first = new Provider.LicenseService { Policy = QuietPolicy() };
            Provider.LicenseService second = new Provider.LicenseService { Policy = QuietPolicy() };
            try
            {
                first.NotifyLicenseChecked();
                second.NotifyLicenseChecked();
                Assert.Equal(Provider.ServiceStatus.Role.Host, first.Get().GetRole());
                Assert.Equal(Provider.ServiceStatus.Role.Client, second.Get().GetRole());
                second.Get().NotifyHost(Code.Expired);
                WaitFor(() => first.Get().GetCommand() == Code.Expired);
                Assert.Equal(Code.Expired, first.Get().GetCommand());
                first.Get().NotifyClients(Code.HeartbeatLost);
                WaitFor(() => second.Get().GetCommand() == Code.HeartbeatLost);
                Assert.Equal(Code.HeartbeatLost, second.Get().GetCommand());
            }
            finally
            {
                first.Release();
                second.Release();
            }
        }

        [Fact]
        public void ExtractCmdArgumentReadsEachForm()
        {
            string[] args = { "/register", "-CUSTOM:acme", "/level=3", "-includedebugging23" };
            Assert.Equal("", EngineUtils.ExtractCmdArgument("register", args));
            Assert.Equal("acme", EngineUtils.ExtractCmdArgument("custom", args));
            Assert.Equal("3", EngineUtils.ExtractCmdArgument("level", args));
            Assert.Null(EngineUtils.ExtractCmdArgument("includedebugging", args));
            Assert.Null(EngineUtils.ExtractCmdArgument("missing", args));
            Assert.Null(EngineUtils.ExtractCmdArgument("register", new[] { "register" }));
        }

        [Fact]
        public void BytesEqualComparesTheGivenRanges()
        {
            byte[] a = { 1, 2, 3, 4 };
            byte[] b = { 9, 2, 3, 4 };
            Assert.True(Provider.BytesEqual(a, b, 1, 1, 3));
            Assert.False(Provider.BytesEqual(a, b, 0, 0, 2));
            Assert.True(Provider.BytesEqual(a, b, 2, 2, 0));
            Assert.False(Provider.BytesEqual(a, b, 2, 2, 3));
        }
    }
}
