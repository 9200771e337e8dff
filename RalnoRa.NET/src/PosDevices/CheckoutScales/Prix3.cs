/*
 * Polls the scale with the character of code 5 on the shared default port, reading after 100 ms. A
 * 7-character reply has its five inner characters turned into a weight with three decimals.
 * Prix3Light inherits this method unchanged and supplies only its own port settings.
 */
using System.IO.Ports;
using System.Threading;
using RalnoRa.Utils;

namespace RalnoRa.PosDevices.CheckoutScales
{
    public class Prix3 : WeightCheckoutScale
    {

        public override SerialPort OwnSerialPort => DefaultSerialPort;

        public override string GetWeight(int attempts)
        {
            string output = "";
            try
            {
                OwnSerialPort.Open();   
                for (int i = 0; i < attempts && output.Length != 7; i++)
                {
                    try
                    {
                        OwnSerialPort.Write(((char)0x05).ToString());
                        Thread.Sleep(100);
                        var readed = OwnSerialPort.ReadExisting();

                        if (readed.Length == 7)
                        {
                            // The first and last characters of the reply are dropped.
                            output = readed.Substring(1, 5);
                        }
                    }
                    catch (System.IO.IOException) { }
                }
                OwnSerialPort.Close();
                
                //Output fix
                if (output.Length == 5)
                {
                    output = output.Replace(' ', '0');
                    string decimals = output[2] + "" + output[3] + "" + output[4];
                    // Spaces become zeros first, so " 1250" gives "01250" and then "001.250".
                    output = 0 + "" + output[0] + "" + output[1] + "." + decimals;
                }
                
                return output;
            }
            catch (System.IO.IOException)
            {
                return "";
            }
        }  
    }
}
