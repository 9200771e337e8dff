/*
 * Reads a scale that sends weights without being asked: it opens the port, waits 150 ms, takes
 * whatever has arrived and closes the port again. It sends no request and never uses the attempts
 * count. The buffer is split at carriage returns, and the first line holding a weight above zero
 * and at most 150 is chosen. Two reply formats are told apart by control characters in the data.
 */
using System;
using System.IO.Ports;
using System.Text.RegularExpressions;
using RalnoRa.Utils;
using static RalnoRa.Utils.IniFile;

namespace RalnoRa.PosDevices.CheckoutScales
{
    public class B0CheckoutContinuousMode : WeightCheckoutScale
    {
        // One port for the whole read: Open, Write and Read must reach the same port.
        private SerialPort _ownSerialPort;

        public override SerialPort OwnSerialPort
        {
            get
            {
                return _ownSerialPort ?? (_ownSerialPort = new SerialPort()
                {
                    PortName = TerminalConfiguration.TradeBalancePort,
                    BaudRate = 9600,
                    Parity = Parity.None,
                    DataBits = 8,
                    StopBits = StopBits.Two,
                    ReadTimeout = 500,
                });
            }
        }

        public override string GetWeight(int attempts)
        {
            string output = "0";
            string[] readings = new string[0];

            try
            {
                OwnSerialPort.Open();
                System.Threading.Thread.Sleep(150);
                var readed = OwnSerialPort.ReadExisting();
                bool isOldProtocol = true;
                if (!string.IsNullOrEmpty(readed))
                {
                    readings = readed.Split('\r');
                    // If the data holds a character with code 2 or 4, each line is searched for a
                    // number with a decimal point. Otherwise all non-digits are stripped and the
                    // digits are read as thousandths.
                    isOldProtocol = readed.Contains(((char)2).ToString()) || readed.Contains(((char)4).ToString());
                }

                OwnSerialPort.Close();

                if (readings.Length >= 1)
                {
                    string weight = string.Empty;

                    foreach (var value in readings)
                    {
                        if (isOldProtocol)
                        {
                            // The pattern needs a dot followed by one to three digits, so a line
                            // "ST 1.250kg" gives "1.250" while a line with no dot is skipped.
                            weight = Regex.Match(value, @"\d+(\.\d{1,3})").Value;

                            if (string.IsNullOrEmpty(weight))
                            {
                                continue;
                            }

                            decimal num = StringUtils.StringToDecimal(weight);
                            if (num == 0 || num > 150)
                            {
                                continue;
                            }
                            output = num.ToString();
                            break;
                        }
                        else
                        {
                            weight = Regex.Replace(value, @"[^\d]", "");
                            if (!string.IsNullOrEmpty(weight))
                            {
                                // Digits "01250" give 1250 / 1000 = 1.25. A digit string beyond
                                // int's range makes Convert.ToInt32 throw an OverflowException,
                                // which propagates to the caller.
                                decimal num =  Convert.ToInt32(weight) / (decimal)(Math.Pow(10, 3));

								if (num == 0 || num > 150)
								{
									continue;
								}
								output = num.ToString();
                                
                                break;
                            }
                        }
                    }
                }

                // With no accepted line the result is "0" padded to "0000000"; an accepted 1.25
                // becomes "0001.25" where the culture writes a dot.
                return output.PadLeft(7, '0');
            }
            catch (System.IO.IOException)
            {
                return "";
            }
        }
    }
}
