/*
 * Reads a streaming scale without sending a request, waiting 100 ms per attempt and appending what
 * arrived to a buffer. Each attempt keeps only piece i of that buffer, split on carriage returns
 * and line feeds, and takes seven characters from index 3 of it. The first seven found are
 * reformatted as a weight with three decimals.
 */
using System.IO.Ports;
using System.Threading;

namespace RalnoRa.PosDevices.CheckoutScales
{
    public class DataValueCO1 : WeightCheckoutScale
    {
        public override SerialPort OwnSerialPort => DefaultSerialPort;

        public override string GetWeight(int attempts)
        {
            string textOutput = "";
            try
            {
                OwnSerialPort.Open();
                int i = 0;
                string readed = "";
                for (; i < attempts && textOutput.Length != 7; i++)
                {
                    try
                    {
                        Thread.Sleep(100);
                        readed += OwnSerialPort.ReadExisting();
                        // Splitting on each of the two characters separately leaves an empty piece
                        // between them. Too few pieces throw IndexOutOfRangeException and too
                        // short a piece throws ArgumentOutOfRangeException; both are swallowed so
                        // the next attempt runs.
                        readed = readed.Split("\r\n".ToCharArray())[i];
                        var readings = readed.Substring(3, 7);
                        if (readings.Length == 7)
                        {
                            textOutput = readings;
                        }
                    }
                    catch (System.IO.IOException) { }
                    catch (System.IndexOutOfRangeException) { }
                    catch (System.ArgumentOutOfRangeException) { }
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
