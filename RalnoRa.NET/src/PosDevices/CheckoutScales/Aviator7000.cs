/*
 * Polls a scale by sending "W" plus a carriage return and reading after 150 ms, repeating until a
 * reply of exactly 16 characters arrives or the attempts run out. The port it uses is built here
 * from the configured trade balance port at 9600 baud, no parity and 7 data bits. The first seven
 * characters of the accepted reply are reformatted into a weight string with three decimals.
 */
using System.IO.Ports;
using System.Threading;
using static RalnoRa.Utils.IniFile;

namespace RalnoRa.PosDevices.CheckoutScales
{
    public class Aviator7000 : WeightCheckoutScale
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
                // The loop ends as soon as seven characters are captured, so the first
                // 16-character reply wins. An attempts value of zero or less returns an empty
                // string.
                for (int i = 0; i < attempts && output.Length != 7; i++)
                {
                    try
                    {
                        OwnSerialPort.Write(("W"+"\r").ToString());
                        Thread.Sleep(150);
                        var readed = OwnSerialPort.ReadExisting();

                        if (readed.Length == 16)
                        {
                            // Only the first seven of the 16 characters are kept; the rest of the
                            // reply is ignored.
                            output = readed.Substring(0, 7);
                        }
                    }
                    catch (System.IO.IOException) { }
                }
                OwnSerialPort.Close();

                if (output.Length == 7)
                {
                    string decimals = output[4] + "" + output[5] + "" + output[6];
                    // Indexes 1, 2 and 4 to 6 are kept, indexes 0 and 3 are dropped, and a zero is
                    // prefixed, so a first seven of "X12Y345" becomes "012.345".
                    output = 0 + "" + output[1] + "" + output[2] + "." + decimals;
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
