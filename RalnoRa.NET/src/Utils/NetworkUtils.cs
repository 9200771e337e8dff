using System;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.IO;

namespace RalnoRa.Utils
{
    public static class NetworkUtils
    {
        private static DateTime _currentDate;
        private static DateTime _lastCheck;
        /// <summary>
        /// Network time (UTC), cached. It is refreshed when more than an hour has passed since the
        /// last read or the local day has changed. Every read resets _lastCheck, so frequent reads
        /// within the same day keep the cached value.
        /// </summary>
        public static DateTime CurrentDate
        {
            get
            {
                if (DateTime.Now.Subtract(_lastCheck).TotalHours > 1 || DateTime.Now.Date != _lastCheck.Date)
                {
                    _currentDate = GetUtcNetworkTime();
                }
                _lastCheck = DateTime.Now;
                return _currentDate;
            }
        }

        /// <summary>
        /// Queries the servers in order with a 2 s send and receive timeout each. On any failure it
        /// tries the next one, and it falls back to DateTime.UtcNow. The servers are the application
        /// setting NtpServers (comma-separated) when it is set.
        /// </summary>
        public static DateTime GetUtcNetworkTime()
        {
            string[] ntpServerList = (System.Configuration.ConfigurationManager.AppSettings["NtpServers"] ?? "ntp02.oal.ul.pt,ntp04.oal.ul.pt,pool.ntp.org").Split(',');

            for (int serverIndex = 0; serverIndex < ntpServerList.Length; ++serverIndex)
            {
                try
                {
                    string ntpServer = ntpServerList[serverIndex];

                    byte[] ntpData = new byte[48];
                    // build the first byte of the message NTP header - binary: 00 011 011 or 0x1B => ToInt32:27
                    // ----- LeapVersionModeByte -----
                    // | 2-bits leap ind.  | 3-bits v.n.o. | 3-bits protocol mode |
                    // |         0	       |    0    1   1 |    0    1    1       |    binary
                    // |			  	   |     3     	   |          3           |    decimal (27)
                    ntpData[0] = 0x1B;

                    IPAddress[] addresses = Dns.GetHostEntry(ntpServer).AddressList;
                    IPEndPoint ipEndPoint = new IPEndPoint(addresses[0], 123);
                    Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp)
                    {
                        ReceiveTimeout = 2000,
                        SendTimeout = 2000,
                    };
                    socket.Connect(ipEndPoint);

                    socket.Send(ntpData);
                    socket.Receive(ntpData);
                    socket.Close();

                    // Byte 40 starts the server transmit timestamp: 32-bit seconds since 1900,
                    // then a 32-bit fraction, both big-endian.
                    const byte serverReplyTime = 40;

                    ulong intPart = BitConverter.ToUInt32(ntpData, serverReplyTime);
                    ulong fractPart = BitConverter.ToUInt32(ntpData, serverReplyTime + 4);

                    intPart = SwapEndianness(intPart);
                    fractPart = SwapEndianness(fractPart);

                    // The fraction is in units of 1/2^32 s. Example: fractPart 0x80000000 gives
                    // 500 ms.
                    var milliseconds = (intPart * 1000) + ((fractPart * 1000) / 0x100000000L);

                    //**UTC** time
                    var networkDateTime = (new DateTime(1900, 1, 1)).AddMilliseconds((long)milliseconds);
                    // A result before December 2011 counts as implausible and is replaced by local
                    // UTC.
                    if (networkDateTime < new DateTime(2011, 12, 1))
                    {
                        networkDateTime = DateTime.UtcNow;
                    }
                    return networkDateTime;
                }
                catch (Exception)
                {
                    continue;
                }
            }

            //If manages to find no network clock, just return UtcNow
            return DateTime.UtcNow;
        }

        /// <summary>
        /// Reverses the byte order of the low 32 bits, converting network (big-endian) order to the
        /// little-endian value that BitConverter produced.
        /// </summary>
        static uint SwapEndianness(ulong x)
        {
            return (uint)(((x & 0x000000ff) << 24) + ((x & 0x0000ff00) << 8) + ((x & 0x00ff0000) >> 8) + ((x & 0xff000000) >> 24));
        }

        static DateTime _lastInternetCheck = DateTime.MinValue;



        /// <summary>
        /// A success is cached for 60 seconds, and within that window the method returns true
        /// without a request. Failures are never cached.
        /// </summary>
        public static bool CheckForInternetConnection()
        {
            if (_lastInternetCheck > DateTime.MinValue)
            {
                if (DateTime.Now.Subtract(_lastInternetCheck).TotalSeconds < 60)
                {
                    return true;
                }
            }

            try
            {
                // The page asked is the application setting "InternetCheckUrl" when it is set.
                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(System.Configuration.ConfigurationManager.AppSettings["InternetCheckUrl"] ?? "http://www.google.com/");
                webRequest.Timeout = 2000; //2 seconds timeout - if there's no response by then, we are pitifuly failing and its better to continue execution as if internet could be failing.
                HttpWebResponse webResponse = (HttpWebResponse)webRequest.GetResponse();

                if (webResponse.StatusCode == HttpStatusCode.OK)
                {
                    webResponse.Close();
                    _lastInternetCheck = DateTime.Now;
                    return true;
                }
                else
                {
                    webResponse.Close();
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }


        /// <summary>
        /// Returns the current network interface's Mac address
        /// Returns null if the current network interface has no mac address available!
        /// </summary>
        /// <returns></returns>
        public static PhysicalAddress GetMACAddress()
        {
            //First find main local ip address list
            IPAddress localIP = null;
            try
            {
                using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.IP))
                {
                    socket.SendTimeout = 1000;
                    socket.ReceiveTimeout = 1000;
                    // Connecting a UDP socket sends no packet. It only makes the OS pick the
                    // outgoing interface, whose address is then read from LocalEndPoint.
                    socket.Connect("88.8.88.8", 80);
                    var endPoint = socket.LocalEndPoint as IPEndPoint;
                    if (endPoint != null)
                    {
                        localIP = endPoint.Address;
                    }
                }
            } catch(Exception e)
            {
                localIP = null;
                NetworkDebugLog.WriteLine(NetworkDebugLog.EntryType.FailedToFindIpUsingNetworkSearch, e.Message);
            }

            if (localIP == null)
            {
                return null;
            }

            NetworkInterface[] allInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            if (allInterfaces.Length == 0)
            {
                return null;
            }

            foreach (NetworkInterface currInterface in allInterfaces)
            {
                UnicastIPAddressInformationCollection interfaceAddresses = currInterface.GetIPProperties().UnicastAddresses;
                if (interfaceAddresses != null && interfaceAddresses.Count > 0)
                {
                    if (interfaceAddresses.Any(uni => uni.Address.Equals(localIP)))
                    {
                        return currInterface.GetPhysicalAddress();
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Fire and forget. Connection or write failures happen inside the task and are never seen
        /// by the caller.
        /// </summary>
        public static void SendTCPMessage(IPAddress address, int port, String messageText)
        {
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                TcpClient client = new TcpClient(address.ToString(), port);
                NetworkStream stream = client.GetStream();
                byte[] bytes = Encoding.UTF8.GetBytes(messageText);
                stream.Write(bytes, 0, bytes.Length);
                client.Close();
            });
        }
    }
}
