/*
 * Sends the character of code 5, waits 250 ms, reads once and closes the port without using the
 * attempts count. A reply of at least seven characters has its spaces replaced by zeros and is
 * returned as text; a shorter reply comes back as read.
 */
using System.IO.Ports;
using System.Threading;
using RalnoRa.Utils;

namespace RalnoRa.PosDevices.CheckoutScales
{
    public class RubyRK100 : WeightCheckoutScale
    {
        public override SerialPort OwnSerialPort => DefaultSerialPort;

        public override string GetWeight(int attempts)
        {
            string output = "";
            decimal minWeight = 0;
            try
            {
                OwnSerialPort.Open();

                OwnSerialPort.Write("\x005");
                Thread.Sleep(250);
                output = OwnSerialPort.ReadExisting();

                OwnSerialPort.Close();

                if (output.Length >= 7)
                {
                      output = output.Replace(" ", "0");

                    StringUtils.TryGetDecimal(output, out minWeight);
                    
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
