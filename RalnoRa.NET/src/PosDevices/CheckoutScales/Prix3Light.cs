using System.IO.Ports;
using static RalnoRa.Utils.IniFile;

namespace RalnoRa.PosDevices.CheckoutScales
{
    public class Prix3Light : Prix3
    {
        // One port for the whole read: Open, Write and Read must reach the same port.
        private SerialPort _ownSerialPort;

        /// <summary>
        /// The same protocol as Prix3, but at 4800 baud, on a port built once from the configured
        /// trade balance port.
        /// </summary>
        public override SerialPort OwnSerialPort
        {
            get
            {
                return _ownSerialPort ?? (_ownSerialPort = new SerialPort()
                {
                    PortName = TerminalConfiguration.TradeBalancePort,
                    BaudRate = 4800,
                    Parity = Parity.None,
                    DataBits = 8,
                    StopBits = StopBits.One,
                    ReadTimeout = 500,
                });
            }
        }
    }
}
