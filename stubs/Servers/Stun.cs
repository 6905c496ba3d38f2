// Stand-in for the operator's STUN servers: answers binding requests on UDP with a binding success response
// that echoes the transaction id and carries the sender's address (XOR-MAPPED-ADDRESS).
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Stubs.Servers
{
    public class Stun : IDisposable
    {
        private readonly UdpClient udp;

        public int Port { get; }

        public Stun(int port)
        {
            udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, port));
            Port = ((IPEndPoint)udp.Client.LocalEndPoint).Port;
            Task.Run(Serve);
        }

        private async Task Serve()
        {
            while (true)
            {
                UdpReceiveResult request;
                try
                {
                    request = await udp.ReceiveAsync();
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                catch (SocketException)
                {
                    continue;
                }
                var r = request.Buffer;
                // Binding request with the magic cookie 21 12 A4 42.
                if (r.Length < 20 || r[0] != 0x00 || r[1] != 0x01 || r[4] != 0x21 || r[5] != 0x12 || r[6] != 0xA4 || r[7] != 0x42)
                {
                    continue;
                }
                var reply = new byte[32];
                reply[0] = 0x01;
                reply[1] = 0x01;
                reply[3] = 12;
                Array.Copy(r, 4, reply, 4, 16);
                // XOR-MAPPED-ADDRESS: type 0x0020, length 8, family IPv4, port and address xor'ed with the cookie.
                reply[21] = 0x20;
                reply[23] = 8;
                reply[25] = 0x01;
                var port = request.RemoteEndPoint.Port;
                reply[26] = (byte)((port >> 8) ^ 0x21);
                reply[27] = (byte)((port & 0xFF) ^ 0x12);
                var address = request.RemoteEndPoint.Address.MapToIPv4().GetAddressBytes();
                for (int i = 0; i < 4; i++)
                {
                    reply[28 + i] = (byte)(address[i] ^ r[4 + i]);
                }
                try
                {
                    await udp.SendAsync(reply, reply.Length, request.RemoteEndPoint);
                }
                catch (Exception)
                {
                }
            }
        }

        public void Dispose()
        {
            udp.Dispose();
        }
    }
}
