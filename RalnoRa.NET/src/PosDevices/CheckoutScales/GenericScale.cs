/*
 * Reads a scale by running a script taken from configuration. GetWeight splits
 * IniFile.ScaleCommand on spaces and runs the tokens in order. Tokens that contain "<<" go to
 * ExecuteCommand, which opens, closes, waits or reads the port. Every other token is a decimal
 * character code written as one character. The text from all reads is joined, and
 * BuildScaleValueString then keeps only its digits, fits them to ScaleReadLen, can reverse them
 * and inserts the decimal point. The script must open the port before it writes or reads, and it
 * should close the port itself, because GetWeight closes the port only when an exception occurs.
 */
using System;
using System.IO.Ports;
using System.Text.RegularExpressions;
using System.Threading;
using RalnoRa.Utils;

namespace RalnoRa.PosDevices.CheckoutScales
{
    /// <summary>
    /// Class responsible for getting weight from (HoneyWell, Kretz, Custom) scale.
    /// These scales are connected with a serial port.
    /// </summary>
    public class GenericScale : WeightCheckoutScale
    {
        /// <summary>
        /// Created on first access, with every serial setting read from configuration. Parity and
        /// stop bits are stored as integers and cast to the enum types.
        /// </summary>
        private SerialPort _ownSerialPort;

        public override SerialPort OwnSerialPort => _ownSerialPort ?? (_ownSerialPort = new SerialPort
        {
            PortName = IniFile.TerminalConfiguration.TradeBalancePort,
            BaudRate = IniFile.ScaleBaudrate,
            Parity = (Parity)IniFile.ScaleParity,
            DataBits = IniFile.ScaleDatabits,
            StopBits = (StopBits)IniFile.ScaleStopbits,
            ReadTimeout = IniFile.ScaleReadTimeout,
            WriteTimeout = IniFile.ScaleWriteTimeout
        });

        public override string GetWeight(int attempts)
        {
            // For example, "<<OPEN>> 87 <<WAIT=300>> <<READ>> <<CLOSE>>" opens the port, writes
            // the character with code 87, waits 300 ms, reads what has arrived and closes the
            // port.
            var ScaleCommand = IniFile.ScaleCommand;
            string[] words;
            string returnString = "";
            try
            {
                words = ScaleCommand.Split(' ');
                for (int i = 0; i < words.Length; i++)
                {
                    if (words[i].Contains("<<"))
                    {
                        returnString += ExecuteCommand(OwnSerialPort, words[i]);
                    }
                    else
                    {
                        Console.WriteLine("Sending Char..." + words[i]);
                        // A token that is not a number throws here, and the catch below stops the
                        // rest of the script and closes the port itself.
                        char Dchar = (char)Convert.ToInt32(words[i]);
                        OwnSerialPort.Write(new char[] { Dchar }, 0, 1);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                Console.WriteLine(ex.Message.ToString());
                if ((_ownSerialPort != null) && (_ownSerialPort.IsOpen))
                {
                    _ownSerialPort.Close();
                }
            }

            // Any minus sign in the raw reading returns six zeros at once, without the formatting
            // below.
            if (returnString.Contains("-"))
            {
                return "000000";
            }
            returnString = BuildScaleValueString(returnString, Convert.ToInt32(IniFile.ScaleDecimalPosition));
            // Pads on the right with zeros and then cuts to seven characters, so "012.34" becomes
            // "012.340" and "0123.456" becomes "0123.45".
            return (returnString + "0000000").Substring(0, 7);
        }

        /// <summary>
        /// Strips the "&lt;&lt;" and "&gt;&gt;" markers and any spaces, then splits on '=' into a
        /// command name and an optional value, so "&lt;&lt;WAIT=300&gt;&gt;" gives "WAIT" and
        /// "300". The name is matched without regard to case. Only READ returns text; every other
        /// command returns an empty string.
        /// </summary>
        private string ExecuteCommand(SerialPort port, string commandString)
        {

            string buffer = "";
            //<<COMMAND>> == <<PARAMETER>=<VALUE>>
            string[] commandArray;
            string commandValue = "";
            int sleepValue = 100;

            commandString = commandString.Replace("<<", "");
            commandString = commandString.Replace(">>", "");
            commandString = commandString.Replace(" ", "");
            commandArray = commandString.Split('=');
             
            if ((commandArray != null) && (commandArray.Length > 0))
            {
                commandString = commandArray[0];
                if (commandArray.Length >= 2)
                {
                    commandValue = commandArray[1];
                }
            }
            switch (commandString.ToUpper())
            {
                case "OPEN":
                    Console.WriteLine("Opening port...");
                    port.Open();
                    break;
                case "CLOSE":
                    Console.WriteLine("Closing...");
                    if ((port != null) && (port.IsOpen))
                    {
                        port.Close();
                    }
                    break;
                case "WAIT":
                case "SLEEP":
                    Console.WriteLine("Sleeping..." + commandValue);
                    // A missing or non-numeric value falls back to a 100 ms wait.
                    if (!int.TryParse(commandValue, out sleepValue))
                    {
                        sleepValue = 100;
                    }
                    Thread.Sleep(sleepValue);
                    break;
                case "READ":
                    try
                    {
                        Console.WriteLine("ReadExisting...");
                        // A read error is only written to the console and gives an empty result,
                        // so the rest of the script still runs.
                        buffer = port.ReadExisting();
                    }
                    catch (Exception PortDataReadException)
                    {
                        Console.WriteLine("Error Reading Port Data:\n" + PortDataReadException.Message.ToString());
                    }
                    break;
                default:
                    Console.WriteLine("[%1]Unknown Function or Value using ViewUtils.scale.", commandString);
                    Log.Write("Unknown Function or Value using ViewUtils.scale.");
                    break;
            }

            return buffer;
        }

        /// <summary>
        /// For example, with ScaleReadLen 6 and position 3, the raw text " 1.25kg" gives the digits
        /// "125", then "125000" after padding, and "125.000" as the result.
        /// </summary>
        private static string BuildScaleValueString(string valueString, int position)
        {
            Console.WriteLine("Scale Read:" + valueString);
            valueString = Regex.Replace(valueString, "[^\\d]", "");
            if (valueString.Length > IniFile.ScaleReadLen)
            {
                // Keeps the leftmost digits when the reading is too long.
                valueString = valueString.Substring(0, IniFile.ScaleReadLen);
            }
            else if (valueString.Length < IniFile.ScaleReadLen)
            {
                int idx;
                // This pads with zeros up to ScaleReadLen. For example, "12" with a length of 6
                // becomes "120000".
                for (idx = valueString.Length; idx < IniFile.ScaleReadLen; idx++)
                {
                    valueString += "0";
                }
            }

            // Reversal happens after padding, so any padding zeros end up at the front.
            if (IniFile.ScaleReverse)
            {
                try
                {
                    Console.WriteLine("Reverse String!");
                    Char[] charArray = valueString.ToCharArray();
                    Array.Reverse(charArray);
                    valueString = new String(charArray);
                }
                catch (Exception ReverseException)
                {
                    Console.WriteLine("Error Reversing." + ReverseException.ToString());
                }
            }

            // The point is inserted only when the position lies between 1 and ScaleReadLen minus
            // 1. Otherwise a "0" is appended and no point is added.
            if ((position > 0) && position < IniFile.ScaleReadLen)
            {
                valueString = valueString.Substring(0, position) + "." + valueString.Substring(position, valueString.Length - position);
            }
            else
            {
                Console.WriteLine("Scale decimal separator position definition Invalid!");
                valueString += 0;
            }
            Console.WriteLine("Scale Final Value:" + valueString);
            return valueString;
        }
    }
}
