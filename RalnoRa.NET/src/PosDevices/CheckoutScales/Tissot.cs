/*
 * Polls the scale by writing the two raw bytes 0x77 and 0x0D and reading after 500 ms, until a
 * reply of exactly 16 characters arrives or the attempts run out. Six characters from index 1 are
 * kept and returned with a leading zero, spaces included, with no further formatting.
 */
using System.IO.Ports;
using System.Threading;
using static RalnoRa.Utils.IniFile;

namespace RalnoRa.PosDevices.CheckoutScales
{
    public class Tissot : WeightCheckoutScale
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
                    Parity = Parity.Even,
                    DataBits = 7,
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
                // Once six characters are captured the loop ends, so the first 16-character reply
                // is the one used.
                for (int i = 0; i < attempts && output.Length != 6; i++)
                {
                    try
                    {
                        OwnSerialPort.Write(new byte[] { 0x77, 0x0D }, 0, 2);
                        Thread.Sleep(500);
                        read = OwnSerialPort.ReadExisting();
                        if (read.Length == 16)
                        {
                            // For a reply starting "X01.250" the result is "001.250"; the other
                            // nine characters are discarded.
                            output = read.Substring(1, 6);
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
                return "";
            }
        }

    }
}
