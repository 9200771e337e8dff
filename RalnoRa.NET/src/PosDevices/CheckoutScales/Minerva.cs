/*
 * Writes "$" with a carriage return and line feed, waits 100 ms, reads once and closes the port;
 * the attempts count is not used. The reply is stripped of the characters with codes 2 and 3,
 * spaces, the letters A and B, and line breaks. What remains is returned.
 */
using System.IO.Ports;
using System.Threading;
using static RalnoRa.Utils.IniFile;

namespace RalnoRa.PosDevices.CheckoutScales
{
    public class Minerva : WeightCheckoutScale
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
                    ReadTimeout = 200
                });
            }
        }

        public override string GetWeight(int attempts)
        {
            string output = "";
            try
            {
                OwnSerialPort.Open();
                OwnSerialPort.Write("$" + "\r\n");
                Thread.Sleep(100);
                output = OwnSerialPort.ReadExisting();

                OwnSerialPort.Close();

                System.Console.WriteLine("Minerva: " + output);
                output = output.Replace("\x002","");
                output = output.Replace("\x003", "");
                output = output.Replace(" ", "");
                output = output.Replace("A", "");
                output = output.Replace("B", "");
                output = output.Replace("\r", "");
                output = output.Replace("\n", "");
                
                // Zeros are appended on the right, not the left, until there are seven characters:
                // "125" becomes "1250000", and an empty reply becomes "0000000".
                while (output.Length < 7)
                {
                    output += "0";
                }

                System.Console.WriteLine("Minerva: " + output);
                return output;
            }
            catch (System.IO.IOException)
            {
                // Any port error closes the port before an empty string is returned.
                OwnSerialPort.Close();
                return "";
            }
        }
    }
}
