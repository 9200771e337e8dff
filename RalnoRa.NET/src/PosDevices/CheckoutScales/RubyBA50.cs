/*
 * Reads a streaming scale without sending a request, every 150 ms, splitting what arrived on line
 * feeds. Attempt i checks only line i of its own read. A line of exactly eight characters gives
 * six characters from index 1, whose spaces are turned into zeros before a leading zero is added.
 */
using System.IO.Ports;
using System.Threading;
using static RalnoRa.Utils.IniFile;

namespace RalnoRa.PosDevices.CheckoutScales
{
    public class RubyBA50 : WeightCheckoutScale
    {
        public override SerialPort OwnSerialPort => DefaultSerialPort;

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
                        Thread.Sleep(150);
                        var readings = OwnSerialPort.ReadExisting().Split('\n');

                        if (i < readings.Length && readings[i].Length == 8)
                        {
                            output = readings[i].Substring(1, 6);
                        }
                    }
                    catch (System.IO.IOException) { }
                }
                OwnSerialPort.Close();

                if (output.Length == 6)
                {
                    // For " 01250" the result is "0001250".
                    output = 0 + output.Replace(' ', '0');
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
