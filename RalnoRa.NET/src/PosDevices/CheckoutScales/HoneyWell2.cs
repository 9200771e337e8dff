/*
 * Polls the scale by writing "W" alone, with no line ending, at 9600 baud, no parity and 7 data
 * bits, reading after 100 ms on each attempt. Only an 8-character reply is accepted. Its six
 * characters from index 1 are returned with a leading zero and no other formatting.
 */
using System.IO.Ports;
using System.Threading;
using static RalnoRa.Utils.IniFile;

namespace RalnoRa.PosDevices.CheckoutScales
{
    public class HoneyWell2 : WeightCheckoutScale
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
                    DataBits = 7,
                    StopBits = StopBits.One,
                    ReadTimeout = 500
                });
            }
        }



        public override string GetWeight(int attempts)
        {
            string output = "";
            try
            {
                OwnSerialPort.Open();
                for (int i = 0; i < attempts && output.Length != 6; i++)
                {
                    try
                    {
                        OwnSerialPort.Write(("W").ToString());
                        Thread.Sleep(100);
                        var readed = OwnSerialPort.ReadExisting();

                        if (readed.Length == 8)
                        {
                            // The first and last characters of the reply are dropped, so
                            // "X01.250Y" keeps "01.250" and returns "001.250".
                            output = readed.Substring(1, 6);
                        }
                    }
                    catch (System.IO.IOException) { }
                }
                OwnSerialPort.Close();

                if (output.Length == 6)
                {
                    output = "0" + output;
                }

                return output;
            }
            catch (System.IO.IOException)
            {
                // A port that fails to open returns an empty string, the same as a read that never
                // got an 8-character reply.
                return "";
            }
        }
    }
}
