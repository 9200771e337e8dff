using System;
using System.IO.Ports;
using System.Threading;
using RalnoRa.Utils;

namespace RalnoRa.PosDevices.CheckoutScales
{    
    /// <summary>
    /// This is for generic scales that send a continuous string over the port (Ex. Dibal GS310) 
    /// For every reading attempt, the balance Sends a string on continuous mode
    /// </summary>
    public class Continuous : WeightCheckoutScale
    {
        public override SerialPort OwnSerialPort => DefaultSerialPort;

        /// <summary>
        /// Get the weight (or any other informartion) from generic-continuous balances.
        /// </summary>
        /// <param name="attempts">Quantity of tries to get a value before considering the balance to be a faul</param>
        /// <returns> Value send by balance or string.Empty When not possible to read it</returns>        
        public override string GetWeight(int attempts)
        {
            try
            {
                OwnSerialPort.Open();

                // Strings will be stored
                // string[0] 
                // string[1]
                // Index        0) '<STX>0000aa<sp>n_<sp><ETX>
                // Index        1) '<STX>0000bb<sp>n_<sp><ETX>
                //
                // We will find the double occuance check header and Footer and then Filter Values

                for (int readingRepeatIdx = 0; readingRepeatIdx < 3; readingRepeatIdx++)
                {
                    string readingString1 = ReadString(OwnSerialPort);
                    string readingString2 = ReadString(OwnSerialPort);

                    // This is a very safe approach we check correctly each read string !
                    if (!String.IsNullOrEmpty(readingString1)
                         && !String.IsNullOrEmpty(readingString2)
                         && readingString1.Equals(readingString2, StringComparison.InvariantCultureIgnoreCase)
                       )
                    {
                        // The digits are left-padded to 6 and split 3.3. Only the first 6 digits
                        // are used, so any extra digits are dropped.
                        readingString1 = StringUtils.GetDigitsFromString(readingString1);
                        while (readingString1.Length < 6)
                        {
                            readingString1 = "0" + readingString1;
                        }
                        return readingString1.Substring(0, 3) + "." + readingString1.Substring(3, 3);
                    }
                }

                // if no value was capture in the 3 reading indexes return an empty value
                return String.Empty;
            }
            catch (System.IO.IOException)
            {
                return string.Empty;
            }
            finally
            {
                if (OwnSerialPort != null)
                {
                    OwnSerialPort.Close();
                }
            }
        }


        /// <summary>
        /// Collects up to three reads, waiting 50, 100 and 150 ms. It returns the text after the
        /// STX and up to and including the ETX, or an empty string if no complete frame is found.
        /// </summary>
        private string ReadString(SerialPort port)
        {
            string portString = string.Empty;
            int firstIdx = -1;
            int lastIdx = -1;

            for (int i = 1; i <= 3; i++)
            {
                portString += port.ReadExisting();
                Thread.Sleep(i * 50);
                portString += port.ReadExisting();

                if (!String.IsNullOrEmpty(portString))
                {

                    Console.WriteLine("Scale Continuous Reading: {0}", portString);
                    
                    // Only the first STX and the first ETX are used. If the ETX comes before the
                    // STX, the buffer is thrown away and the next read starts over.
                    firstIdx = portString.IndexOf('\u0002');
                    lastIdx = portString.IndexOf('\u0003');
                    
                    if ((firstIdx >= 0) && (lastIdx > firstIdx))
                    {
                        // The length lastIdx-firstIdx keeps the ETX character in the result. This
                        // is harmless because callers keep only the digits.
                        portString = portString.Substring(firstIdx+1,lastIdx-firstIdx);
                        Console.WriteLine("Scale Continuous Format: {0}", portString);
                        break;
                    }
                    else
                    {
                        portString = string.Empty;
                    }
                }
            }
            return portString;
        }
    }
    
}
