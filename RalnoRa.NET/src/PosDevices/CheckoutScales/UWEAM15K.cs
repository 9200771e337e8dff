/*
 * Reads a weight from a scale that sends unprompted on the default port. Each attempt waits 100
 * ms, adds new data to a buffer, splits the whole buffer on CR CR LF and checks the entry numbered
 * by the attempt. A 7-character entry is turned into the dotted result; otherwise "" is returned.
 */
using System.IO.Ports;
using System.Threading;
using static RalnoRa.Utils.IniFile;

namespace RalnoRa.PosDevices.CheckoutScales
{
    /// <summary>
    /// Readings are accumulated and split on "\r\r\n". The entry at the attempt's position is
    /// checked.
    /// </summary>
    public class UWEAM15K : WeightCheckoutScale
    {
        public override SerialPort OwnSerialPort => DefaultSerialPort;

        public override string GetWeight(int attempts)
        {
            string output = "";
            try
            {
                OwnSerialPort.Open();
                int i = 0;
                string all_readings = "";
                // A match is 7 characters, so this test stays true and every attempt runs, with a
                // later match replacing an earlier one.
                for (; i < attempts && output.Length != 6; i++)
                {
                    try
                    {
                        Thread.Sleep(100);
                        all_readings += OwnSerialPort.ReadExisting();
                        
                        // Empty entries keep their places. The bounds check below lets a short
                        // buffer skip an attempt without an exception.
                        var readings = all_readings.Split(new string[] { "\r\r\n" }, System.StringSplitOptions.None);

                        // Only 7-character entries are taken.
                        if (i < readings.Length && readings[i].Length == 7)
                        {
                            output = readings[i];
                        }
                    }
                    catch (System.IO.IOException)
                    {
                    }
                }
                OwnSerialPort.Close();

                if (output.Length == 7)
                {
                    // Position 3 becomes the dot. For example "012x345" gives "012.345".
                    string decimals = output[4] + "" + output[5] + "" + output[6];
                    output = output[0] + "" + output[1] + "" + output[2] + "." + decimals;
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
