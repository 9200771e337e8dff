/*
 * Polls the scale by writing one byte of value 36 and reading after 500 ms, until a reply of
 * exactly 12 characters arrives or the attempts are used up. The six characters from index 4 are
 * kept, spaces are turned into zeros and a leading zero is added. No decimal point is inserted.
 */
using System.IO.Ports;
using System.Threading;
using static RalnoRa.Utils.IniFile;

namespace RalnoRa.PosDevices.CheckoutScales
{
    public class GramXFOC : WeightCheckoutScale
    {
        // One port for the whole read: Open, Write and Read must reach the same port.
        private SerialPort _ownSerialPort;

        public override SerialPort OwnSerialPort
        {
            get
            {
                return _ownSerialPort ?? (_ownSerialPort = new SerialPort()
                {
                    PortName = TerminalConfiguration.TradeBalancePort,
                    BaudRate = 9600,
                    Parity = Parity.None,
                    DataBits = 8,
                    StopBits = StopBits.One,
                    ReadTimeout = 5000
                });
            }
        }
        public override string GetWeight(int attempts)
        {
            string output = "";
            string read = "";
            try
            {
                OwnSerialPort.Open();
                for (int i = 0; i < attempts && output.Length != 6; i++)
                {
                    try
                    {
                        // The byte is written through the byte-array overload, so it does not pass
                        // through the port's text encoding.
                        OwnSerialPort.Write(new byte[] { (byte)36 }, 0, 1);
                        Thread.Sleep(500);
                        read = OwnSerialPort.ReadExisting();
                        if (read.Length == 12)
                        {
                            output = read.Substring(4, 6);
                        }
                    }
                    catch (System.IO.IOException) { }
                }
                OwnSerialPort.Close();
                if (output.Length == 6)
                {
                    output = output.Replace(" ", "0");
                    // A field " 01250" becomes "001250" and then "0001250", seven characters in
                    // all.
                    output = "0" + output;
                }
                return output;
            }
            catch (System.IO.IOException)
            {
                return "";
            }
        }
    }
}
