/*
 * Builds pipe-separated command scripts for a fiscal printer and writes each one to a new .txt
 * file in the configured folder. Each public method assembles a whole script in a StringBuilder: a
 * fiscal receipt, a refund, a non-fiscal slip, or X and Z reports. It then passes the script to
 * PrintToFile. Lines come from placeholder templates filled from document header and line values.
 * Descriptions are cut to 32 characters and decimal dots are turned into commas.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.CupponPrinting
{
    public class ITPrinterEpson : IDisposable
    {
        List<Entities.PrinterVars> _printingVars;
        string _fpmatePath;
        /// <summary>
        /// Set to "Sco" in the constructor, so every output file name starts with it.
        /// </summary>
        string _filePrefix;

        public ITPrinterEpson(string fpmatePath)
        {
            _fpmatePath = fpmatePath;
            // A trailing directory separator is added so that the file name can be appended
            // directly. An empty or blank path is left as is, and files are then written relative
            // to the working directory.
            if (_fpmatePath.Trim() != "" && !_fpmatePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                _fpmatePath += Path.DirectorySeparatorChar;
            }
            _filePrefix = "Sco";
            _printingVars = new List<Entities.PrinterVars>();
        }

        public void Dispose()
        {

        }

        public List<PrinterVars> PrintingVars { get => _printingVars; set => _printingVars = value; }

        /// <summary>
        /// The delivered argument is the tendered amount written in the total line; it is raised to
        /// the sum of the rounded line totals if it is lower, so the total never falls below the
        /// items.
        /// </summary>
        public void PrintFiscalDocument(DocumentHeaderBE doc, List<DocumentBodyBE> bodys, decimal delivered)
        {
            StringBuilder sb = new StringBuilder();
            string linha = "";
            var itemSum = 0m;
            sb.AppendLine("printerFiscalReceipt");
            sb.AppendLine("Printer|1");
            sb.AppendLine("beginFiscalreceipt|1");
            for (int i = 0; i < bodys.Count; i++)
            {
                linha = "printRecItem|<<OPERATOR>>|<<ITEMDESCRIPTION>>|<<QUANTITY>>|<<UNITPRICE>>|<<TAXID>>|1";
                // The operator field here comes from each line's creator, whereas the subtotal,
                // total and refund lines use the header's creator.
                linha = linha.Replace("<<OPERATOR>>", bodys[i].CreationUserId.ToString());
                // Longer descriptions are cut to their first 32 characters; ItemDescription must
                // not be null.
                if (bodys[i].ItemDescription.Length > 32)
                {
                    linha = linha.Replace("<<ITEMDESCRIPTION>>", bodys[i].ItemDescription.Substring(0, 32));
                }
                else
                {
                    linha = linha.Replace("<<ITEMDESCRIPTION>>", bodys[i].ItemDescription);
                }
                // Plain ToString() follows the current culture; swapping '.' for ',' gives a comma
                // separator whether the culture produces a dot or a comma.
                linha = linha.Replace("<<QUANTITY>>", bodys[i].Quantity.ToString().Replace(".", ","));
                linha = linha.Replace("<<UNITPRICE>>", bodys[i].RetailPrice.ToString().Replace(".", ","));
                linha = linha.Replace("<<TAXID>>", bodys[i].TaxId.ToString());
                // Each line total is rounded to cents, midpoint away from zero, before summing,
                // e.g. 3 × 0.335 = 1.005 gives 1.01, and adding 1 × 2.50 makes itemSum 3.51.
                itemSum += Math.Round(bodys[i].Quantity * bodys[i].RetailPrice, 2, MidpointRounding.AwayFromZero);
                sb.AppendLine(linha);
            }
            linha = "printRecSubtotal|<<OPERATOR>>|0";
            linha = linha.Replace("<<OPERATOR>>", doc.CreationUserId.ToString());
            sb.AppendLine(linha);
            linha = "printRecTotal|<<OPERATOR>>|<<PAYMENTDESCRIPTION>>|<<AMOUNT>>|<<MODE>>|1|1";
            linha = linha.Replace("<<OPERATOR>>", doc.CreationUserId.ToString());
            linha = linha.Replace("<<PAYMENTDESCRIPTION>>", doc.PaymentModeEntity.Description);
            // PaymentType 2, 3 and 4 map to mode 1, 2 and 3; every other value maps to 0.
            if (doc.PaymentType == 2)
            {
                linha = linha.Replace("<<MODE>>", "1");
            }
            else if (doc.PaymentType == 3)
            {
                linha = linha.Replace("<<MODE>>", "2");
            }
            else if (doc.PaymentType == 4)
            {
                linha = linha.Replace("<<MODE>>", "3");
            }
            else
            {
                linha = linha.Replace("<<MODE>>", "0");
            }
            // With itemSum 3.51 and delivered 3.00, the amount written becomes 3.51; a delivered
            // value of 5.00 is kept as 5.00.
            if (delivered < itemSum)
            {
                delivered = itemSum;
            }
            // The amount keeps the decimal's own scale, so 3.5m is written as "3,5", unlike the
            // fixed two decimals in the refund total.
            linha = linha.Replace("<<AMOUNT>>", delivered.ToString().Replace(".", ","));
            sb.AppendLine(linha);
            sb.AppendLine("closeFiscalreceipt|1");
            PrintToFile(sb.ToString());
        }

        /// <summary>
        /// Same layout as the fiscal receipt, but with refund item lines, no begin and close
        /// receipt lines, subtotal flag 1, and the header Total as the amount with no
        /// tendered-amount adjustment.
        /// </summary>
        public void PrintCreditDocument(DocumentHeaderBE doc, List<DocumentBodyBE> bodys)
        {
            StringBuilder sb = new StringBuilder();
            string linha = "";
            sb.AppendLine("printerFiscalReceipt");
            sb.AppendLine("Printer|1");
            for (int i = 0; i < bodys.Count; i++)
            {
                linha = "printRecRefund|<<OPERATOR>>|<<ITEMDESCRIPTION>>|<<QUANTITY>>|<<RETAILPRICE>>|<<TAXID>>|1";
                linha = linha.Replace("<<OPERATOR>>", doc.CreationUserId.ToString());
                if (bodys[i].ItemDescription.Length > 32)
                {
                    linha = linha.Replace("<<ITEMDESCRIPTION>>", bodys[i].ItemDescription.Substring(0, 32));
                }
                else
                {
                    linha = linha.Replace("<<ITEMDESCRIPTION>>", bodys[i].ItemDescription);
                }
                linha = linha.Replace("<<QUANTITY>>", bodys[i].Quantity.ToString().Replace(".", ","));
                linha = linha.Replace("<<RETAILPRICE>>", bodys[i].RetailPrice.ToString().Replace(".", ","));
                linha = linha.Replace("<<TAXID>>", bodys[i].TaxId.ToString());
                sb.AppendLine(linha);
            }
            linha = "printRecSubtotal|<<OPERATOR>>|1";
            linha = linha.Replace("<<OPERATOR>>", doc.CreationUserId.ToString());
            sb.AppendLine(linha);
            linha = "printRecTotal|<<OPERATOR>>|<<PAYMENTDESCRIPTION>>|<<AMOUNT>>|<<MODE>>|1|1";
            linha = linha.Replace("<<OPERATOR>>", doc.CreationUserId.ToString());
            linha = linha.Replace("<<PAYMENTDESCRIPTION>>", doc.PaymentModeEntity.Description);
            if (doc.PaymentType == 2)
            {
                linha = linha.Replace("<<MODE>>", "1");
            }
            else if (doc.PaymentType == 3)
            {
                linha = linha.Replace("<<MODE>>", "2");
            }
            else if (doc.PaymentType == 4)
            {
                linha = linha.Replace("<<MODE>>", "3");
            }
            else
            {
                linha = linha.Replace("<<MODE>>", "0");
            }
            // Fixed two decimals, e.g. 12.5 is written as "12,50".
            linha = linha.Replace("<<AMOUNT>>", doc.Total.ToString("0.00").Replace(".", ","));
            sb.AppendLine(linha);
            PrintToFile(sb.ToString());
        }

        /// <summary>
        /// Writes the document type description and a blank line, then two lines per item (its
        /// description, then "quantity X price = line total", e.g. "2,000 X 1,25 = 2,50"), then a
        /// blank line and the document total.
        /// </summary>
        public void PrintNonFiscalDocument(DocumentHeaderBE doc, List<DocumentBodyBE> bodys)
        {
            StringBuilder sb = new StringBuilder();
            string linha = "";
            sb.AppendLine("printerNonFiscal");
            sb.AppendLine("beginNonFiscal|1");
            sb.AppendLine("printNormal|1|1|" + doc.DocumentTypeDescriptionHolder);
            sb.AppendLine("printNormal|1|1| ");
            for (int i = 0; i < bodys.Count; i++)
            {
                linha = "printNormal|1|1|<<ITEMDESCRIPTION>>";
                if (bodys[i].ItemDescription.Length > 32)
                {
                    linha = linha.Replace("<<ITEMDESCRIPTION>>", bodys[i].ItemDescription.Substring(0, 32));
                }
                else
                {
                    linha = linha.Replace("<<ITEMDESCRIPTION>>", bodys[i].ItemDescription);
                }
                sb.AppendLine(linha);
                linha = "printNormal|1|1|<<QUANTITY>> X <<RETAILPRICE>> = <<SUBTOTAL>>";
                linha = linha.Replace("<<QUANTITY>>", bodys[i].Quantity.ToString("0.000").Replace(".", ","));
                linha = linha.Replace("<<RETAILPRICE>>", bodys[i].RetailPrice.ToString("0.00").Replace(".", ","));
                linha = linha.Replace("<<SUBTOTAL>>", bodys[i].Total.ToString("0.00").Replace(".", ","));
                sb.AppendLine(linha);
            }
            sb.AppendLine("printNormal|1|1| ");
            sb.AppendLine("printNormal|1|1|Total " + doc.Total.ToString("0.00").Replace(".", ","));
            sb.AppendLine("endNonFiscal|1");
            PrintToFile(sb.ToString());
        }

        /// <summary>
        /// Puts the X report before the Z report in a single script file.
        /// </summary>
        public void PrintZ()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("printerFiscalReport");
            sb.AppendLine("Printer|1");
            sb.AppendLine("printXReport|1");
            sb.AppendLine("printZReport|1");
            PrintToFile(sb.ToString());
        }

        /// <summary>
        /// Each call creates a fresh file whose name is the prefix run through
        /// Function.GetUniqueName plus ".txt", opened to overwrite. Any failure is logged and then
        /// thrown again to the caller.
        /// </summary>
        private void PrintToFile(string printString)
        {
            try
            {
                StreamWriter stm = new StreamWriter(_fpmatePath + Function.GetUniqueName(_filePrefix) + ".txt", false);
                stm.Write(printString);
                stm.Close();
            }
            catch (Exception ex)
            {
                Utils.Log.Write(ex);
                throw ex;
            }
        }
    }
}
