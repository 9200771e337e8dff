/*
 * Reads a streaming scale without sending a request, every 200 ms. It accepts a line of exactly
 * seven characters and reformats it by dropping the fourth character and inserting a dot, so
 * "012X345" becomes "012.345".
 */
using System.IO.Ports;
using System.Threading;
using static RalnoRa.Utils.IniFile;

namespace RalnoRa.PosDevices.CheckoutScales
{
    public class MedinesPtiType0 : WeightCheckoutScale
    {
        public override SerialPort OwnSerialPort => DefaultSerialPort;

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
                        Thread.Sleep(200);
                        var readings = OwnSerialPort.ReadExisting().Split("\r\n".ToCharArray());

                        // Attempt i looks only at piece i of its own read, split on carriage
                        // returns and line feeds separately. So the first attempt checks the first
                        // piece, the second attempt the second piece, and so on.
                        if (i < readings.Length && readings[i].Length == 7)
                        {
                            output = readings[i];
                        }
                    }
                    catch (System.IO.IOException) { }
                }
                OwnSerialPort.Close();

                if (output.Length == 7)
                {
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
