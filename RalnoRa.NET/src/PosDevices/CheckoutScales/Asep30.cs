/*
 * Reads the scale on the shared default port by writing a fixed request string and reading after
 * 100 ms. It repeats until a reply contains three digits, a dot and three digits, or until the
 * attempts run out. The reply is returned as read, without parsing, and any error inside an
 * attempt is swallowed so the next attempt runs.
 */
using System;
using System.IO.Ports;
using System.Text.RegularExpressions;
using System.Threading;
using RalnoRa.Utils;

namespace RalnoRa.PosDevices.CheckoutScales
{
    public class Asep30 : WeightCheckoutScale
    {
        public override SerialPort OwnSerialPort => DefaultSerialPort;

        public override string GetWeight(int attempts)
        {
            string output = "";
            try
            {
                OwnSerialPort.Open();
                for (int i = 0; !Regex.IsMatch(output, "[0-9]{3}\\.[0-9]{3}") && i < attempts; i++)
                {
                    try
                    {
                        OwnSerialPort.Write("<$>(0x24, 36d)\n");
                        Thread.Sleep(100);
                        output = OwnSerialPort.ReadExisting();
                        Console.WriteLine(output);
                        
                    }
                    catch (Exception) { }
                }
                OwnSerialPort.Close();

               
                return output;
            }
            catch (System.IO.IOException)
            {
                // A port that fails to open gives null here, not text.
                return null;
            }
        }
    }
}
