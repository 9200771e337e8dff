/*
 * Keeps the process's list of known peer sync servers and supplies the network facts used to find
 * and vet them. The nested Connection class guards that list with ListLock, which it shares with
 * the outer class. It adds entries from discovery messages or IP strings and removes them after
 * consulting the saved active-listener config. Outer methods work out the local IPv4 address
 * (cached in lanIp), its subnet mask and broadcast address, build candidate neighbours on the same
 * first three octets and ping them in parallel. MakeSelfIdentifier builds and caches this
 * process's own identifier, which ValidateServer and IsTerminalClone compare incoming identifiers
 * against; the remaining helpers read keys from raw message text, check port use and send a reload
 * message through the configured sync client.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RalnoRa.Data;
using RalnoRa.Entities;

namespace RalnoRa.Utils
{
    public class NetworkSyncUtils
    {
        /// <summary>
        /// Nested so it can use the outer class's private ListLock and listenerPort; the add, copy
        /// and remove methods here take that lock around their list work.
        /// </summary>
        public static class Connection
        {
            public static string IPToConnect { get; set; }

            /// <summary>
            /// Reads and writes the outer static listenerPort, so setting it here also changes the
            /// port ValidateServer compares against and the port MakeSelfIdentifier publishes.
            /// </summary>
            public static int PortToListen
            {
                get { return listenerPort; }
                set { listenerPort = value; }
            }

            /// <summary>
            /// The shared, live peer list; GetCopyOfAvailableServerList gives a snapshot taken
            /// under the lock for callers that need to enumerate it.
            /// </summary>
            private static ObservableCollection<ServerIdentifier> _availableServers = new ObservableCollection<ServerIdentifier>();
            public static ObservableCollection<ServerIdentifier> AvailableServers
            {
                get { return _availableServers; }
            }

            /// <summary>
            /// Each read builds a brand-new candidate list from the subnet, so it never reflects
            /// later changes and every read repeats the local address lookup.
            /// </summary>
            public static ObservableCollection<ServerIdentifier> AllServers
            {
                get { return GetAllPossibleServers(); }
            }

            /// <summary>
            /// There is no duplicate check, so adding the same server twice leaves two entries; the
            /// lock covers only the Add, and the log entry is written after the lock is released.
            /// </summary>
            public static void AddListeningServer(ServerIdentifier sv)
            {
                lock (ListLock)
                {
                    _availableServers.Add(sv);
                }
                NetworkDebugLog.WriteLine(NetworkDebugLog.EntryType.LogAddedServerToList, JsonConvert.SerializeObject(sv));
            }

            public static void AddListeningServerFromAddMeResponseMessage(AddMeResponseMessage brm)
            {
                AddListeningServer(brm.Identifier);
            }

            public static void AddListeningServerFromAddMeMessage(AddMeMessage brm)
            {
                AddListeningServer(brm.Identifier);
            }

            /// <summary>
            /// Matches on IP alone. An unknown IP gets a new converted entry. A known IP is updated
            /// in place through Copy only when the licence differs, so every holder of that object
            /// sees the new values. The same licence leaves everything unchanged.
            /// </summary>
            public static void AddListeningServerFromAddMeMobileMessage(INetworkMessageMobile addMe)
            {
                RalnoRa.Entities.ServerIdentifier targetServer = AvailableServers.FirstOrDefault(si => si.IP == addMe.Identifier.IP);
                RalnoRa.Entities.ServerIdentifier mobileServer = MobileServerIdentifier.ToIdentifier(addMe.Identifier);
                
                if (targetServer == null)
                {
                    AddListeningServer(mobileServer);
                }
                else
                {
                    if (targetServer.LicenseIdentification != mobileServer.LicenseIdentification)
                    {
                        targetServer.Copy(mobileServer);
                    }
                }
            }

            /// <summary>
            /// A null or empty port string leaves the identifier's default Port; a non-numeric one
            /// makes Convert.ToInt32 throw before anything is added.
            /// </summary>
            public static void AddListeningServerFromIPString(string listeningServerIpString, string listeningServerPortString)
            {
                ServerIdentifier sv = new RalnoRa.Entities.ServerIdentifier();
                sv.IP = listeningServerIpString;
                if (!String.IsNullOrEmpty(listeningServerPortString))
                {
                    sv.Port = Convert.ToInt32(listeningServerPortString);
                }
                AddListeningServer(sv);
            }
            /// <summary>
            /// Shallow snapshot: a new collection holding the same ServerIdentifier objects, so
            /// callers can enumerate without the lock, but edits to an entry still show in the live
            /// list.
            /// </summary>
            public static ObservableCollection<ServerIdentifier> GetCopyOfAvailableServerList()
            {
                ObservableCollection<ServerIdentifier> result;
                lock (ListLock)
                {
                    result = new ObservableCollection<ServerIdentifier>();
                    foreach (ServerIdentifier si in AvailableServers)
                    {
                        result.Add(si);
                    }
                }
                return result;
            }
            public static ObservableCollection<ServerIdentifier> GetCopyOfAvailableServerListForLicenseIdentification(string licenseIdentification)
            {
                ObservableCollection<ServerIdentifier> result;
                lock (ListLock)
                {
                    // The licence comparison ignores case, so "ab12" matches "AB12".
                    result = new ObservableCollection<ServerIdentifier>(AvailableServers.Where(obj => obj.LicenseIdentification.Equals(licenseIdentification, StringComparison.InvariantCultureIgnoreCase)));
                }
                return result;
            }
            /// <summary>
            /// Everything runs under ListLock, including the config load and save. When a saved
            /// active listener matches the IP and terminal and has a port other than our own, it is
            /// dropped from the config and the in-memory entry is found by the same three tests.
            /// Otherwise a non-zero terminalId narrows by IP and terminal, and zero matches by IP
            /// only. Only the first match is removed. Exceptions are swallowed, and a server
            /// already found before one is thrown is still removed.
            /// </summary>
            public static void RemoveListeningServerFromIPString(string listeningServerIpString, int terminalId = 0)
            {
                lock (ListLock)
                {
                    ActiveSyncListenersConfig cActiveListeners = new ActiveSyncListenersConfig();
                    ConfigProvider cI = new ConfigProvider();
                    ServerIdentifier serverIdentifier = null;
                   
                    try
                    {
                        cI.Get(cActiveListeners);

                        // The port test keeps the entry describing this process's own listener out
                        // of the match.
                        var searchedActiveListener = cActiveListeners.ActiveListeners.FirstOrDefault(o => o.IPAddress == listeningServerIpString 
                            && o.Port != Connection.PortToListen
                            && o.Terminal == terminalId);

                        if (searchedActiveListener != null)
                        {
                            serverIdentifier = _availableServers.FirstOrDefault(o => o.IP == searchedActiveListener.IPAddress 
                                && o.Port != Connection.PortToListen
                                && o.TerminalId == terminalId);

                            // Saving right away keeps the persisted listener list in step with the
                            // in-memory removal below.
                            cActiveListeners.ActiveListeners.Remove(searchedActiveListener);
                            cI.Save(cActiveListeners);
                        }
                        else if(terminalId != 0)
                        {
                            serverIdentifier = _availableServers.FirstOrDefault(o => o.IP == listeningServerIpString
                                && o.TerminalId == terminalId);
                        }
                        else
                        {
                            serverIdentifier = _availableServers.FirstOrDefault(o => o.IP == listeningServerIpString);
                        }
                    }
                    catch { }

                    if (serverIdentifier != null)
                    {
                        _availableServers.Remove(serverIdentifier);
                        NetworkDebugLog.WriteLine(NetworkDebugLog.EntryType.LogRemovedServerFromList, JsonConvert.SerializeObject(serverIdentifier));
                    }
                }
            }
        }


        /// <summary>
        /// Shared with the nested Connection class; guards _availableServers.
        /// </summary>
        private static readonly object ListLock = new object();

        /// <summary>
        /// Public mutable lists; the Get*List methods hand out these same instances, not copies.
        /// </summary>
        public static List<System.Threading.Thread> threadList = new List<System.Threading.Thread>();
        public static List<System.Net.Sockets.TcpClient> clientList = new List<System.Net.Sockets.TcpClient>();
        public static List<System.Net.Sockets.NetworkStream> streamList = new List<System.Net.Sockets.NetworkStream>();

        /// <summary>
        /// Cache for MakeSelfIdentifier; null until the first build.
        /// </summary>
        static ServerIdentifier selfIdentifier = null;

        /// <summary>
        /// Cache for GetRealLocalIPV4; an empty cached value is never reused because it fails to
        /// parse.
        /// </summary>
        static string lanIp = null;
        /// <summary>
        /// Evaluated once at type initialization and set to 0 if the global config isn't loaded by
        /// then; later changes go through Connection.PortToListen.
        /// </summary>
        private static int listenerPort = GlobalVars.GlobalXConfigBE != null ? GlobalVars.GlobalXConfigBE.OtherConfigurations.DefaultNetworkPort : 0;

        public static string GetIPAddressFromConfig()
        {

            System.Net.IPAddress configAddress = System.Net.IPAddress.Parse("192.168.1.1");
            // TryParse overwrites the out value when it fails, so the default has to be assigned
            // again.
            if (!System.Net.IPAddress.TryParse(GlobalVars.GlobalXConfigBE.OtherConfigurations.DefaultNetworkIP, out configAddress))
                configAddress = System.Net.IPAddress.Parse("192.168.1.1");

            string subnet = configAddress.ToString().Substring(0, configAddress.ToString().LastIndexOf('.'));
            string ipAddress = "";

            try
            {
                foreach (System.Net.IPAddress ip in System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName()).AddressList)
                {
                    ipAddress = ip.ToString();
                    if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork && ipAddress.StartsWith(subnet))
                    {
                        break;
                    }

                    //Fallback
                    ipAddress = "127.0.0.1";
                }
            }
            catch (Exception dnex)
            {
                //Unable to resolve Dns
                NetworkDebugLog.WriteLine(NetworkDebugLog.EntryType.FailedToResolveDns, dnex.Message);
                // A DNS failure also falls back to loopback.
                ipAddress = "127.0.0.1";
            }

            NetworkDebugLog.WriteLine(NetworkDebugLog.EntryType.UsingIpFromConfig, ipAddress);
            return ipAddress;
        }

        /// <summary>
        /// Returns the cached lanIp unless forceUpdate is set or the cache doesn't parse. Otherwise
        /// it asks the OS which local address routes outward through a UDP connect, then falls back
        /// to the first IPv4 DNS host address. The result is cached even when it is loopback.
        /// </summary>
        public static string GetRealLocalIPV4(bool forceUpdate = false)
        {
            System.Net.IPAddress parsedLanIp = null;
            if (lanIp != null && System.Net.IPAddress.TryParse(lanIp, out parsedLanIp) && forceUpdate == false)
                return lanIp;

            string localIP = "127.0.0.1";

            try
            {
                using (System.Net.Sockets.Socket socket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Dgram, 0))
                {
                    socket.SendTimeout = 5000;
                    socket.ReceiveTimeout = 5000;
                    // The address only picks the route (nothing is sent); the setting LanProbeAddress replaces it.
                    socket.Connect(System.Configuration.ConfigurationManager.AppSettings["LanProbeAddress"] ?? "203.0.113.88", 80);
                    // LocalEndPoint is the address of the interface the OS chose for that route.
                    localIP = (socket.LocalEndPoint as System.Net.IPEndPoint).Address.ToString();
                    NetworkDebugLog.WriteLine(NetworkDebugLog.EntryType.UsingIpFromNetworkSearch, localIP);
                }
            }
            catch (Exception ex)
            {
                //LAN Not available
                localIP = "";
                NetworkDebugLog.WriteLine(NetworkDebugLog.EntryType.FailedToFindIpUsingNetworkSearch, ex.Message);
            }

            // Reached only when the probe threw; if DNS lists no IPv4 address, localIP stays "",
            // and that empty string is returned and cached.
            if (localIP == "")
            {
                try
                {
                    foreach (System.Net.IPAddress ip in System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName()).AddressList)
                    {
                        if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                        {
                            localIP = ip.ToString();
                            NetworkDebugLog.WriteLine(NetworkDebugLog.EntryType.UsingIpFromNetworkInterfacesList, localIP);
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {   //Fallback
                    NetworkDebugLog.WriteLine(NetworkDebugLog.EntryType.FailedToFindIpUsingNetworkInterface, ex.Message);
                    localIP = "127.0.0.1";
                    Log.Write(ex);
                }
                
            }
            lanIp = localIP;
            return localIP;
        }

        public static string GetRealSubnetMaskIPV4(string address)
        {
            System.Net.NetworkInformation.NetworkInterface[] nets = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();
            var ipAddr = System.Net.IPAddress.Parse(address);
            foreach (System.Net.NetworkInformation.NetworkInterface n in nets)
            {

                foreach (var addrInfo in n.GetIPProperties().UnicastAddresses)
                {
                    if (addrInfo.Address.Equals(ipAddr))
                    {
                        if (Platform.IsX11 || Platform.IsMac)
                        {
                            var info = IPInfoTools.GetIPv4Mask(n.Name);
                            NetworkDebugLog.WriteLine(NetworkDebugLog.EntryType.CalculatedSubnetMaskFromAddress, info);
                            return info;
                        }

                        var ipv4mask = addrInfo.IPv4Mask.ToString();
                        NetworkDebugLog.WriteLine(NetworkDebugLog.EntryType.CalculatedSubnetMaskFromAddress, ipv4mask);
                        return ipv4mask;
                    }
                }
            }

            NetworkDebugLog.WriteLine(NetworkDebugLog.EntryType.FailedToFindSubnetMask, address);
            return null;
        }

        public static string GetRealBroadcastIPV4(string ip, string subnet)
        {
            if (string.IsNullOrEmpty(subnet))
            {
                subnet = "255.255.255.0";
            }

            string[] octetsIp = ip.Split('.');
            string[] octetsSubnet = subnet.Split('.');
            List<String> broadcastIpList = new List<string>();
            for (int i = 0; i < 4; i++)
            {
                int orVal = Convert.ToInt32(octetsIp[i]) | ((Convert.ToInt32(octetsSubnet[i])) ^ 255);
                broadcastIpList.Add(orVal.ToString());
            }

            string broadcastIp = broadcastIpList[0] + "." + broadcastIpList[1] + "." + broadcastIpList[2] + "." + broadcastIpList[3];
            NetworkDebugLog.WriteLine(NetworkDebugLog.EntryType.CalculatedBroadcastIPFromSubnet, broadcastIp);
            return broadcastIp;
        }

        public static List<string> GetNetworkIPList()
        {
            List<String> IPList = new List<string>();

            try
            {
                string ipAddress = "";

                foreach (System.Net.IPAddress ip in System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName()).AddressList)
                {
                    ipAddress = ip.ToString();
                    if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        Console.WriteLine("GetNetworkIPList:" + ipAddress.ToString());
                        string subnet = ipAddress.ToString().Substring(0, ipAddress.ToString().LastIndexOf('.'));
                        subnet += ".0";

                        IPList.Add(subnet);
                    }
                }

            }
            catch (Exception exc) { Log.Write(exc); }

            if (IPList.Count <= 0)
            {
                IPList.Add("192.168.1.0");
            }

            return IPList;
        }

        public static ObservableCollection<ServerIdentifier> GetAllPossibleServers()
        {
            ObservableCollection<ServerIdentifier> AllServersList = new ObservableCollection<ServerIdentifier>();

            string localAddr = "127.0.0.1";

            if (GlobalVars.GlobalXConfigBE.OtherConfigurations.UsingAdvancedNetworkConfiguration)
            {
                localAddr = GetIPAddressFromConfig();
            }
            else
            {
                localAddr = GetRealLocalIPV4();
            }
            string subnet = localAddr.Substring(0, localAddr.LastIndexOf("."));

            for (int i = 2; i < 254; i++)
            {
                string serverAddress = string.Format("{0}.{1}", subnet, i);

                if (serverAddress != localAddr)
                {
                    ServerIdentifier sv = new RalnoRa.Entities.ServerIdentifier();
                    sv.IP = serverAddress;
                    AllServersList.Add(sv);
                }
            }
            return AllServersList;
        }
        
        public static List<System.Threading.Thread> GetThreadList()
        {
            return threadList;
        }
        public static List<System.Net.Sockets.TcpClient> GetClientList()
        {
            return clientList;
        }
        public static List<System.Net.Sockets.NetworkStream> GetStreamList()
        {
            return streamList;
        }

        /// <summary>
        /// Scans every key/value part of the message after removing "[EOM]". Parts that fail to
        /// split are skipped, and the last MESSAGETYPE wins. With no type key it returns
        /// typeof(object); a name Type.GetType can't resolve gives null.
        /// </summary>
        public static Type GetMessageType(string msg)
        {
            string messageType = "";

            foreach (string messageComponent in NetworkMessageUtils.GetMessageParameters(msg.Replace("[EOM]", "")))
            {
                string[] kp = null;
                try { kp = NetworkMessageUtils.GetMessageKeyValue(messageComponent); }
                catch { continue; }

                if (kp[0] == "MESSAGETYPE") { messageType = kp[1]; }
                continue;
            }

            if (messageType == "") return typeof(object);

            return Type.GetType(messageType);
        }
        /// <summary>
        /// Same scan for MESSAGEID: a missing key gives Guid.Empty, and malformed text makes
        /// Guid.Parse throw.
        /// </summary>
        public static Guid GetMessageId(string msg)
        {
            string messageId = "";

            foreach (string messageComponent in NetworkMessageUtils.GetMessageParameters(msg.Replace("[EOM]", "")))
            {
                string[] kp = null;
                try { kp = NetworkMessageUtils.GetMessageKeyValue(messageComponent); }
                catch { continue; }

                if (kp[0] == "MESSAGEID") { messageId = kp[1]; }
                continue;
            }

            if (messageId == "") return Guid.Empty;

            return Guid.Parse(messageId);
        }

        /// <summary>
        /// Same scan for TERMINALID: a missing key gives 0, and non-numeric text makes
        /// Convert.ToInt32 throw.
        /// </summary>
        public static int GetTerminalId(string msg)
        {
            string terminalId = "";

            foreach (string messageComponent in NetworkMessageUtils.GetMessageParameters(msg.Replace("[EOM]", "")))
            {
                string[] kp = null;
                try { kp = NetworkMessageUtils.GetMessageKeyValue(messageComponent); }
                catch { continue; }

                if (kp[0] == "TERMINALID") { terminalId = kp[1]; }
                continue;
            }

            if (terminalId == "") return 0;

            return Convert.ToInt32(terminalId);
        }

        /// <summary>
        /// Built once and cached in selfIdentifier; forceBuild rebuilds it. Its fields come from
        /// the address lookup, the licence, IniFile and the current employee, so
        /// GlobalCurrentEmployee must be set before the first build.
        /// </summary>
        public static ServerIdentifier MakeSelfIdentifier(bool forceBuild = false)
        {
            if (selfIdentifier == null || forceBuild)
            {
                ServerIdentifier identifier = new ServerIdentifier();

                string localAddr = "127.0.0.1";
                int localPort = GlobalVars.GlobalXConfigBE.OtherConfigurations.DefaultNetworkPort;

                if (GlobalVars.GlobalXConfigBE.OtherConfigurations.UsingAdvancedNetworkConfiguration)
                {
                    localAddr = GetIPAddressFromConfig();
                }
                else
                {
                    localAddr = GetRealLocalIPV4(false);
                }

                // The published port is always Connection.PortToListen, which overrides the
                // configured default when the two differ.
                if (localPort != Connection.PortToListen) localPort = Connection.PortToListen;

                identifier.IP = localAddr;
                identifier.Port = localPort;

                identifier.LicenseIdentification = XDLicence.Number;
                identifier.LicenseVAT = XDLicence.ClientVat;

                identifier.TerminalId = IniFile.Terminal;
                identifier.DatabaseName = IniFile.DbName;
                identifier.DatabaseServer = IniFile.DbServer;

                identifier.UserId = GlobalVars.GlobalEmployeeNumber;
                identifier.User = GlobalVars.GlobalCurrentEmployee.Name;

                // DeviceType is "BackOffice" for that single program-line value; any other value
                // gives the XDProg name of XDProgram, or null if it is not a defined member.
                if ((int)XDLicence.XDProgramLine == 999999999) identifier.DeviceType = "BackOffice";
                else identifier.DeviceType = Enum.GetName(typeof (RalnoRa.License.XDProg), (int)XDLicence.XDProgram);

                // ValidateServer and IsTerminalClone compare this process id to tell apart two
                // processes with otherwise matching identifiers.
                identifier.Pid = System.Diagnostics.Process.GetCurrentProcess().Id;

                NetworkDebugLog.WriteLine(NetworkDebugLog.EntryType.CreatedSelfIdentifierForMessageUse, Newtonsoft.Json.JsonConvert.SerializeObject(identifier));
                selfIdentifier = identifier;
            }

            return selfIdentifier;
        }

        /// <summary>
        /// A mobile identifier counts as valid only when its token is found in the device
        /// authentication store.
        /// </summary>
        public static bool ValidateServer(RalnoRa.Entities.MobileServerIdentifier si)
        {
            if (si == null) return false;
            var devices = new RalnoRa.Data.DeviceAuth.DeviceAuthenticationProvider(null);
            bool result = devices.Get(si.Token) != null;
            NetworkDebugLog.WriteLine(NetworkDebugLog.EntryType.MobileServerIdentifierFoundInDeviceConfigList, Convert.ToString(result));
            return result;
        }

        /// <summary>
        /// Mobile identifiers pass here unchecked, and every other one needs our
        /// DatabaseIdentifier. Unless the peer's IP and port both equal our own, it is then
        /// accepted if it has our database name (ignoring case), a different terminal and a
        /// different pid, plus either a different device type or our licence number. Example: same
        /// database, terminal 3 against our 1, both "BackOffice", same licence: the first rule
        /// fails but the second accepts it.
        /// </summary>
        public static bool ValidateServer(ServerIdentifier si)
        {
            if (si == null) return false;

            if (si.DeviceType == "Mobile") return true;

            //Check against the Database
            if (si.DatabaseIdentifier != GlobalVars.GlobalXConfigBE.DatabaseIdentifier)
            {
                NetworkDebugLog.WriteLine(NetworkDebugLog.EntryType.FailedToValidateNewServerIdentifier, Newtonsoft.Json.JsonConvert.SerializeObject(si));
                return false;
            }

            string localIpAddress = "127.0.0.1";

            if (GlobalVars.GlobalXConfigBE.OtherConfigurations.UsingAdvancedNetworkConfiguration)
            {
                localIpAddress = GetIPAddressFromConfig();
            }
            else
            {
                localIpAddress = GetRealLocalIPV4(false);
            }


            if (si.IP != localIpAddress || si.Port != listenerPort)
            {
                if (si.DatabaseName.ToUpper() == IniFile.DbName.ToUpper()
                    && si.TerminalId != IniFile.Terminal
                    && MakeSelfIdentifier(false).DeviceType != si.DeviceType
                    && si.Pid != System.Diagnostics.Process.GetCurrentProcess().Id)
                {
                    NetworkDebugLog.WriteLine(NetworkDebugLog.EntryType.ValidatedNewServerIdentifier, Newtonsoft.Json.JsonConvert.SerializeObject(si));
                    return true;
                }
            }

            // Second rule: the same tests as above, with a licence-number match in place of the
            // device-type difference.
            if (si.IP != localIpAddress || si.Port != listenerPort)
            {
                if (si.DatabaseName.ToUpper() == IniFile.DbName.ToUpper()
                    && si.TerminalId != IniFile.Terminal
                    && si.LicenseIdentification == XDLicence.Number
                    && si.Pid != System.Diagnostics.Process.GetCurrentProcess().Id)
                {
                    NetworkDebugLog.WriteLine(NetworkDebugLog.EntryType.ValidatedNewServerIdentifier, Newtonsoft.Json.JsonConvert.SerializeObject(si));
                    return true;
                }
            }
            NetworkDebugLog.WriteLine(NetworkDebugLog.EntryType.FailedToValidateNewServerIdentifier, Newtonsoft.Json.JsonConvert.SerializeObject(si));
            return false;
        }

        /// <summary>
        /// Compares an identifier with our own to know whether it belongs to a clone of this terminal.
        /// Returns true when it does, false otherwise.
        /// The point of this validation is not to allow clones, else we don't have real time notifications
        /// since the second terminal has the same port opened and the list is distributed to everybody else.
        /// This checks against a backoffice correctly.
        /// </summary>
        /// <param name="si"></param>
        /// <returns></returns>
        public static bool IsTerminalClone(ServerIdentifier si)
        {
            if (si == null) return false;

            // This local hides the static cache but holds the same cached object. A BackOffice
            // peer on our IP, or any peer with our terminal id while we are BackOffice, is never
            // reported as a clone.
            var selfIdentifier = MakeSelfIdentifier();

            //Backoffice or POS on same IP server!... 
            //Allow BackOffice to connect with both servers.
            if ((si.DeviceType == "BackOffice" && si.IP.Equals(selfIdentifier.IP))
                || (selfIdentifier.DeviceType == "BackOffice" && si.TerminalId == selfIdentifier.TerminalId))
                return false;

            // A clone has our terminal number, our database name (ignoring case) and our client
            // VAT, but runs in another process.
            if (si.TerminalId == IniFile.Terminal
                && si.DatabaseName.ToUpper() == IniFile.DbName.ToUpper()
                && si.LicenseVAT == XDLicence.ClientVat
                && si.Pid != System.Diagnostics.Process.GetCurrentProcess().Id)
            {
                NetworkDebugLog.WriteLine(NetworkDebugLog.EntryType.NewTerminalCloneFound, Newtonsoft.Json.JsonConvert.SerializeObject(si));
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns a list of ip addresses that responded to our ping.
        /// </summary>
        /// <param name="serverList"></param>
        /// <returns></returns>
        public static string[] PingRange(ObservableCollection<ServerIdentifier> serverList)
        {
            List<Task<string>> taskList = new List<Task<string>>();
            foreach (ServerIdentifier sv in serverList)
            {
                // All pings start at once; IPAddress.Parse throws on a non-IP entry and ends the
                // method early. WaitAll blocks the caller until every ping completes, and the
                // result keeps the list's order without the failures.
                var tk = PingIPAsync(System.Net.IPAddress.Parse(sv.IP));
                taskList.Add(tk);
            }

            Task.WaitAll(taskList.ToArray());
            return taskList.Where(x => x.Result != "").Select(x => x.Result).ToArray();
        }

        /// <summary>
        /// Bridges Ping's event-based SendAsync to a Task. The handler always completes it, with
        /// the IP text on success or "" on an error, a missing reply or a non-success status, and
        /// PingRange filters out the empty ones.
        /// </summary>
        private static Task<string> PingIPAsync(System.Net.IPAddress ip)
        {
            TaskCompletionSource<string> tcs = new TaskCompletionSource<string>();
            System.Net.NetworkInformation.Ping pingSender = new System.Net.NetworkInformation.Ping();

            pingSender.PingCompleted += (sender, pingCompletedEventArgs) =>
            {
                if (pingCompletedEventArgs.Error == null && pingCompletedEventArgs.Reply != null && pingCompletedEventArgs.Reply.Status == System.Net.NetworkInformation.IPStatus.Success)
                {
                    tcs.SetResult(ip.ToString());
                }
                else
                {
                    tcs.SetResult("");
                }
            };
            pingSender.SendAsync(ip, new object());
            return tcs.Task;
        }

        /// <summary>
        /// Only Windows checks the active TCP listeners, where a listener on any local address with
        /// this port counts as taken; on other platforms every port reports available.
        /// </summary>
        public static bool CheckAvailableTcpPort(int port)
        {
            bool isAvailable = true;



            if (Platform.IsWindows)
            {
                IPGlobalProperties ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();
                IPEndPoint[] tcpConnInfoArray = ipGlobalProperties.GetActiveTcpListeners();

                foreach (IPEndPoint endpoint in tcpConnInfoArray)
                {
                    if (endpoint.Port == port)
                    {
                        isAvailable = false;
                        break;
                    }
                }
            }

            if (isAvailable)
            {
                NetworkDebugLog.WriteLine(NetworkDebugLog.EntryType.SelectedTCPPortIsAvailable, Convert.ToString(port));
            }
            else
            {
                NetworkDebugLog.WriteLine(NetworkDebugLog.EntryType.SelectedTCPPortIsNotAvailable, Convert.ToString(port));
            }
            

            return isAvailable;
        }
        /// <summary>
        /// Same rule as the TCP check, using active UDP listeners: only Windows is checked, and
        /// elsewhere the result is always true.
        /// </summary>
        public static bool CheckAvailableUdpPort(int port)
        {
            bool isAvailable = true;


            if (Platform.IsWindows)
            { 
                IPGlobalProperties ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();
                IPEndPoint[] udpConnInfoArray = ipGlobalProperties.GetActiveUdpListeners();

                foreach (IPEndPoint endpoint in udpConnInfoArray)
                {
                    if (endpoint.Port == port)
                    {
                        isAvailable = false;
                        break;
                    }
                }
            }

            if (isAvailable)
            {
                NetworkDebugLog.WriteLine(NetworkDebugLog.EntryType.SelectedUDPPortIsAvailable, Convert.ToString(port));
            }
            else
            {
                NetworkDebugLog.WriteLine(NetworkDebugLog.EntryType.SelectedUDPPortIsNotAvailable, Convert.ToString(port));
            }


            return isAvailable;
        }

        /// <summary>
        /// SyncType 1 sends through the database sync client and any other value through the IP
        /// client; the message carries objectType so receivers know which data list to reload.
        /// </summary>
        public static void SendReloadDataListMessage(Type objectType)
        {
            Business.ISyncClient sc;

            if (GlobalVars.GlobalXConfigBE.OtherConfigurations.SyncType == 1)
            {
                sc = new Business.DatabaseSyncClient();
            }
            else
            {
                sc = new Business.IPSyncClient();
            }
            var obj = new ReloadDataListMessage() {ObjectType = objectType};
            
            DeliverableMessage dm = obj.MakeDeliverable();
            sc.SendMessage(dm, false);
        }
    }
}
