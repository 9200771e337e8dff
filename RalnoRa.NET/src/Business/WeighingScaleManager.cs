/*
 * Reads a weight from a scale chosen by a numeric type code, and writes the item list to a
 * fixed-width text file for a scale. ReadWeight builds the checkout scale from the factory first
 * and passes it the item price when that scale supports one. Type 8 reads from the RubyDelta on
 * the configured trade balance port. Type 30 prefers the generic scale manager when any scales are
 * registered. Other types ask the checkout scale. ExportFilizola writes one record per eligible
 * item in the global item list.
 */
using System;
using System.Linq;
using System.Text;
using System.IO.Ports;
using RalnoRa.PosDevices;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using RalnoRa.Entities;
using System.IO;
using System.Numerics;
using RalnoRa.PosDevices.CheckoutScales;
using RalnoRa.Scales;
using RalnoRa.Exceptions;

namespace RalnoRa.Business
{
    public class WeighingScaleManager
    {
        public string ReadWeight(int type, int attempts, decimal itemPrice = 0)
        {
            // Created before the try, even when another reader serves the type, so the catch block
            // can still close its serial port.
            var checkoutScale = WeightCheckoutScaleFactory.Create(type);

            if (checkoutScale is WeightWithItemPriceCheckoutScale weightWithItemPrice)
            {
                weightWithItemPrice.SetItemPrice(itemPrice);
            }
            
            try
            {
                string weight;

                switch (type)
                {
                    case 8:
                        weight = new ScalesLarge.RubyDelta(Utils.IniFile.TerminalConfiguration.TradeBalancePort).GetWeight();
                        break;
                    case 30:
                        var scales = GenericScaleManager.Scales;
                        // With no registered generic scales, type 30 falls back to the checkout
                        // scale, as the default case does.
                        if (scales != null && scales.Count > 0)
                        {
                            weight = new Func<string>(() =>
                            {
                                var result = new GenericScaleManager().ReadWeight();
                                if (!result.Success)
                                { 
                                    // A failed generic read yields null, which passes the length
                                    // check below and is returned to the caller as null.
                                    return null;
                                }
                                return result.ResponseData;
                            }).Invoke();
                        }
                        else
                        {
                            weight = checkoutScale.GetWeight(attempts);
                        }
                        break;
                    default:
                        weight = checkoutScale.GetWeight(attempts);
                        break;
                }

                // Readings under 7 characters are rejected; this exception is itself caught below
                // and rewrapped under message 10651.
                if (weight != null && weight.Length < 7)
                {
                    Console.WriteLine("Scale: " + weight);
                    throw new Exception(Language.Translate(10650));
                }

                return weight;
            }
            catch (UnstableWeightReadingException)
            {
                throw;
            }
            catch (Exception ex)
            {
                if (checkoutScale != null)
                {
                    var serialPort = checkoutScale.OwnSerialPort;
                    if (serialPort != null && serialPort.IsOpen)
                    {
                        checkoutScale.OwnSerialPort.Close();
                    }
                }
                throw new Exception(Language.Translate(10651), ex);
            }
        }

        #region balanças

        public void ExportFilizola(string pathfilename)
        {
            string configuracoes = "\r\n";
            StringBuilder conteudo = new StringBuilder();
            try
            {
                // Deleting first makes the export replace any earlier content entirely.
                if (File.Exists(pathfilename))
                {
                    File.Delete(pathfilename);
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw;
            }

            foreach (ItemBE item in GlobalVars.GlobalListItemBE)
            {
                int tmp;

                if (Int32.TryParse(item.KeyId, out tmp))
                {
                    // Codes 9000 through 9099 are left out, and codes that do not parse as
                    // integers are skipped as well.
                    if (tmp < 9000 || tmp > 9099)
                    {
                        // Example: code 42 becomes "000042".
                        conteudo.Append(tmp.ToString("000000"));

                        if (item.ItemType == (int)ItemType.Weight)
                        {
                            conteudo.Append("P");
                        }
                        else
                        {
                            conteudo.Append("U");
                        }

                        if (item.Description.Length > 22)
                        {
                            conteudo.Append(item.Description.Substring(0, 22));
                        }
                        else
                        {
                            conteudo.Append(item.Description.PadRight(22, ' '));
                        }

                        // The format gives five integer and two decimal digits, and the separator
                        // may be a comma or a dot depending on culture. Removing either leaves
                        // seven digits, so 12.5 becomes "00012.50" and then "0001250".
                        string preco = item.RetailPrice1.ToString("00000.00");
                        preco = preco.Replace(",", "");
                        preco = preco.Replace(".", "");
                        conteudo.Append(preco);

                        // With a price under 100000, each record is 36 characters plus CRLF: 6 for
                        // the code, 1 for the type, 22 for the description and 7 for the price.
                        conteudo.Append(configuracoes);
                    }
                }
            }

            try
            {
                // ISO-8859-1 stores each character in a single byte, keeping the fixed field
                // widths in bytes.
                File.WriteAllText(pathfilename, conteudo.ToString(), System.Text.Encoding.GetEncoding("ISO-8859-1"));
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw;
            }
        }

        #endregion
    }
}
