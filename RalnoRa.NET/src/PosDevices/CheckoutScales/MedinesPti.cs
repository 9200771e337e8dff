/*
 * Reads a streaming scale without sending a request, taking the first line of whatever arrived
 * every 100 ms. A first line of exactly 16 characters yields six characters from index 3, which
 * are reformatted as a weight. Read errors inside the loop are logged and the next attempt runs.
 */
using System.IO.Ports;
using System.Threading;
using RalnoRa.Utils;
using static RalnoRa.Utils.IniFile;

namespace RalnoRa.PosDevices.CheckoutScales
{
    public class MedinesPti : WeightCheckoutScale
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
                        Thread.Sleep(100);
                        var readed = OwnSerialPort.ReadExisting();
                        // Only the text before the first carriage return or line feed is checked;
                        // later lines in the same read are discarded.
                        readed = readed.Split("\r\n".ToCharArray())[0];

                        if (readed.Length == 16)
                        {
                            output = readed.Substring(3, 6);
                        }
                    }
                    catch (System.IO.IOException ex)
                    {
                        Log.Write(ex);
                    }
                }
                OwnSerialPort.Close();

                if (output.Length == 6)
                {
                    string decimals = output[2] + "" + output[3] + "" + output[4];
                    // For "12X345" the result is "012.345".
                    output = 0 + "" + output[0] + "" + output[1]+ "." + decimals;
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
