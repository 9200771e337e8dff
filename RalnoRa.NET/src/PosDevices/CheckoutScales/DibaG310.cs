/*
 * Requests the weight by writing "D" with a carriage return and line feed, then waits 1250 ms
 * before reading, so each attempt takes over a second. Six characters from index 2 of any reply at
 * least eight characters long are kept and reformatted as a weight string. On a port error the
 * port is closed if it is still open.
 */
using System;
using System.IO.Ports;
using System.Threading;

namespace RalnoRa.PosDevices.CheckoutScales
{
    public class DibaG310 : WeightCheckoutScale
    {
        public override SerialPort OwnSerialPort => DefaultSerialPort;

        public override string GetWeight(int attempts)
        {
            string textOutput = "";
            try
            {
                OwnSerialPort.Open();
                for (int i = 0; i < attempts && textOutput.Length != 6; i++)
                {
                    try
                    {
                        //get values from scale
                        OwnSerialPort.Write(("D"+"\r\n").ToString());
                        Thread.Sleep(1250);
                        var readed = OwnSerialPort.ReadExisting();

                        //remove received button code
                        readed = readed.Length >= 8 ? readed.Substring(2, 6) : "";
                        if (readed.Length == 6)
                        {
                            textOutput = readed;
                        }
                    }
                    catch (System.IO.IOException) { }
                }
                OwnSerialPort.Close();

                //parse and build output
                if (textOutput.Length == 6)
                {
                    int res = 0;
                    if (!int.TryParse(textOutput[0] + "", out res))
                    {
                        // Every occurrence of a non-digit first character is replaced by "0", not
                        // just the first position. So "X12345" becomes "012345" and then
                        // "001.345", since index 2 is dropped.
                        textOutput = textOutput.Replace(textOutput[0] + "", "0");
                    }
                    string decimals = textOutput[3] + "" + textOutput[4] + "" + textOutput[5];
                    textOutput = 0 + "" + textOutput[0] + "" + textOutput[1] + "." + decimals;
                }

                return textOutput;
            }
            catch (System.IO.IOException)
            {
                if (OwnSerialPort != null && OwnSerialPort.IsOpen)
                {
                    OwnSerialPort.Close();
                }
                return "";
            }
        }
    }
}
