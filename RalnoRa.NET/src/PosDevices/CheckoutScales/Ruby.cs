/*
 * Polls the scale with the character of code 5 at 9600 baud, 8 data bits and two stop bits,
 * reading after 150 ms, until a reply of exactly 10 characters arrives. Seven characters from
 * index 1 are kept. Their characters are then read in reverse order to build the weight.
 */
using System.IO.Ports;
using System.Threading;
using static RalnoRa.Utils.IniFile;

namespace RalnoRa.PosDevices.CheckoutScales
{
    public class Ruby : WeightCheckoutScale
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
                    StopBits = StopBits.Two,
                    ReadTimeout = 500,
                });
            }
        }

        public override string GetWeight(int attempts)
        {
            string output = "";
            try
            {
                OwnSerialPort.Open();   
                for (int i = 0; i < attempts && output.Length != 7; i++)
                {
                    try
                    {
                        OwnSerialPort.Write(((char)0x05).ToString());
                        Thread.Sleep(150);
                        var readed = OwnSerialPort.ReadExisting();

                        // A reply of any other length is ignored and the next attempt runs.
                        if (readed.Length == 10)
                        {
                            output = readed.Substring(1, 7);
                        }
                    }
                    catch (System.IO.IOException) { }
                }
                OwnSerialPort.Close();

                if (output.Length == 7)
                {
                    output = output.Replace(' ', '0');
                    string decimals = output[2] + "" + output[1] + "" + output[0];
                    // Characters are read back to front with index 6 unused, so "543210X" becomes
                    // "012.345".
                    output = output[5] + "" + output[4] + "" + output[3] +  "." + decimals;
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
