using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Net;
using System.ServiceModel;
using System.Threading;

namespace Licensing
{
    internal partial class LicenseKeyProvider : LicenseProvider
    {
        internal partial class HeartbeatMonitor
        {
            internal static HeartbeatMonitor Instance;
            internal Timer Timer;
            ulong LicenseId;
            byte[] Payload;
            Guid SessionId;
            int TimeoutSeconds;
            string Endpoint;
            int Attempts;
            LicenseLoader Policy;
            DateTime LastSeen;

            /// <summary>
            /// Ends a network licence whose server has not answered in time, the way the other
            /// checkers end an expired one.
            /// </summary>
            internal static void HandleHeartbeatLost(LicenseLoader policy)
            {
                LicenseService.Instance.Get().SetCommand(ServiceCommand.CommandCode.HeartbeatLost);
                if (policy.ShowWarnings)
                {
                    if (policy.UseEncryption)
                    {
                        try { EnableWindow(Process.GetCurrentProcess().MainWindowHandle, false); }
                        catch { }
                    }
                    ShowMessage(policy.NetworkErrorMessage);
                }
                if (policy.UseEncryption)
                {
                    try { TerminateProcess(GetCurrentProcess(), 1); }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Posts a heartbeat to the licence server over HTTP and returns its reply.
        /// </summary>
        internal class HeartbeatClient
        {
            private readonly string endpoint;

            public HeartbeatClient(string endpoint)
            {
                this.endpoint = endpoint;
            }

            internal byte[] Send(byte[] request)
            {
                using (WebClient client = new WebClient())
                    return client.UploadData(endpoint, request);
            }
        }

        [ServiceContract]
        internal interface IHeartbeatService
        {
            [OperationContract]
            byte[] Heartbeat(byte[] request);
        }
    }
}
