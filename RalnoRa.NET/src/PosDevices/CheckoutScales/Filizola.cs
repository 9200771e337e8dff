/*
 * Sends a single request character to the scale, waits 250 ms, reads once and closes the port; the
 * attempts count is not used. A reply of at least six characters is split on spaces, and its first
 * two fields, stripped to digits, are read as gross weight and tare. The net weight is returned. A
 * reply that does not split into two fields falls back to its digits alone.
 */
using System;
using System.IO.Ports;
using System.Text.RegularExpressions;
using System.Threading;

namespace RalnoRa.PosDevices.CheckoutScales
{
    public class Filizola : WeightCheckoutScale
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


                Console.WriteLine("FilizolaRead: " + output);

                if (output.Length >= 6)
                {
                    var splited = output.Split(' ');

                    if (splited.Length >= 2)
                    {
                        splited[0] = Regex.Replace(splited[0], "[^\\d]", "");
                        splited[1] = Regex.Replace(splited[1], "[^\\d]", "");

                        int wholeWeight = 0;
                        int tare = 0;

                        // A field that does not parse leaves its value at zero, so an empty tare
                        // field makes the net equal to the gross.
                        int.TryParse(splited[0], out wholeWeight);
                        int.TryParse(splited[1], out tare);

                        Console.WriteLine("Filizola Values : {0} : {1}", splited[0], splited[1]);
                        Console.WriteLine("Filizola Values : {0} : {1}", wholeWeight, tare);

                        // A net of zero or less returns an empty string, the same value a failed
                        // read gives. Otherwise gross "01250" and tare "00050" give "01200".
                        if ((wholeWeight - tare) <= 0)
                        {
                            return "";
                        }
                        else
                        {
                            // The net weight is returned, padded to the width of the gross digits.
                            output = (wholeWeight - tare).ToString().PadLeft(splited[0].Length, '0');
                        }
                    }
                    else
                    {
                        output = Regex.Replace(output, "[^\\d]", "");
                        output = output.Replace(" ", "0");
                    }
                }
                else
                {
                    output = "";
                }

                Console.WriteLine("Filizola return {0}", output);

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
