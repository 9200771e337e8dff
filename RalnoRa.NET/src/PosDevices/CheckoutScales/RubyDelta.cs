/*
 * Reads a weight from a scale that sends on its own over the default port, writing nothing to it.
 * Each attempt waits 100 ms, adds new data to a running buffer and checks one space-separated
 * token. Four characters from a 7-character token are reordered into a dotted 7-character string,
 * and "" is returned when no token matches.
 */
using System.IO.Ports;
using System.Threading;
using RalnoRa.Utils;

namespace RalnoRa.PosDevices.CheckoutScales
{
    /// <summary>
    /// Readings are accumulated and split on spaces. The token at the attempt's position is
    /// checked.
    /// </summary>
    public class RubyDelta : WeightCheckoutScale
    {
        public override SerialPort OwnSerialPort => DefaultSerialPort;

        public override string GetWeight(int attempts)
        {
            string output = "";
            string readings = "";
            try
            {
                OwnSerialPort.Open();
                int i = 0;
                string all_readings = "";
                for (; i < attempts && output.Length != 4; i++)
                {
                    try
                    {
                        Thread.Sleep(100);
                        all_readings += OwnSerialPort.ReadExisting();
                        // With fewer than i+1 tokens this throws IndexOutOfRangeException, which
                        // is caught below. The attempt is still spent, so the next one looks one
                        // token further on in the grown buffer.
                        readings = all_readings.Split(' ')[i];
                        // A 7-character token yields its last four characters.
                        if (readings.Length == 7)
                        {
                            output = readings.Substring(3, 4);
                        }
                    }
                    catch (System.IO.IOException) { }
                    catch (System.IndexOutOfRangeException) { }
                }
                OwnSerialPort.Close();

                if (output.Length == 4)
                {
                    // The digits arrive reversed. For example "4321" gives "001.234".
                    string kgs = output[2] + "" + output[1] + "" + output[0];
                    // Only one whole-number digit is kept, so the result always starts with "00".
                    output = 0 + "" + 0 + "" + output[3] + "." + kgs;
                }

                return output;
            }
            catch (System.IO.IOException)
            {
                OwnSerialPort.Close();
                return "";
            }
        }
    }
}
