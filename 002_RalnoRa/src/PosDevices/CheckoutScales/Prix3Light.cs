using System.IO.Ports;
using static RalnoRa.Utils.IniFile;

namespace RalnoRa.PosDevices.CheckoutScales
{
    public class Prix3Light : Prix3
    {
        /// <summary>
        /// The same protocol as Prix3, but at 4800 baud. Every access builds a new SerialPort from
        /// the configured trade balance port.
        /// </summary>
        public override SerialPort OwnSerialPort
        {
            get
            {
                return new SerialPort()
                {
                    PortName = TerminalConfiguration.TradeBalancePort,
                    BaudRate = 4800,
                    Parity = Parity.None,
                    DataBits = 8,
                    StopBits = StopBits.One,
                    ReadTimeout = 500,
                };
            }
        }
    }
}
