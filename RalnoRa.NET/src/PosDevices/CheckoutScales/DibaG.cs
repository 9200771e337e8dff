/*
 * Polls the scale by writing the character with code 5 and reading after 100 ms, until a reply of
 * exactly 15 characters arrives or the attempts are used up. Five characters are cut from that
 * reply and formatted as a weight with three decimals.
 */
using System.IO.Ports;
using System.Threading;

namespace RalnoRa.PosDevices.CheckoutScales
{
    public class DibaG : WeightCheckoutScale
    {
        public override SerialPort OwnSerialPort => DefaultSerialPort;

        public override string GetWeight(int attempts)
        {
            string output = "";
            try
            {
                OwnSerialPort.Open();
                for (int i = 0; i < attempts && output.Length != 5; i++)
                {
                    try
                    {
                        OwnSerialPort.Write(((char)0x05).ToString());
                        Thread.Sleep(100);
                        var readed = OwnSerialPort.ReadExisting();

                        if (readed.Length == 15)
                        {
                            // Substring(5, 8) followed by Remove(0, 3) leaves the characters at
                            // indexes 8 to 12 of the reply.
                            output = readed.Substring(5, 8).Remove(0, 3);
                        }
                    }
                    catch (System.IO.IOException) { }
                }
                OwnSerialPort.Close();

                if (output.Length == 5)
                {
                    string decimals = output[2] + "" + output[3] + "" + output[4];
                    // For "12345" the result is "012.345".
                    output = 0 + "" + output[0] + "" + output[1] + "." + decimals;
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
