/*
 * Reads a scale that streams lines ending in carriage return and line feed, without sending any
 * request. Every 500 ms it appends whatever arrived and, once a line break has been seen, keeps
 * only the last complete line. A kept line longer than eight characters yields the seven
 * characters from index 3, and a line of exactly seven is taken whole.
 */
using System.IO.Ports;
using System.Threading;
using RalnoRa.Utils;

namespace RalnoRa.PosDevices.CheckoutScales
{
    public class DS700E : WeightCheckoutScale
    {
        public override SerialPort OwnSerialPort => DefaultSerialPort;

        public override string GetWeight(int attempts)
        {
            string textOutput = "";
            try
            {
                OwnSerialPort.Open();
                int i = 0;
                string full = "";
                for (; i < attempts && textOutput.Length != 7; i++)
                {
                    try
                    {
                        Thread.Sleep(500);
                        full += OwnSerialPort.ReadExisting();
                        if (full.Contains("\r\n"))
                        {
                            // The buffer is replaced by the last complete line received.
                            string[] lines = full.Split(new[] { "\r\n" }, System.StringSplitOptions.None);
                            // The text after the final break, possibly empty, sits at Length - 1,
                            // so Length - 2 is the line before it. Any partial data after that
                            // line is dropped from the buffer.
                            full = lines[lines.Length - 2];
                            if (full.Length > 8)
                            {
                                Log.Write(full);
                                var readings = full.Substring(3, System.Math.Min(7, full.Length - 3));
                                if (readings.Length == 7)
                                {
                                    textOutput = readings;
                                }
                            }
                            else if (full.Length == 7)
                            {
                                textOutput = full;
                            }

                        }
                    }
                    catch (System.IO.IOException) { }
                }
                OwnSerialPort.Close();

                if (textOutput.Length == 7)
                {
                    textOutput = textOutput.Replace(" ", "0");
                    string kgs = textOutput[4] + "" + textOutput[5] + "" + textOutput[6];
                    // Spaces become zeros and index 3 is dropped, so " 12X345" becomes "012.345".
                    textOutput = textOutput[0] + "" + textOutput[1] + "" + textOutput[2] + "." + kgs;
                }

                return textOutput;
            }
            catch (System.IO.IOException)
            {
                return "";
            }
        }
    }
}
