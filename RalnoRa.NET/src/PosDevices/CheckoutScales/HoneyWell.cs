/*
 * Polls the scale with "W" and a carriage return at 9600 baud, even parity and 7 data bits,
 * reading after 100 ms each time. Two reply lengths are understood. An 8-character reply yields
 * six characters from index 1, returned with a leading zero. An 11-character reply yields five
 * digits, which are divided by 1000 and formatted with three decimals.
 */
using System.IO.Ports;
using System.Threading;
using static RalnoRa.Utils.IniFile;

namespace RalnoRa.PosDevices.CheckoutScales
{
    public class HoneyWell : WeightCheckoutScale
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
                    ReadTimeout = 500
                });
            }
        }

        public override string GetWeight(int attempts)
        {
            string output = "";
            decimal integerOutput = 0;
            try
            {
                OwnSerialPort.Open();
                // Only the 11-character branch sets integerOutput, so 8-character replies keep
                // being requested until the attempts run out, and the last such reply wins.
                for (int i = 0; i < attempts && integerOutput == 0; i++)
                {
                    try
                    {
                        char[] input = { 'W', '\r' };
                        string read = string.Empty;

                        OwnSerialPort.Write(input, 0, input.Length);
                        Thread.Sleep(100);
                        read = OwnSerialPort.ReadExisting();
                        if (read.Length == 8)
                        {
                            output = read.Substring(1, 6);
                        }
                        else if (read.Length == 11)
                        {
                            output = read.Substring(1, 5);
                            if (decimal.TryParse(output, out integerOutput))
                            {
                                // Digits "01250" give 1250 / 1000 = 1.25, written as "001.250"
                                // with the culture's decimal separator. That seven-character
                                // result skips the leading-zero step below.
                                output = (integerOutput / 1000).ToString("000.000");
                            }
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
