using System;
using System.IO.Ports;
using System.Threading;
using RalnoRa.Utils;

namespace RalnoRa.PosDevices.CheckoutScales
{    
    /// <summary>
    /// Class responsible for getting weight(Scale) from GRAMZFOC balances. This scale is connected
    /// to the machine with a serial port RS232.
    /// For every reading attempt, the balance send the weight automaticaly.  
    /// </summary>
    public class GRAMZFOC : WeightCheckoutScale
    {
        public override SerialPort OwnSerialPort => DefaultSerialPort;

        /// <summary>
        /// Get the weight from GRAMZFOC balances.
        /// </summary>
        /// <returns> Weight value or empty </returns>        
        public override string GetWeight(int attempts)
        {
            string weightValue = string.Empty;
            try
            {                
                OwnSerialPort.Open();
                // One request is sent. A second request is made only when the first reply has 5
                // characters or fewer.
                OwnSerialPort.Write("\u0011");
                Thread.Sleep(700); // Wait the balance to respond but also respect the timeout of the port.
                weightValue = OwnSerialPort.ReadExisting();
                if (weightValue.Length <= 5)
                {
                    OwnSerialPort.Write("\u0011");
                    Thread.Sleep(750); // Wait the balance to respond but also respect the timeout of the port.
                    weightValue = OwnSerialPort.ReadExisting();
                }

                // Replies shorter than 6 characters give an empty result.
                if (weightValue.Length >= 6)
                {
                    // Strips the control characters before slicing, so the offsets below count
                    // payload characters only.
                    string tempValue = weightValue.Replace("\u0015", "");
                    tempValue = tempValue.Replace("\u0002", "");
                    tempValue = tempValue.Replace("\u0003", "");

                    if (tempValue.Length >= 5)
                    {
                        // Skips the first character and treats everything up to the last 4
                        // characters as the integer part. The next 3 characters after that become
                        // the decimals.
                        string valueString = tempValue.Substring(1, tempValue.Length - 5);
                        string valueDecimal = tempValue.Substring(valueString.Length + 1, 3);

                        // The integer part is left-padded to at least 3 digits. For example,
                        // "X12345Y" gives "012,345".
                        while (valueString.Length < 3)
                        {
                            valueString = "0" + valueString;
                        }
                                               
                        weightValue = valueString + "," + valueDecimal;
                        Console.WriteLine("GRAMZFOC Values : {0}", weightValue);
                    }
                    
                }
                else
                {
                    weightValue = "";
                }

            }
            catch (Exception erro)
            {
                Log.Write(erro);
            }
            finally
            {
                if ((OwnSerialPort != null) && OwnSerialPort.IsOpen)
                {
                    OwnSerialPort.Close();
                }
            }
            return weightValue;
        }

    }    
}
