using System;
using System.IO.Ports;
using System.Threading;
using RalnoRa.Utils;

namespace RalnoRa.PosDevices.CheckoutScales
{
    /// <summary>
    /// Class responsible for getting weight from CAS Er Plus scale. This scale is connected
    /// to the machine with a serial port RS232.
    /// For every reading attempt, the balance send the weight automaticaly.
    /// </summary>
    public class CASErPLUS : WeightCheckoutScale
    {
        public override SerialPort OwnSerialPort => DefaultSerialPort;

        public override string GetWeight(int attempts)
        {
            try
            {
                OwnSerialPort.Open();

                var readValue = "";
                var readValueFiltered = "";

                decimal decimalValue = 0;
                bool dotCommaFound = false;
                for (int idx = 0; idx < attempts; idx++)
                {
                    // Sends the two-byte request on every attempt, then waits 200 ms for the
                    // reply.
                    OwnSerialPort.Write(new byte[] { 0x05, 0x11 }, 0, 2);

                    Thread.Sleep(200);
                    readValue = OwnSerialPort.ReadExisting();
                    // Only replies that contain "S" are parsed; any other reply moves on to the
                    // next attempt.
                    if (!string.IsNullOrEmpty(readValue)
                         && (readValue.Contains("S"))
                         )
                    {
                        readValueFiltered = "";
                        dotCommaFound = false;
                        // Keeps digits and the first '.' or ',' that follows at least one digit,
                        // and drops every other character. For example, "S .1,25kg" becomes
                        // "1,25".
                        foreach(char letter in readValue)
                        {
                            if ((dotCommaFound == false)
                                && ((letter == '.') || (letter == ','))
                               )
                            {
                                if (!string.IsNullOrEmpty(readValueFiltered))
                                {
                                    readValueFiltered += letter.ToString();
                                    dotCommaFound = true;
                                } // if there is a dot before there is any number, ignore the dot
                            }
                            if ((letter >= '0') && (letter <= '9'))
                            {
                                readValueFiltered += letter.ToString();
                            } // remove all other chars
                        }
                        // A zero or unparsable weight counts as a failed attempt rather than a
                        // result.
                        if ((StringUtils.TryGetDecimal(readValueFiltered, out decimalValue)
                              && (decimalValue > 0))
                           )
                        {
                            // Left-pads to 7 characters. For example, "1,25" becomes "0001,25".
                            while(readValueFiltered.Length < 7)
                            {
                                readValueFiltered = "0" + readValueFiltered;
                            }
                            // All OK return the value
                            return readValueFiltered;
                        }
                    }
                }

                return string.Empty;
            }
            // protecting the ticket flow if there is an Exception this must return "" so it will be validate at getWeight
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return string.Empty;
            }
            finally
            {
                // Runs on every path, including the early return, so the port is never left open
                // by this method.
                if ((OwnSerialPort != null) && OwnSerialPort.IsOpen)
                {
                    OwnSerialPort.Close();
                }
            }

        }
    }
}
