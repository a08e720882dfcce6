// Stand-in for the NTP pool servers the game asks for the time: an SNTP server on 127.0.0.1 answering from this
// machine's clock.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Backend
{
    public sealed class NtpServer : IDisposable
    {
        private readonly UdpClient _udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        private readonly Thread _thread;

        public int Port { get { return ((IPEndPoint)_udp.Client.LocalEndPoint).Port; } }

        public NtpServer()
        {
            _thread = new Thread(Serve) { IsBackground = true };
            _thread.Start();
        }

        private void Serve()
        {
            try
            {
                while (true)
                {
                    var from = new IPEndPoint(IPAddress.Any, 0);
                    byte[] request = _udp.Receive(ref from);
                    if (request.Length < 48) continue;
                    // Only the transmit timestamp is filled in this stub; a real SNTP server also
                    // copies the request's transmit time into the originate field, which stays
                    // zero here.
                    var answer = new byte[48];
                    answer[0] = 0x1C; // no leap warning, version 3, server mode
                    answer[1] = 1;
                    TimeSpan since1900 = DateTime.UtcNow - new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                    ulong seconds = (ulong)since1900.TotalSeconds;
                    ulong fraction = (ulong)((since1900.TotalSeconds - seconds) * 0x100000000L);
                    for (int i = 0; i < 4; i++)
                    {
                        answer[40 + i] = (byte)(seconds >> (24 - 8 * i));
                        answer[44 + i] = (byte)(fraction >> (24 - 8 * i));
                    }
                    _udp.Send(answer, answer.Length, from);
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        public void Dispose()
        {
            _udp.Dispose();
        }
    }
}
