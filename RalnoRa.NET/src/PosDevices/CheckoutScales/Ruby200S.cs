/*
 * Sends the character of code 5, waits 250 ms, reads once and closes the port, ignoring the
 * attempts count. A reply of at least seven characters is reduced to its digits alone; a shorter
 * reply is returned unchanged.
 */
using System.IO.Ports;
using System.Text.RegularExpressions;
using System.Threading;

namespace RalnoRa.PosDevices.CheckoutScales
{
    public class Ruby200S : WeightCheckoutScale
    {
        public override SerialPort OwnSerialPort => DefaultSerialPort;

        public override string GetWeight(int attempts)
        {
            string output = "";
            try
            {
                OwnSerialPort.Open();

                OwnSerialPort.Write("\x005");
                Thread.Sleep(250);
                output = OwnSerialPort.ReadExisting();

                OwnSerialPort.Close();

                if (output.Length >= 7)
                {
                    output = Regex.Replace(output, @"[^\d]", "");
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
