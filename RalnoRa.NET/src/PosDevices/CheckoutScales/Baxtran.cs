/*
 * Reads a weight from a price-computing scale over a serial port. Each attempt sends a 10-byte
 * frame holding the item price and an XOR checksum, then a second 2-byte command, waits, and takes
 * the weight digits from an 18-byte reply. The port is built once per instance from the terminal
 * configuration and is opened and closed inside each GetWeight call. The result looks like
 * "001.250", or is empty when no reply matched.
 */
using System;
using System.IO.Ports;
using System.Text;
using System.Threading;
using RalnoRa.Exceptions;
using RalnoRa.Utils;

namespace RalnoRa.PosDevices.CheckoutScales
{    
    /// <summary>
    /// Class responsible for getting weight from Baxtran scale.
    /// This one uses the standard protocol create by the company..
    /// For every reading attempt, the balance send the weight automaticaly.
    /// </summary>
    public class Baxtran : WeightWithItemPriceCheckoutScale
    {
        /// <summary>
        /// Created on first access to OwnSerialPort and then reused; its 200 ms ReadTimeout is also
        /// the wait before each reply is read.
        /// </summary>
        private SerialPort _ownSerialPort;

        public override SerialPort OwnSerialPort => _ownSerialPort ?? (_ownSerialPort = new SerialPort
        {
            PortName = IniFile.TerminalConfiguration.TradeBalancePort,
            BaudRate =  9600,
            Parity = Parity.None,
            DataBits = 8,
            StopBits = StopBits.One,
            ReadTimeout = 200
        });

        /// <summary>
        /// Get weight from Baxtran BPack scale using Baxtran protocol.
        /// </summary>
        /// <returns> Weight of the item, or nothing</returns>        
        public override string GetWeight(int attempts)
        {
            string weightString = "";

            // A zero or negative price is sent as 1.
            if (_itemPrice <= 0)
            {
                _itemPrice = 1;
            }

            // The price is scaled to hundredths and truncated, then left-padded to five digits, so
            // 12.34 gives 1234 and then "01234". Anything longer than five digits, such as from a
            // price of 1000 or more, is sent as "00000".
            int temp = (int)((_itemPrice) * 100);
            string valueTemp = temp.ToString().PadLeft(5, '0');
            valueTemp = valueTemp.Length > 5 ? "0".PadLeft(5, '0') : valueTemp;

            byte[] tempCommand = Encoding.ASCII.GetBytes(valueTemp);

            try
            {
                OwnSerialPort.Open();

                for (int i = 0; i < attempts; i++)
                {
                    try
                    {
                        byte[] buffer = { 0x39, 0x38, 0, 0, 0, 0, 0, 0, 0x0D, 0x0A };

                        if (tempCommand.Length == 5)
                        {
                            for (int k = 0; k < 5; k++)
                            {
                                buffer[k + 2] = tempCommand[k];
                            }
                        }

                        // Byte 7 starts at zero, so after this loop it holds the XOR of bytes 0
                        // through 6.
                        for (int j = 0; j < 7; j++)
                        {
                            buffer[7] = (byte)(buffer[7] ^ buffer[j]);
                        }

                        OwnSerialPort.Write(buffer, 0, buffer.Length);
                        Thread.Sleep(100);

                        buffer = new byte[] { 0x04, 0x05 };
                        OwnSerialPort.Write(buffer, 0, buffer.Length);
                        Thread.Sleep(OwnSerialPort.ReadTimeout);

                        byte[] returnBuffer = new byte[OwnSerialPort.BytesToRead];

                        OwnSerialPort.Read(returnBuffer, 0, OwnSerialPort.BytesToRead);

                        // Only an 18-byte reply with the expected bytes at indexes 2 and 8 is
                        // accepted. The loop keeps running after a success, so a later accepted
                        // reply replaces an earlier one.
                        if ((returnBuffer.Length == 18) &&
                            (returnBuffer[2] == 48) &&
                            (returnBuffer[8] == 48)
                           )
                        {
                            weightString = Encoding.ASCII.GetString(returnBuffer).Substring(3, 5);
                        }

                    }
                    catch (System.IO.IOException)
                    {
                        continue;
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                }

                OwnSerialPort.Close();

                // Spaces become zeros, and the digits are split into two whole and three decimal
                // digits after a leading zero, so " 1250" gives "001.250".
                if (weightString.Length == 5)
                {
                    weightString = weightString.Replace(' ', '0');
                    var decimalValue = (weightString[2].ToString() + weightString[3].ToString() + weightString[4].ToString());
                    weightString = (0.ToString() + weightString[0].ToString() + weightString[1].ToString()) + "." + decimalValue;
                }

                return weightString;
            }
            catch (System.IO.IOException)
            {
                return string.Empty;
            }
        }
    }
}
