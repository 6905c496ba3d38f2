/*
 * Measures UDP packet loss to two STUN servers by sending a burst of binding requests to each and
 * counting the replies that come back. CalculatePacketLoss starts a run: Start sends 40 requests
 * per domain, records each random transaction id in transactionIds, and arms a one-shot 3-second
 * timer. IncomingUDPData marks matching ids as received on the receive callback thread.
 * FinishCalculation then computes a per-domain loss percentage and hands the instance's Guid to
 * the callback, either when every reply has arrived or when the timer fires. The socket and timer
 * are shared by every run of one instance.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Timers;
using Lib.Common.Settings;

namespace Lib.Common.Galvorio
{
    public class StunCheck
    {
        /// <summary>
        /// Requests sent to each domain per run; with two domains a run expects 80 replies before
        /// it can finish early.
        /// </summary>
        private Int32 TOTAL_PACKETS_TO_SEND = 40;
        /// <summary>
        /// Local bind address; EndReceive overwrites it with the sender of each datagram, and it is
        /// passed back into the next BeginReceive.
        /// </summary>
        private IPEndPoint endPoint;
        private UdpClient client;
        private RNGCryptoServiceProvider rngCsp;
        private Timer busyTimer;
        /// <summary>
        /// Maps the uppercase hex form of each sent transaction id to its packet record; Start
        /// replaces it with a fresh table for every run.
        /// </summary>
        private ConcurrentDictionary<string, StunPacket> transactionIds;
        private Action<Guid> callback;
        /// <summary>
        /// Replies matched in the current run; compared with TOTAL_PACKETS_TO_SEND times the domain
        /// count to end a run before the timer.
        /// </summary>
        private int packetsReceived = 0;
        /// <summary>
        /// Set by the first FinishCalculation of a run and cleared by Start; later calls in the
        /// same run do nothing.
        /// </summary>
        private bool calculating = false;
        private IpVersion ipVersion;
        private List<string> domainsToCheck;
        private IGalvorioSDK galvorioSDK;


        public Guid Guid { private set; get; }
        /// <summary>
        /// Loss percentage from 0 to 100 from the latest finished run; 100 when no domain answered.
        /// </summary>
        public Int32 Packetloss { private set; get; }
        public DateTime StartedAt { private set; get; }
        public Int32 Runs { private set; get; }

        public StunCheck()
        {
            galvorioSDK = IoC.Current.Resolve<IGalvorioSDK>();
            // Only a purely IPv6 result binds to IPv6Any; IPv4, IPv4and6 and None all bind to IPv4
            // Any. Port 0 lets the system pick a free port.
            ipVersion = GetCurrentIpVersion();

            if (ipVersion == IpVersion.IPv6)
                endPoint = new IPEndPoint(IPAddress.IPv6Any, 0);
            else
                endPoint = new IPEndPoint(IPAddress.Any, 0);

            domainsToCheck = new List<string>();

            // Must run before the two Add calls, since it may replace the Constants values they
            // read.
            LoadStunServerAddresses();

            domainsToCheck.Add(Constants.STUNServerSite1);
            domainsToCheck.Add(Constants.STUNServerSite2);

            client = new UdpClient(endPoint);
            // Receiving starts here, before any run, and IncomingUDPData re-arms itself after
            // every datagram.
            client.BeginReceive(IncomingUDPData, endPoint);

            rngCsp = new RNGCryptoServiceProvider();

            // AutoReset is false, so the timer fires once after each Start and FinishCalculation
            // then works with whatever replies have arrived.
            busyTimer = new Timer(3000);
            busyTimer.Elapsed += new ElapsedEventHandler(BusyTimer_Elapsed);
            busyTimer.AutoReset = false;

            Guid = Guid.NewGuid();
            Runs = 0;
        }

        /// <summary>
        /// Reads the STUNServerSite1 & site2 parameters from the Galvorio DM
        /// </summary>
        private void LoadStunServerAddresses()
        {
            try {
                string dmvalue = galvorioSDK.GetDMParameter(Constants.DM_COMMON_SPNUMBERLISTURL);
                // Expects a semicolon-separated value such as "a;b": the first entry becomes site
                // 1, the second site 2, and any further entries are ignored. With a single entry
                // sites[1] throws before either constant is assigned, and a null value throws at
                // Trim, so in both cases the existing Constants stay as they are.
                string[] sites = dmvalue.Trim().Split(';');
                Logger.Writeline("Received " + sites.Length + " SBC urls");
                Logger.Writeline("Primary: " + sites[0]);
                Logger.Writeline("Secondary: " + sites[1]);
                Constants.STUNServerSite1 = sites[0];
                Constants.STUNServerSite2 = sites[1];
            } catch (Exception) 
            {
                    // Just use defaults from Constants
            }
        }

        void BusyTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            FinishCalculation();
        }

        void IncomingUDPData(IAsyncResult ar)
        {
            try
            {
                var receiveBytes = client.EndReceive(ar, ref endPoint);
                byte[] transactionId = new byte[12];
            
                // Bytes 8 to 19 of the reply hold the 12-byte transaction id, the same offset at
                // which SendStunPacket placed it after the 8-byte header prefix.
                System.Buffer.BlockCopy(receiveBytes, 8, transactionId, 0, transactionId.Length);

                string transactionIdHex = ByteArrayToString(transactionId);

                // Datagrams with unknown ids, from an earlier run or another sender, are ignored;
                // one shorter than 20 bytes makes BlockCopy throw and is dropped by the catch.
                if (transactionIds.ContainsKey(transactionIdHex))
                {
                    packetsReceived++;
                    transactionIds[transactionIdHex].Received = true;
                }
            }
            catch (Exception)
            {

            }
            // Re-armed outside the try so a malformed datagram does not stop the receive loop.
            client.BeginReceive(IncomingUDPData, endPoint);

            // Ends the run as soon as every sent request is answered, e.g. 40 × 2 = 80 replies,
            // instead of waiting for the timer.
            if (packetsReceived == TOTAL_PACKETS_TO_SEND * domainsToCheck.Count) {
                FinishCalculation();
            }
        }

        private void FinishCalculation() {

            // The last reply and the timer may both get here; the lock lets only one calculate.
            lock (busyTimer)
            if (!calculating)
            {
                // Starts at 100 so it stays 100 when every domain lost every packet.
                Packetloss = 100;
                calculating = true;

                // Stops the timer when the run ended because all replies arrived, so it does not
                // fire later for this run.
                if (busyTimer != null && busyTimer.Enabled)
                    busyTimer.Stop();

                Dictionary<string, int> received = new Dictionary<string, int>();
                Dictionary<string, int> lost = new Dictionary<string, int>();
                Dictionary<string, int> loss = new Dictionary<string, int>();

                foreach (string domain in domainsToCheck)
                {
                    received[domain] = 0;
                    lost[domain] = 0;
                }

                // Each record counts toward its own domain, so received plus lost equals the
                // number of ids recorded for that domain.
                foreach (string transactionId in transactionIds.Keys)
                {
                    StunPacket val = transactionIds[transactionId];
                    if (val.Received == true)
                    {
                        received[val.Domain]++;
                    }
                    else
                    {
                        lost[val.Domain]++;
                    }
                }

                foreach (string domain in domainsToCheck)
                {
                    // Loss is 100 minus the received share, truncated by the Int32 cast: 33 of 40
                    // received gives 100 − 82.5 = 17.5, stored as 17. A domain with no records
                    // counts as 100.
                    if ((received[domain] + lost[domain]) > 0)
                        loss[domain] = (Int32)(100 - (received[domain] / (Double)((received[domain] + lost[domain]))) * 100);
                    else
                        loss[domain] = 100;
                    Logger.Writeline("Packetloss to " + domain + " is " + loss[domain]);
                }

                // Takes the first entry in loss whose value is not 100, so an unreachable first
                // server does not hide a working second one; if both are 100, Packetloss keeps
                // 100.
                foreach (KeyValuePair<string, int> entry in loss)
                {
                    if (entry.Value != 100)
                    {
                        Packetloss = entry.Value;
                        break;
                    }
                }
                Logger.Writeline("Packetloss is " + Packetloss);

                // Runs under the lock on the timer or receive thread and passes only the Guid; the
                // result itself is read from Packetloss.
                callback(Guid);
            }
        }

        private string SendStunPacket(string domain)
        {
            // 20-byte STUN binding request: message type, a zero body length and the fixed magic
            // cookie, followed by 12 random transaction-id bytes.
            byte[] packet = new byte[]
            {
                0x00, 0x01, // Request Binding
                0x00, 0x00, // Message length (0 for binding)
                0x21, 0x12, 0xA4, 0x42 // Magic cookie
            };


            byte[] transactionId = new byte[12];
            rngCsp.GetBytes(transactionId);

            byte[] completePacket = new byte[packet.Length + transactionId.Length];


            System.Buffer.BlockCopy(packet, 0, completePacket, 0, packet.Length);
            System.Buffer.BlockCopy(transactionId, 0, completePacket, packet.Length, transactionId.Length);

            string transactionIdHex = ByteArrayToString(transactionId);

            try
            {
                // Sends only to the first resolved address whose family matches the socket. If
                // resolution fails or no address matches, nothing is sent but the id is still
                // returned and recorded, so it counts as lost.
                foreach (IPAddress ip4 in Dns.GetHostAddresses(domain))
                {
                    if (ip4.AddressFamily == client.Client.AddressFamily)
                    {
                        IPEndPoint serverEndpoint = new IPEndPoint(ip4, Constants.STUNServerPort);
                        client.Send(completePacket, completePacket.Length, serverEndpoint);
                        break;
                    }
                }
            }
            catch (Exception)
            {

            }
            return transactionIdHex;
        }

        private string ByteArrayToString(byte[] ba)
        {
            // Uppercase hex without separators, e.g. {0x0A, 0xFF} becomes "0AFF"; sending and
            // receiving both use it, so the keys match.
            return BitConverter.ToString(ba).Replace("-", "");
        }

        public void CalculatePacketLoss(Action<Guid> callback) {
            this.callback = callback;
            Runs++;
            Start();
        }

        private void Start()
        {
            StartedAt = System.DateTime.Now;
            calculating = false;

            // While the previous run's timer is still active, no packets are sent and the table is
            // kept; only StartedAt and the calculating flag are reset.
            if (!busyTimer.Enabled)
            {
                transactionIds = new ConcurrentDictionary<string, StunPacket>();
                packetsReceived = 0;
                busyTimer.Start();

                for (int j = 0 ; j < domainsToCheck.Count ; j++) {
                    String url = domainsToCheck[j];
                    for (int i = 0; i < TOTAL_PACKETS_TO_SEND; i++)
                    {
                        // The id returned by SendStunPacket keys a record that stays marked not
                        // received until a matching reply arrives.
                        transactionIds.TryAdd(SendStunPacket(url), new StunPacket() { Domain = url, Received = false });
                    }                    
                }
            }
        }



        public enum IpVersion
        {
            None = 0,
            IPv4 = 0x1,
            IPv6 = 0x2,
            IPv4and6 = IPv4 | IPv6
        }

        public IpVersion GetCurrentIpVersion()
        {
            IpVersion result = IpVersion.None;

            try
            {
                var addresses = IoC.Current.Resolve<IConnectionManager>().GetNetworkAddresses();

                if (addresses != null && addresses.Any())
                {
                    foreach (var address in addresses)
                    {
                        if (address.AddressFamily == AddressFamily.InterNetwork)
                        {
                            // Flags accumulate over all addresses, so one IPv4 and one IPv6
                            // address give IPv4and6; other families are skipped, and an empty or
                            // null list gives None.
                            result |= IpVersion.IPv4;
                        }
                        else if (address.AddressFamily == AddressFamily.InterNetworkV6)
                        {
                            result |= IpVersion.IPv6;
                        }
                    }
                }
                Logger.Writeline("Detected " + result + " network");
                return result;
            }
            catch
            {
                // Any failure while querying the connection manager reports None, which the
                // constructor binds like IPv4.
                return IpVersion.None;
            }
        }

        /// <summary>
        /// One record per sent request: the domain it went to and whether its reply has arrived.
        /// </summary>
        public class StunPacket
        {
            public string Domain { get; set; }
            public bool Received { get; set; }

        }
    }
}
