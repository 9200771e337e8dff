/*
 * Reads a weight from a serial checkout scale. Each attempt sends the item price as six cent
 * digits inside a fixed frame, then a poll frame, then a second frame whose reply must carry '0'
 * at index 4. The five weight characters from a 27-byte poll reply are kept only on that
 * acknowledgement. They are then reformatted as three integer digits and three decimals, or an
 * empty string is returned.
 */
using System;
using System.IO.Ports;
using System.Text;
using System.Threading;
using static RalnoRa.Utils.IniFile;

namespace RalnoRa.PosDevices.CheckoutScales
{
    public class BizerbaCS300 : WeightWithItemPriceCheckoutScale
    {
        /// <summary>
        /// Each read of this property builds a new, unopened port from the configured port name.
        /// </summary>
        public override SerialPort OwnSerialPort => new SerialPort()
        {
            PortName = TerminalConfiguration.TradeBalancePort,
            BaudRate = 9600,
            Parity = Parity.Even,
            DataBits = 7,
            StopBits = StopBits.One,
            ReadTimeout = 500,
            Encoding = Encoding.ASCII,
        };

        public override string GetWeight(int attempts)
        {
            string weight = "";

            // A zero or negative price is replaced by 1, so the scale always receives a positive
            // price.
            if(_itemPrice <= 0M)
                _itemPrice = 1M;

            // For example, 12.34 gives 1234 and then "001234"; a price of 10000 or more yields
            // seven digits and is replaced by "000000".
            int centi = (int)(_itemPrice * 100);
            string centiS = centi.ToString().PadLeft(6, '0');
            centiS = centiS.Length > 6 ? "0".PadLeft(6, '0') : centiS;
            byte[] price = Encoding.ASCII.GetBytes(centiS);

            // The port is taken once so that Open and Close act on the same instance.
            SerialPort port = OwnSerialPort;

            try
            {
                port.Open();

                for (int i = 0; i < attempts; i++)
                {
                    try
                    {
                        byte[] data = new byte[] { 0x04, 0x02, 0x30, 0x34, 0x1b, 0x30, 0x30, 0x30, 0x30, 0x30, 0x30, 0x1b, 0x30, 0x30, 0x30, 0x30, 0x30, 0x30, 0x30, 0x30, 0x30, 0x30, 0x30, 0x30, 0x30, 0x03 };

                        // The six price digits overwrite frame positions 5 through 10.
                        if (price.Length == 6)
                            for (int idx = 5; idx < 11; idx++)
                                data[idx] = price[idx - 5];

                        port.Write(data, 0, data.Length);

                        Thread.Sleep(100);
                        string priceAndWeight = string.Empty;
                        data = new byte[] { 0x04, 0x05 };

                        port.Write(data, 0, data.Length);
                        Thread.Sleep(200);

                        // Only a 27-byte reply is parsed, and characters 7 to 11 are taken; any
                        // other length leaves priceAndWeight empty.
                        byte[] reply = new byte[port.BytesToRead];
                        port.Read(reply, 0, port.BytesToRead);

                        // We only get the 5 weight "numbers!"
                        priceAndWeight = string.Empty;
                        if (reply.Length == 27)
                            priceAndWeight = Encoding.ASCII.GetString(reply).Substring(7, 5);

                        data = new byte[] { 0x04, 0x02, 0x30, 0x38, 0x03 };

                        port.Write(data, 0, data.Length);

                        // A reply shorter than five characters throws when index 4 is read; the
                        // catch below swallows it and the next attempt runs.
                        Thread.Sleep(200);
                        // Read receipt/response
                        string receipt = port.ReadExisting();

                        // We need a 0 in index 4!
                        if (receipt[4] == '0')
                        {
                            weight = priceAndWeight;
                            break;
                        }
                    }
                    catch (System.IO.IOException)
                    {
                    }
                    catch (Exception)
                    {
                    }
                }

                port.Close();

                // If we have a valid weight - fix it!
                if(weight.Length == 5)
                {
                    // For example, " 1234" becomes "01234", then "0" + "01" + "." + "234" gives
                    // "001.234".
                    weight = weight.Replace(' ', '0');

                    string kilo = "" + weight[2] + weight[3] + weight[4];
                    weight = "0" + weight[0] + weight[1] + "." + kilo;
                }

                return weight;
            }
            catch (System.IO.IOException)
            {
                // Only an IOException from opening or closing the port reaches here, because
                // exceptions inside an attempt are caught per attempt.
                return "";
            }
        }
    }
}
