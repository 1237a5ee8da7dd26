using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Linq;

using Engine.MultiThreading;
using Engine.MultiThreading.WebScraper;
using Engine.MultiThreading.WebScraper.Override;
using Engine.MultiThreading.Common;
using Engine.MultiThreading.License;

namespace AppBootstrap
{
    [LicenseProvider(typeof(Licensing.LicenseKeyProvider))]
    internal static class Launcher
    {
        private static string titleWithVersion = null;
        public static string DefaultTag = "3.5.007";

        static Launcher()
        {
            System.ComponentModel.LicenseManager.Validate(typeof(Launcher));
        }

        public static string GetApplicationTitle() { return WebScraperEngine.ApplicationTitle; }

        public static string GetTitleWithVersion()
        {
            if (string.IsNullOrEmpty(titleWithVersion)) {
                Version version = Assembly.GetExecutingAssembly().GetName().Version;
                titleWithVersion = string.Format("{0} {1}", WebScraperEngine.ApplicationTitle, (version.Revision == 0 ? string.Format("v{0}.{1}", version.Major, version.Minor) : string.Format("v{0}", version.ToString())));
            }
            return titleWithVersion;
        }

        [STAThread]
        static void Main(string[] args)
        {
            MTLog.AppName = "WebScraper";
            MTLog.Init();
            WebScraperEngine.ApplicationName = MTLog.AppName;
            WebScraperEngine.ApplicationTitle = "Web Data Extractor Pro";
            WebScraperEngine.IsEnabledSafeButSlowMode = true;
            
            if ((EngineUtils.ExtractCmdArgument("register", args) != null) ||
                (EngineUtils.ExtractCmdArgument("custom", args) != null)) {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Web Data Extractor Pro UPDATE:");
                sb.AppendLine("");
                sb.AppendLine("The Web Data Extractor Pro is available not only as stand-alone desktop application to install and run on Windows, but also as an advanced custom application hosted on WDEPro data extraction servers that run on Linux:");
                appendLine(sb, "Custom", "The Custom Web Data Extractor Pro WEB application is ideal for on-demand data extraction from the Internet or your Intranet. It allows you to create your own special, personalized Web Data Extractor Pro interface with exactly the features and functions you need. Your Custom Web Data Extractor Pro Application can be used by both technical or complete non-technical users. Use it in your web browser anytime, anywhere, without software to install or scripts to write; just click and gather...");
                appendLine(sb, "Data Miner Unit", "A Data Miner Unit is a dedicated data extraction server, it is ideal for handling a dedicated data extraction company, with the ability to handle over 10.000.000 data extraction jobs per day, with unlimited processing power. A Data Miner Unit comes with one management web interface that it is not to be shared with the end users, it shall be used only for data extraction tasks; the factory / it shall use the normal desktop version for management, ease of use and extraction tasks...");
                appendLine(sb, "Mine Tower", "A Mine Tower is a dedicated data extraction server, it is ideal for handling small scale web data extractions and use-accessible web interfaces. A Data Miner Unit comes with multi-user web access, whereas complete mining towers, that represent a series of Data Miner Units are connected in one mining tower farm. In one Mining Tower Farm it is possible to add hundreds of Mining Towers...");
                sb.AppendLine("");
                sb.AppendLine("Thank you for shopping with an e-commerce web site that is powered by the high-performance and carefully crafted storefront.example! http://vendor-site.example/");
                MessageBox.Show(sb.ToString(), WebScraperEngine.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);

                return;
            }

            Engine.MultiThreading.EngineGlobal.Behaviour.UsesGZip = false;
            Engine.MultiThreading.EngineGlobal.Behaviour.UsesSaveSessionToFile = true;

            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(UncaughtApplicationKillerExceptionHandler);
            WebPageTask.IsDebug = (EngineUtils.ExtractCmdArgument("includedebugging", args) != null);
            if (EngineUtils.ExtractCmdArgument("includedebugging23", args) != null)
            {
                Engine.MultiThreading.EngineGlobal.Behaviour.UsesAdvancedVisualCustomDataEditor = true;
                Engine.MultiThreading.EngineGlobal.Behaviour.UsesUnderConstruction = true;
            }

            if (LicenseUtils.License.IsTrial == false)
            {
                LicenseUtils.License.IsExtractWebDataComTeamLicense = (LicenseUtils.License.ReadAdditonalLicenseInformation(true).Contains("(ExtractWebData.com Team Edition)") == true);
            }

            try
            {
                if (ExitIfLicenseExpired())
                {
                    return;
                }
                else
                {
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);

                    System.ComponentModel.LicenseManager.Validate(typeof(Launcher));
                    Application.Run(new WebScraper.MainForm(args));
                }
            }
            finally
            {
                MTLog.Close();
            }
        }

        private static void appendLine(StringBuilder sb, string edition, string description)
        {
                sb.AppendLine(string.Format("\r\n{0}Version:\r\n- {1}", edition, description));
        }

        internal static bool ExitIfLicenseExpired()
        {
            bool ret = false;
                if (LicenseUtils.License.IsExtractWebDataComTeamLicense == true) {
                    if (DateTime.Now > new DateTime(2012, 12, 31)) {
                        ret = true;
                        Application.Exit();
                    }
                }
                return ret;
        }

        private static void UncaughtApplicationKillerExceptionHandler(object sender, UnhandledExceptionEventArgs e)
        {
                MTLog.Message(string.Format("WebScraperEngine: {0}" + Environment.NewLine +
                              "Startup Path : " + Environment.NewLine +
                              "Exception: {1}" + Environment.NewLine +
                              "Terminating: {2}" + Environment.NewLine +
                              "Stack Trace : ",
                              WebScraperEngine.ApplicationName,
                              (e.ExceptionObject != null ? e.ExceptionObject.GetType().ToString() : ""),
                              e.IsTerminating));
                MTLog.Exception(e.ExceptionObject as Exception);
        }
    }
}
