using System.IO.Ports;
using System.Threading;
using RalnoRa.Exceptions;
using RalnoRa.Utils;

namespace RalnoRa.PosDevices.CheckoutScales
{
    /// <summary>
    /// Class responsible for getting weight from TISA protocol scale.
    /// For every reading attempt, the balance send the weight automaticaly.
    /// 
    /// This class uses a cable converter Cable RJ45 - db9 converter (Male) + RS232(Male - Female).
    /// </summary>
    public class TISA : WeightCheckoutScale
    {
        public override SerialPort OwnSerialPort => DefaultSerialPort;

        /// <summary>
        /// Get weight from TISA SBP030-10-A scale.
        /// </summary>
        /// <returns> Weight of the item, or nothing</returns>
        public override string GetWeight(int attempts)
        {
            try
            {
                char[] commandString = new[] { '9', '8', '0', '0', '0', '0', '0', '1', '\r', '\n' };//Get WEIGHT ACTION
                string[] responseString = new string[3];

                OwnSerialPort.Open();

                // Each attempt sends the request three times. The loop stops as soon as all three
                // replies match exactly.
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

                if (responseString[0].Length >= 8)
                {
                    // Takes the 5 characters after the first 3 and prefixes "0". For example,
                    // "98012345..." gives "001.234".
                    responseString[0] = "0" + responseString[0].Substring(3, 5);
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
                // Close is called even when Open failed.
                if (OwnSerialPort != null)
                {
                    OwnSerialPort.Close();
                }
            }
        }
    }
}
