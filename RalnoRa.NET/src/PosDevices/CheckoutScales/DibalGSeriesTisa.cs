using System.IO.Ports;
using RalnoRa.Utils;

namespace RalnoRa.PosDevices.CheckoutScales
{    
    /// <summary>
    /// Class responsible for getting weight(Scale) from dibal GSERIES balances. This scale is connected
    /// to the machine with a serial port RS232.
    /// For every reading attempt, the balance send the weight automaticaly.
    /// </summary>
    public class DibalGSeriesTisa : DibalGSeries
    {
        private SerialPort _ownSerialPort;

        public override SerialPort OwnSerialPort => _ownSerialPort ?? (_ownSerialPort = new SerialPort
        {
            PortName = IniFile.TerminalConfiguration.TradeBalancePort,
            BaudRate = 9600,
            Parity = Parity.None,
            DataBits = 8,
            StopBits = StopBits.Two,
            ReadTimeout = 500
        });
    }
}
