using System;
using RalnoRa.Entities;

namespace RalnoRa.Business
{
    /// <summary>
    /// Hands out terminal ids for the online channels, derived from the local terminal number so
    /// each channel gets its own id range.
    /// </summary>
    public class VirtualTerminalBO
    {
        private static VirtualTerminalBO _instance;

        private VirtualTerminalBO() { }

        /// <summary>
        /// gets a static instance of VirtualTerminalBO
        /// </summary>
        /// <returns>instance of VirtualTerminalBO</returns>
        public static VirtualTerminalBO GetInstance()
        {
            // Lazy creation with no lock, so two threads arriving at once can each build an
            // instance.
            if (_instance == null)
            {
                _instance = new VirtualTerminalBO();
            }
            return _instance;
        }

        /// <summary>
        /// method that request for a new virtual terminal
        /// </summary>
        /// <param name="terminalType"></param>
        /// <returns>retrieves the id the virtual terminal generated</returns>
        public int RequestVirtualTerminal(EnumVirtualTerminalType terminalType)
        {
            int virtualTerminalId;
            switch (terminalType)
            {
                case EnumVirtualTerminalType.XDOrders:
                    // Each channel adds the terminal number to its own base, e.g. terminal 7 gives
                    // 100000007 here, 200000007 for XDPay and 300000007 for Airmenu.
                    virtualTerminalId = 100000000 + RalnoRa.Utils.IniFile.Terminal;
                    break;
                case EnumVirtualTerminalType.XDPay:
                    virtualTerminalId = 200000000 + RalnoRa.Utils.IniFile.Terminal;
                    break;
                case EnumVirtualTerminalType.Airmenu:
                    virtualTerminalId = 300000000 + RalnoRa.Utils.IniFile.Terminal;
                    break;
                default:
                    // Any enum value without its own case is rejected rather than given an id.
                    throw new ArgumentException("Invalid Virtual Terminal Type");
            }

            return virtualTerminalId;
        }
    }
}
