using System;
using System.IO.Ports;
using RalnoRa.Utils;

namespace RalnoRa.PosDevices.CheckoutScales
{    
    /// <summary>
    /// Class responsible for getting weight(Scale) from dibal GSERIES balances. This scale is connected
    /// to the machine with a serial port RS232.
    /// For every reading attempt, the balance send the weight automaticaly.
    /// </summary>
    public class DibalGSeries : WeightCheckoutScale
    {
        private SerialPort _ownSerialPort;

        public override SerialPort OwnSerialPort => _ownSerialPort ?? (_ownSerialPort = new SerialPort
        {
            PortName = IniFile.TerminalConfiguration.TradeBalancePort,
            BaudRate =  9600,
            Parity = Parity.Even,
            DataBits = 8,
            StopBits = StopBits.One,
            ReadTimeout = 500
        });

        /// <summary>
        /// Get the weight from Dibal GSERIES (69-600,69-300 or 69-1500 model) balances.
        /// </summary>
        /// <returns> Weight value or empty string (when is not possible to read the weight) </returns>
        public override string GetWeight(int attempts)
        {
            try
            {
                char[] commandString = new[] { 'D', '\r', '\n' };//Get WEIGHT ACTION
                string weightString = string.Empty;

                OwnSerialPort.Open();

                OwnSerialPort.Write(commandString, 0, commandString.Length);
                System.Threading.Thread.Sleep(500); // Wait the balance to send back the value read.
                weightString = OwnSerialPort.ReadExisting();

                // 3 Characters Less than Toledoscales.
                weightString = (weightString.Replace("\r", "").Replace("\n", "")
                                            .Replace("+", "").Replace("-", "").Replace(" ", ""));
                // Seven zeros are put in front of the reply. Even an empty reply returns
                // "0000000".
                return "0000000" + weightString;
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
