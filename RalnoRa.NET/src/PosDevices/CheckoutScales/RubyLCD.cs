/*
 * Takes a weight from a scale that sends on its own over the default port, with nothing written to
 * it. Every 100 ms new data joins a running buffer, and the token numbered by the attempt is
 * checked. The first 7-character token ends the loop and is returned; otherwise "" comes back.
 */
using System.IO.Ports;
using System.Threading;

namespace RalnoRa.PosDevices.CheckoutScales
{
    /// <summary>
    /// Readings are accumulated and split on spaces. The token at the attempt's position is
    /// checked.
    /// </summary>
    public class RubyLCD : WeightCheckoutScale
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
                for (; i < attempts && output.Length != 7; i++)
                {
                    try
                    {
                        Thread.Sleep(100);
                        all_readings += OwnSerialPort.ReadExisting();
                        // An index past the last token throws IndexOutOfRangeException, which is
                        // caught below. The attempt still counts, so tokens can be passed over
                        // while the buffer is short.
                        readings = all_readings.Split(' ')[i];
                        // A 7-character token is returned as sent, with blanks zeroed and no
                        // further reformatting.
                        if (readings.Length == 7)
                        {
                            output = readings;
                        }
                    }
                    catch (System.IO.IOException) { }
                    catch (System.IndexOutOfRangeException) { }
                }
                OwnSerialPort.Close();

                if (output.Length == 7)
                {
                    output = output.Replace(" ", "0");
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
