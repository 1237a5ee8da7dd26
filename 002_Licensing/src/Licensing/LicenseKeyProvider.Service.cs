using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Licensing
{
    internal partial class LicenseKeyProvider : LicenseProvider
    {
        /// <summary>
        /// Links the copies of the program that run on this machine over loopback: once the check
        /// is done, the first copy listens and is the host, a later copy connects as a client.
        /// </summary>
        internal class LicenseService
        {
            internal static LicenseService Instance = new LicenseService();
            /// <summary>
            /// The loopback port that the copies meet on.
            /// </summary>
            internal static int Port = 48917;
            internal bool LicenseRequested;
            /// <summary>
            /// Says whether a command from the other side is shown and ends this copy.
            /// </summary>
            internal LicenseLoader Policy = new LicenseLoader();
            private readonly ServiceStatus status = new ServiceStatus();
            private TcpListener listener;
            private TcpClient connection;

            internal ServiceStatus Get()
            {
                return status;
            }

            internal void NotifyLicenseChecked()
            {
                if (status.GetRole() != ServiceStatus.Role.None)
                    return;
                try
                {
                    listener = new TcpListener(IPAddress.Loopback, Port);
                    listener.Start();
                    status.SetRole(ServiceStatus.Role.Host);
                    new Thread(AcceptClients) { IsBackground = true }.Start();
                }
                catch (SocketException)
                {
                    listener = null;
                    try
                    {
                        connection = new TcpClient();
                        connection.Connect(IPAddress.Loopback, Port);
                        status.SetRole(ServiceStatus.Role.Client);
                        Link(connection.GetStream());
                    }
                    catch (SocketException)
                    {
                        connection.Close();
                        connection = null;
                    }
                }
            }

            private void AcceptClients()
            {
                try
                {
                    while (true)
                        Link(listener.AcceptTcpClient().GetStream());
                }
                catch
                {
                }
            }

            private void Link(NetworkStream peer)
            {
                status.AddPeer(peer);
                new Thread(() => ReadCommands(peer)) { IsBackground = true }.Start();
            }

            private void ReadCommands(NetworkStream peer)
            {
                try
                {
                    int code;
                    while ((code = peer.ReadByte()) >= 0)
                        Receive((ServiceCommand.CommandCode)code);
                }
                catch
                {
                }
                status.RemovePeer(peer);
            }

            private void Receive(ServiceCommand.CommandCode code)
            {
                if (code != ServiceCommand.CommandCode.Expired && code != ServiceCommand.CommandCode.ExpiredWithSplash && code != ServiceCommand.CommandCode.HeartbeatLost)
                    return;
                status.SetCommand(code);
                if (Policy.ShowHelpLinks)
                    ShowMessage(Policy.ExitMessage);
                if (Policy.UseEncryption)
                {
                    try { TerminateProcess(GetCurrentProcess(), 1); }
                    catch { }
                }
            }

            internal void Release()
            {
                if (listener != null)
                    listener.Stop();
                if (connection != null)
                    connection.Close();
                listener = null;
                connection = null;
                status.CloseAll();
                status.SetRole(ServiceStatus.Role.None);
            }
        }

        internal class ServiceStatus
        {
            internal enum Role { None, Host, Client }

            private Role role = Role.None;
            private ServiceCommand.CommandCode command = ServiceCommand.CommandCode.None;
            private int usedDays;
            private readonly List<NetworkStream> peers = new List<NetworkStream>();

            internal Role GetRole()
            {
                return role;
            }

            internal void SetRole(Role value)
            {
                role = value;
            }

            internal void SetCommand(ServiceCommand.CommandCode value)
            {
                command = value;
            }

            internal ServiceCommand.CommandCode GetCommand()
            {
                return command;
            }

            internal void SetUsedDays(int value)
            {
                usedDays = value;
            }

            internal void NotifyClients(ServiceCommand.CommandCode code)
            {
                Send(code);
            }

            internal void NotifyHost(ServiceCommand.CommandCode code)
            {
                Send(code);
            }

            /// <summary>
            /// Sends the code to the other side: a host's clients, or a client's host.
            /// </summary>
            private void Send(ServiceCommand.CommandCode code)
            {
                lock (peers)
                    foreach (NetworkStream peer in peers)
                    {
                        try { peer.WriteByte((byte)code); }
                        catch { }
                    }
            }

            internal void AddPeer(NetworkStream peer)
            {
                lock (peers)
                    peers.Add(peer);
            }

            internal void RemovePeer(NetworkStream peer)
            {
                lock (peers)
                    peers.Remove(peer);
            }

            internal void CloseAll()
            {
                lock (peers)
                {
                    foreach (NetworkStream peer in peers)
                        peer.Close();
                    peers.Clear();
                }
            }
        }

        internal class ServiceCommand
        {
            internal enum CommandCode { None, HeartbeatLost, Expired, ExpiredWithSplash }
        }
    }
}
