using System.IO.Ports;
using System.Threading;
using RalnoRa.Utils;

namespace RalnoRa.PosDevices.CheckoutScales
{
    /// <summary>
    /// Class responsible for getting weight from Toledo scale.
    /// This one uses the standard protocol create by the company.
    /// For every reading attempt, the balance send the weight automaticaly.
    /// </summary>
    public class ToledoProtocol2 : WeightCheckoutScale
    {
        public override SerialPort OwnSerialPort => DefaultSerialPort;

        /// <summary>
        /// Get weight from TOLEDO using Toledo protocol.
        /// </summary>
        /// <returns> Weight of the item, or nothing</returns>        
        public override string GetWeight(int attempts)
        {
            try
            {
                char[] commandString = new[] { 'W', '\u0002', '\r', '?' };//Get WEIGHT ACTION
                string weightString = string.Empty;

                OwnSerialPort.Open();

                // A single request with no retry and no stability check; the attempts value is not
                // used.
                OwnSerialPort.Write(commandString, 0, commandString.Length);
                Thread.Sleep(500); // Wait the balance to send back the value read.
                weightString = OwnSerialPort.ReadExisting();

                weightString = StringUtils.GetDigitsFromString(weightString);

                while (weightString.Length < 6)
                {
                    weightString = "0" + weightString;
                }


                // Padding guarantees at least 6 digits, so only the first branch is ever reached.
                // For example, "1500" becomes "001.500".
                if (weightString.Length >= 6)
                {
                    return weightString.Substring(0, 3) + "." + weightString.Substring(3, 3);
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
