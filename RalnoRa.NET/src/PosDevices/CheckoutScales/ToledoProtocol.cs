using System.IO.Ports;
using System.Threading;
using RalnoRa.Exceptions;
using RalnoRa.Utils;

namespace RalnoRa.PosDevices.CheckoutScales
{    
    /// <summary>
    /// Class responsible for getting weight from Toledo scale.
    /// This one uses the standard protocol create by the company.
    /// For every reading attempt, the balance send the weight automaticaly.
    /// </summary>
    public class ToledoProtocol : WeightCheckoutScale
    {
        public override SerialPort OwnSerialPort => DefaultSerialPort;

        /// <summary>
        /// Get weight from TOLEDO NORM-30 BHXJ scale using Toledo protocol.
        /// </summary>
        /// <returns> Weight of the item, or nothing</returns>        
        public override string GetWeight(int attempts)
        {
            try
            {
                char[] commandString = new[] { 'W', '\u0002', '\r', '?' };//Get WEIGHT ACTION
                string[] responseString = new string[3];

                OwnSerialPort.Open();

                // Same stability rule as the TISA scale: three identical replies per attempt,
                // stopping at the first attempt where all three match.
                for (int i = 0; i < attempts; i++)
                {
                    for (int j = 0; j < 3; j++)
                    {
                        OwnSerialPort.Write(commandString, 0, commandString.Length);
                        Thread.Sleep(50); // Wait the balance to send back the value read.
                        responseString[j] = OwnSerialPort.ReadExisting();
                    }

                    if ((responseString[0] == responseString[1]) && (responseString[1] == responseString[2]))
                    {
                        break;
                    }
                }

                // A little bit frustrating but it is safer for the user
                if ((responseString[0] != responseString[1])
                     || (responseString[1] != responseString[2])
                     || (StringUtils.StringToDecimalIgnoreErrors(StringUtils.GetDigitsFromString(responseString[0])) <= 0) // this is not the best place but we do not want to spread scale stuff
                     ) // every scale implementation return  a empty string causing a popup to be displayed);
                {
                    throw new UnstableWeightReadingException(StringUtils.StringToDecimalIgnoreErrors(StringUtils.GetDigitsFromString(responseString[0])));
                }

                responseString[0] = StringUtils.GetDigitsFromString(responseString[0]);

                // After padding, the length is always at least 6, so the else branch below is
                // never taken.
                while (responseString[0].Length < 6)
                {
                    responseString[0] = "0" + responseString[0];
                }

                if (responseString[0].Length >= 6)
                {
                    // Only the first 6 digits are used. For example, "1234" becomes "000001" and
                    // is returned as "000.001"…
                    return responseString[0].Substring(0, 3) + "." + responseString[0].Substring(3, 3);
                }
                else
                {
                    return string.Empty;
                }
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
    }
}
