/*
 * Writes network diagnostics to the file network.log under Constant.PathLog, and only while
 * IniFile.NetworkDebug is on. A caller passes an EntryType and one text value. WriteLine maps the
 * type to a message template with a {0} slot, fills the slot with the value and puts the local
 * timestamp in front. A single static lock makes appends from different threads of this process
 * take turns, so lines are not interleaved.
 */
using System;
using System.IO;

namespace RalnoRa.Utils
{
    public static class NetworkDebugLog
    {
        /// <summary>
        /// File.AppendAllText opens and closes the file on every call. Without this lock, two
        /// threads writing at once could collide on the file.
        /// </summary>
        private static readonly Object logLock = new Object();

        /// <summary>
        /// Each value selects exactly one template in WriteLine. A value added here without a
        /// matching case keeps an empty template, so its line holds only the timestamp and " - ".
        /// </summary>
        public enum EntryType
        {
            LogAddedServerToList,
            LogRemovedServerFromList,
            UsingIpFromConfig,
            FailedToResolveDns,
            UsingIpFromNetworkSearch,
            FailedToFindIpUsingNetworkSearch,
            UsingIpFromNetworkInterfacesList,
            FailedToFindIpUsingNetworkInterface,
            FailedToFindSubnetMask,
            CalculatedSubnetMaskFromAddress,
            CalculatedBroadcastIPFromSubnet,
            CreatedSelfIdentifierForMessageUse,
            MobileServerIdentifierFoundInDeviceConfigList,
            ValidatedNewServerIdentifier,
            FailedToValidateNewServerIdentifier,
            NewTerminalCloneFound,
            SelectedTCPPortIsAvailable,
            SelectedTCPPortIsNotAvailable,
            SelectedUDPPortIsAvailable,
            SelectedUDPPortIsNotAvailable,
            StartedListeningForOfflineDevicesWithAuthCode,
            StoppedListeningForOfflineDevicesWithAuthCode,
            StartingSmartConnectUDPServiceForCurrentTerminal,
            StartingSmartConnectUDPServiceForOtherTerminal,
            SmartConnectServiceStatusAfterDeviceReceived,
            ReceivedValidDeviceAuthentication,
            ReceivedSmartReconnectObject,
            ReceivedOnlineDeviceAuthenticationRequest,
            ReceivedOfflineDeviceAuthenticationRequest,
            ReceivedOldResyncInfo,
            ReceivedDataThroughBroadcastService,
            BroadcastServiceThrownException,
            DirectMessageReceived,
            TCPServiceThrownException,
            TCPServiceIsShuttingDown,
            UDPClientMessageBroadcast,
            TCPClientSendingMessage,
            OrdersMessageReceived,
            OrdersResponseSent,
        }

        /// <summary>
        /// logText fills the {0} slot of the chosen template. Depending on the type, it is an
        /// address, a port, an identifier, an exception message or a message payload.
        /// </summary>
        public static void WriteLine(EntryType type, String logText)
        {
            // When debugging is off, the method returns without formatting anything or touching
            // the file.
            if (IniFile.NetworkDebug)
            {
                String entryText = "";

                switch (type)
                {
                    // Server-list and address-discovery entries cover the address taken from
                    // config, from the automated search or from the interface scan, plus the
                    // failure of each.
                    case EntryType.LogAddedServerToList: entryText = "Adding server {0} to server list"; break;
                    case EntryType.LogRemovedServerFromList: entryText = "Removing server {0} from server list"; break;
                    case EntryType.UsingIpFromConfig: entryText = "Using IP {0} from config to communicate. Is the user using advanced network configuration?"; break;
                    case EntryType.FailedToResolveDns: entryText = "Failed to resolve dns when trying to find network IP from a database configuration. Exception: {0}"; break;
                    case EntryType.UsingIpFromNetworkSearch: entryText = "Using IP {0}, located using automated network search. Excellent!"; break;
                    case EntryType.FailedToFindIpUsingNetworkSearch: entryText = "Failed to find IP using automated network search. Is the network blocking invalid destinations? Exception: {0}"; break;
                    case EntryType.UsingIpFromNetworkInterfacesList: entryText = "Using IP {0}, located by searching through all the computer network interfaces"; break;
                    case EntryType.FailedToFindIpUsingNetworkInterface: entryText = "Failed to find IP using the computer's network interfaces. Unable to find a valid LAN ip to communicate. Exception: {0}"; break;
                    // Subnet mask and broadcast address calculation results.
                    case EntryType.FailedToFindSubnetMask: entryText = "Failed to find subnet mask for ip address {0}"; break;
                    case EntryType.CalculatedSubnetMaskFromAddress: entryText = "Successfully calculated subnet mask {0} from IP address"; break;
                    case EntryType.CalculatedBroadcastIPFromSubnet: entryText = "Successfully calculated broadcast ip {0} from subnet mask"; break;
                    // Entries about this terminal's own identifier and identifiers received from
                    // others.
                    case EntryType.CreatedSelfIdentifierForMessageUse: entryText = "Self ServerIdentifier is: {0}"; break;
                    case EntryType.MobileServerIdentifierFoundInDeviceConfigList: entryText = "Valid mobile ServerIdentifier found in device config list: {0}"; break;
                    case EntryType.ValidatedNewServerIdentifier: entryText = "New valid ServerIdentifier received: {0}"; break;
                    case EntryType.FailedToValidateNewServerIdentifier: entryText = "New invalid ServerIdentifier received: {0}"; break;
                    case EntryType.NewTerminalCloneFound: entryText = "Found a new terminal clone: {0}"; break;
                    // Port checks; logText is the port number tried.
                    case EntryType.SelectedTCPPortIsAvailable: entryText = "TCP port {0} is available for use"; break;
                    case EntryType.SelectedTCPPortIsNotAvailable: entryText = "TCP port {0} is not available for use"; break;
                    case EntryType.SelectedUDPPortIsAvailable: entryText = "UDP port {0} is available for use"; break;
                    case EntryType.SelectedUDPPortIsNotAvailable: entryText = "UDP port {0} is not available for use"; break;
                    // Offline-device listening, smart connect startup and device authentication
                    // entries.
                    case EntryType.StartedListeningForOfflineDevicesWithAuthCode: entryText = "Started listening for offline devices using auth code {0}"; break;
                    case EntryType.StoppedListeningForOfflineDevicesWithAuthCode: entryText = "Stopped listening for offline devices using auth code {0}"; break;
                    case EntryType.StartingSmartConnectUDPServiceForCurrentTerminal: entryText = "Started smart connect UDP service current terminal ( {0} )"; break;
                    case EntryType.StartingSmartConnectUDPServiceForOtherTerminal: entryText = "Asked server identifier {0} to start smart connect UDP service"; break;
                    case EntryType.SmartConnectServiceStatusAfterDeviceReceived: entryText = "(Online) SmartConnect service running is {0} after receiving device authentication"; break;
                    case EntryType.ReceivedValidDeviceAuthentication: entryText = "Valid device authentication received. Data: {0}"; break;
                    case EntryType.ReceivedSmartReconnectObject: entryText = "Received smart reconnect object with data: {0}"; break;
                    case EntryType.ReceivedOnlineDeviceAuthenticationRequest: entryText = "Received online device authentication request with data: {0}"; break;
                    case EntryType.ReceivedOfflineDeviceAuthenticationRequest: entryText = "Received offline device authentication request with data: {0}"; break;
                    // Its text explains that a device that sent a token does not need to resync,
                    // so the old resync data is ignored.
                    case EntryType.ReceivedOldResyncInfo: entryText = "Received old resync data: {0} Ignore previous reconnect info. Possible explanation: If a device sent a token through the DeviceAuthenticationManager, then it clearly doesn't need to resync. This can happen if a computer changes its IP adresss, and then goes back to the old one before all devices have resynced! So cool!"; break;
                    // Traffic and exception entries for the broadcast, TCP and UDP services.
                    // Templates with "\n {0}" start the payload on its own line so that long
                    // messages stay readable.
                    case EntryType.ReceivedDataThroughBroadcastService: entryText = "Received message through broadcast server with data: {0}"; break;
                    case EntryType.BroadcastServiceThrownException: entryText = "Broadcast service threw exception: {0}"; break;
                    case EntryType.DirectMessageReceived: entryText = "TCP Server received a message with the following data:\n {0}"; break;
                    case EntryType.TCPServiceThrownException: entryText = "TCP service threw exception: {0}"; break;
                    case EntryType.TCPServiceIsShuttingDown: entryText = "TCP service has shutdown and is going to restart: {0}"; break;
                    case EntryType.UDPClientMessageBroadcast: entryText = "UDP client is broadcasting a message with the following data:\n {0}"; break;
                    case EntryType.TCPClientSendingMessage: entryText = "TCP Client is sending a message with the following data:\n {0}"; break;
                    // Orders server traffic in both directions.
                    case EntryType.OrdersMessageReceived: entryText = "Orders server received a message with the following data:\n {0}"; break;
                    case EntryType.OrdersResponseSent: entryText = "Orders server is sending a message with the following data:\n {0}"; break;
                }

                lock (logLock)
                {
                    // The template sits between "{1} - " and "\n" before formatting, so {1} is the
                    // timestamp and {0} is logText. For example, SelectedTCPPortIsAvailable with
                    // "8080" writes the timestamp, then " - TCP port 8080 is available for use"
                    // and a newline.
                    File.AppendAllText(Constant.PathLog + "network.log", string.Format("{1} - " + entryText + "\n", logText, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));
                }
            }


        }
    }
}
