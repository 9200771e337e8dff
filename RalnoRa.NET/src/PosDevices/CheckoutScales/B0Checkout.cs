/*
 * Asks the scale for its weight by writing a single "$" and reading after 150 ms. It repeats until
 * a reply of exactly 11 characters arrives or the attempts are used up. The seven characters from
 * index 3 are then turned into a decimal by StringUtils.StringToDecimal and left-padded with zeros
 * to seven characters.
 */
using System.IO.Ports;
using System.Threading;
using RalnoRa.Utils;
using static RalnoRa.Utils.IniFile;

namespace RalnoRa.PosDevices.CheckoutScales
{
    public class B0Checkout : WeightCheckoutScale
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
                        OwnSerialPort.Write(('$').ToString());
                        Thread.Sleep(150);
                        var readed = OwnSerialPort.ReadExisting();

                        if (readed.Length == 11)
                        {
                            // Characters 3 to 9 are kept, so the first three and the last one of
                            // the 11 are discarded.
                            output = readed.Substring(3, 7);
                        }
                    }
                    catch (System.IO.IOException) { }
                }
                OwnSerialPort.Close();

                if (output.Length == 7)
                {
                    // The decimal's own ToString sets the format and uses the current culture, so
                    // a parsed 1.25 becomes "0001.25" where the culture writes a dot.
                    output = StringUtils.StringToDecimal(output.Trim()).ToString().PadLeft(7, '0');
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
