// Stand-in for the licence server that network licences send their heartbeats to. It listens on
// loopback, on a port that the caller chooses, and refuses every heartbeat: it never sends a
// valid reply.
using System;
using System.Net;

namespace Licensing.Stubs
{
    public sealed class LicenseServerStub : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        public string Address { get; private set; }

        public LicenseServerStub(int port)
        {
            Address = string.Format("http://127.0.0.1:{0}/", port);
            listener.Prefixes.Add(Address);
            listener.Start();
            listener.BeginGetContext(Refuse, null);
        }

        private void Refuse(IAsyncResult result)
        {
            try
            {
                HttpListenerContext context = listener.EndGetContext(result);
                context.Response.StatusCode = (int)HttpStatusCode.Forbidden;
                context.Response.Close();
                listener.BeginGetContext(Refuse, null);
            }
            catch (ObjectDisposedException)
            {
            }
            catch (HttpListenerException)
            {
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
