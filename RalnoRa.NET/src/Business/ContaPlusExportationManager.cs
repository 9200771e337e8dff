using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using RalnoRa.Utils;

using RalnoRa.Entities;
using RalnoRa.Data;

namespace RalnoRa.Business
{
    /// <summary>
    /// Esta clase exporta los documentos de venta a un archivo plano en el formato de Contaplus.
    /// Por cada documento se obtienen sus cuentas con GetContaPlusSaleRecords y cada cuenta se imprime
    /// con el método WriteLine en el formato de contaplus.
    /// </summary>
    public class ContaPlusExportationManager
    {
        public class ContaPlusAccountRecord
        {
            public ContaPlusAccountRecord()
            {
                RelatedAccount = "";
                AccountDescription = "";
                Description = "";
            }

            public int RecordId { get; set; }
            public string Account { get; set; }
            public string RelatedAccount { get; set; }
            public decimal DebitAmount { get; set; }
            public decimal CreditAmount { get; set; }
            public string Description { get; set; }
            public string AccountDescription { get; set; }
            public decimal TaxBaseAmount { get; set; }
            public decimal VAT { get; set; }
            public decimal RE { get; set; }
            public string FederalTaxID { get; set; }
            public string Address { get; set; }
            public string Locality { get; set; }
            public string Province { get; set; }
            public string PostalCode { get; set; }
            public bool Cash { get; set; }
            public string CustomerAccount { get; set; }
            public DateTime AccountingDate { get; set; }
            public int PaymentYear { get; set; }
        }

        public enum ContaPlusAccountsEnum
        {
            GeneralCustomer, //Le Debitamos a este la factura si es de credito.
            GeneralSalesAccount,//Le acreditamos a esta si el item no tiene cuenta configurada.
            GeneralSalesReturnAccount,//Se usa para las devoluciones si el item no tiene cuenta configurada.
            ServiceSaleAccount,//Le acreditamos a esta cuenta los items tipo servicio que no estan configurados.
            FreightSaleAccount,//Le acreditamos a esta cuenta los items tipo flete que no estan configurados.
            TenderAccount,//Le debitamos el dinero recibido
            SaleRetention //Le debitamos a esta cuenta la retencion que se le aplica.
        }

        enum ItemAccountTypes
        {
            SalesReturnAccount,//Asignada si el item es una devolucion.
            SalesAccount,//Asigada si el item no es una devolucion
        }

        private StreamWriter file; //Es el archivo plano del Diario.
        public string FilePath { get; set; }
        private string strZero;
        public int Counter { get; set; }

        public ContaPlusExportationManager()
        {
            // A zero amount right-aligned in a 16-character field, reused for every zero-filled
            // amount column.
            strZero = String.Format("{0:0.00}", 0).PadLeft(16);
        }

        private void WriteLine(SalesDocument document, ContaPlusAccountRecord accountRecord, int counter)
        {
            string reg = "";
            // Amounts are formatted with the current culture, so the decimal separator follows the
            // thread culture; the fixed widths stay correct only while every formatted value fits
            // its width.
            string strEuroConvertion = String.Format("{0:0.00}", document.Currency.EuroConvertionRate).PadLeft(16);
            reg += counter.ToString().PadLeft(6);//Contador
            reg += accountRecord.AccountingDate.ToString("yyyyMMdd");
            reg += accountRecord.Account.ToString().PadRight(12); //Cuenta
            reg += accountRecord.RelatedAccount.ToString().PadRight(12); //Contrapartida
            reg += String.Format("{0:0.00}", accountRecord.DebitAmount).PadLeft(16); //Debe.
            reg += accountRecord.Description.PadRight(25);//Concepto
            reg += String.Format("{0:0.00}", accountRecord.CreditAmount).PadLeft(16); //Haber.
            reg += "0".PadLeft(8); //Fecha documento
            reg += String.Format("{0:0.00}", accountRecord.TaxBaseAmount).PadLeft(16); //Baseimponible.
            reg += String.Format("{0:0.00}", accountRecord.VAT).PadLeft(5); //Porcentaje IVA
            reg += String.Format("{0:0.00}", 0).PadLeft(5);//Porcentaje RE  
            // Pad then cut so the series always takes exactly 3 characters, e.g. "A" becomes "A  "
            // and "ABCD" becomes "ABC".
            reg += document.Series.ToString().PadRight(3).Substring(0, 3); //Serie   
            reg += "".PadLeft(7, '0');//Factura
            reg += "".PadLeft(10,' '); // Departamento
            reg += "".PadLeft(5,' '); // Canal 
            reg += "00";//Indicador de asiento
            reg += "".PadLeft(5, ' '); // Agente
            reg += "0";//Asiento manual
            reg += strEuroConvertion;//Conversion a euros.
            reg += String.Format("{0:0.00}", accountRecord.DebitAmount).PadLeft(16); //Debe en la moneda del documento
            reg += String.Format("{0:0.00}", accountRecord.CreditAmount).PadLeft(16); //Haber en la moneda del documento
            reg += " ";//Moneda.
            reg += "0";//Soportadas
            // Same pad-and-cut to 4 characters; a number such as 123456 is written as "1234".
            reg += document.Number.ToString().PadRight(4).Substring(0, 4);//Numero de documento soportado.
            reg += document.Currency.Id.ToString().PadRight(5); //Codigo de la moneda
            reg += strZero; //Factor de cambio
            reg += "2";//Iva afecto.
            reg += String.Format("{0:0.00}", accountRecord.DebitAmount).PadLeft(16); //Debe en moneda de pago.
            reg += String.Format("{0:0.00}", accountRecord.CreditAmount).PadLeft(16); //Haber en moneda de pago.
            reg += String.Format("{0:0.00}", accountRecord.TaxBaseAmount).PadLeft(16); //Base imponible en moneda del pago.
            reg += "F";//Traspasado
            reg += "".PadLeft(18, ' ');//Asiento relacionado
            reg += "0";//Tipo de anomalia
            reg += strZero;//Numero de euros
            reg += strZero;//Base imponible en euros
            reg += "F";//Estado de IVA
            reg += "".PadLeft(8, ' ');//Fecha de Operación
            reg += "E";//Exportacion
            reg += "".PadLeft(21, ' ');//Número de factura rectificada
            reg += "".PadLeft(16, ' ');//Rectificada base imponible
            reg += "".PadLeft(5, ' ');//Centro de coste
            reg += document.Number.ToString().PadLeft(10);//Numero de factura
            reg += "00.0000.00000000"; //Clave de operación del IVA
            reg += strZero; //Columna de IVA del prorrateo
            reg += "".PadLeft(200, ' '); //Comenatarios del prorrateo
            reg += "0";//Estado del envío al registro
            reg += "00000000"; //fecha de envio del registro
            reg += "".PadLeft(80, ' '); //Nombre de la persona
            reg += "0";//Situación de la empresa
            reg += "".PadLeft(76, ' '); //Numero de la factura inicio y fin.

            // Only cash rows carry an expense amount and the customer account; the amount is taken
            // from whichever side is non-zero.
            if (accountRecord.Cash)
            {
                if (accountRecord.DebitAmount != decimal.Zero)
                {
                    reg += "T";//Gasto
                    reg += String.Format("{0:0.00}", accountRecord.DebitAmount).PadLeft(16); //Importe del gasto
                }
                else
                {
                    reg += "T";//Gasto
                    reg += String.Format("{0:0.00}", accountRecord.CreditAmount).PadLeft(16); //Importe del gasto
                }
                reg += accountRecord.CustomerAccount.PadRight(12); //Cuenta
            }
            else
            {
                reg += "F";//Gasto
                reg += strZero;//Importe
                reg += "".PadLeft(12,' ');//Cuenta
            }            
            
            reg += "1";//Afecta tesorería 0 no afecta, 1 afecta
            reg += "".PadLeft(40,' ');//Factura rectificada (clave Territoria)
            reg += "E";//Estado de la línea de gasto ( E=provisional, P= conta
            reg += " "; //Operación exenta del método de caja
            reg += "".PadLeft(40, ' '); // IDOperaCaja

            if (accountRecord.TaxBaseAmount != decimal.Zero)
            {
                reg += "T";//Hay base imponible
            }
            else
            {
                reg += "F";//No tiene base imponible
            }

            if (accountRecord.Cash)
            {
                // A four-digit year matches the width of the blank padding in the other branch and
                // keeps every line the same length.
                reg += accountRecord.PaymentYear.ToString(); //Ejercicio de la cartera (Es el año de la factura)
            }
            else
            {
                reg += "".PadLeft(4, ' '); //Ejercicio de la cartera (Es el año de la factura)
            }

            // Each record ends with two carriage returns followed by a line feed.
            reg += "\r\r\n";

            if (reg.Length > 0)
            {
                file.Write(reg);
            }            
        }        

        /// <summary>
        /// Nos devuelve una lista con las cuentas de Contaplus de la factura
        /// </summary>
        private List<ContaPlusAccountRecord> GetContaPlusSaleRecords(SalesDocument transaction)
        {
            EntityExportationProvider provExport = new EntityExportationProvider();
            List<ContaPlusAccountRecord> result = new List<ContaPlusAccountRecord>();            
            // A Debit checking-account flow marks an invoice: the customer is debited and sales
            // and taxes are credited; any other flow mirrors every side.
            bool isInvoice = transaction.TypeEntity.CheckingAccountFlow == (int)TypeEntityBE.CheckingAccountFlowEnum.Debit;
            string documentIdentifier = transaction.DocumentIdentifier ?? DocumentIdentifier.GetIdentifier(transaction.TypeEntity, transaction.Series, transaction.Number);
            // Returns are told apart by an outgoing cashier flow, which is checked separately from
            // isInvoice, and it only chooses which item accounts are looked up.
            bool isSaleReturn = transaction.TypeEntity.CashierFlow == (int)TypeEntityBE.CashierFlowEnum.Out;
            string account = "";
            ContaPlusAccountRecord accountRecord = new ContaPlusAccountRecord();
            // A document without an entity gets an empty Entity, so the lookup below finds no
            // customer account and falls through to the general customer account.
            Entity ent = transaction.Entity != null ? transaction.Entity : new Entity();
            List<EntityExportation> entityList = provExport.GetAll();
            // General settings are appended after the specific ones, and since the lookups take
            // the first match, a specific setting wins over a general one with the same type and
            // key.
            entityList.AddRange(provExport.GetGeneral());//Agrego los generales que hay que configurar.
            //Obtenemos la cuenta del cliente o la general si no tiene cuenta configurada.
            account = GetAccountSetting(ent.GetType(), ent.KeyId, entityList);
            if (account == "")
            {
                account = GetAccountSetting(typeof(ContaPlusAccountsEnum), ContaPlusAccountsEnum.GeneralCustomer.ToString(), entityList);
            }

            accountRecord.Account = account;
            accountRecord.AccountDescription = ent.Name;
            accountRecord.Address = ent.Address;
            accountRecord.Province = ent.State;
            accountRecord.Locality = ent.City;
            accountRecord.AccountingDate = transaction.CreateDate;

            try
            {
                // Keeps the first five characters; a null or shorter postal code throws and falls
                // back to "00000".
                accountRecord.PostalCode = ent.PostalCode.Substring(0, 5);
            }
            catch (Exception)
            {
                accountRecord.PostalCode = "00000";
            }
            accountRecord.FederalTaxID = ent.Vat;
            accountRecord.Description = documentIdentifier;

            if (isInvoice)
            {
                //Debito el cliente
                accountRecord.DebitAmount = transaction.TotalAmount;
            }
            else
            {
                //Acredito el cliente
                accountRecord.CreditAmount = transaction.TotalAmount;
            }

            result.Add(accountRecord);
            
            // A withholding goes on the same side as the customer row, so customer total plus
            // withholding balances against sales plus taxes.
            if (transaction.HoldingTaxAmount > 0)
            {
                account = GetAccountSetting(typeof(ContaPlusAccountsEnum), ContaPlusAccountsEnum.SaleRetention.ToString(), entityList);
                if (isInvoice)
                {
                    //Debito la retencion
                    accountRecord = AddContaPlusAccount(account, transaction.HoldingTaxAmount, decimal.Zero, result);
                }
                else
                {
                    //Acredito la retencion
                    accountRecord = AddContaPlusAccount(account, decimal.Zero, transaction.HoldingTaxAmount, result);
                }

                accountRecord.Description = documentIdentifier;
            }

            //Acreditamos las cuentas de ventas de cada uno de los articulos
            foreach (SalesDocumentDetail detail in transaction.Details)
            {
                if (isSaleReturn)
                {
                    account = GetAccountSetting(typeof(ItemBE), ItemAccountTypes.SalesReturnAccount.ToString(), detail.ItemKeyId,entityList);
                    if (account == "")
                    {
                        account = GetAccountSetting(typeof(ContaPlusAccountsEnum), ContaPlusAccountsEnum.GeneralSalesReturnAccount.ToString(), entityList);
                    }                                      
                }
                else
                {
                    account = GetAccountSetting(typeof(ItemBE), ItemAccountTypes.SalesAccount.ToString(), detail.ItemKeyId, entityList);
                    if (account == "")
                    {
                        if (detail.Item.ItemType == (int)ItemTypeBE.ItemTypeEnum.Service)
                        {
                            account = GetAccountSetting(typeof(ContaPlusAccountsEnum), ContaPlusAccountsEnum.ServiceSaleAccount.ToString(), detail.ItemKeyId, entityList);
                        }
                        else if (detail.Item.ItemType == (int)ItemTypeBE.ItemTypeEnum.Freight)
                        {
                            account = GetAccountSetting(typeof(ContaPlusAccountsEnum), ContaPlusAccountsEnum.FreightSaleAccount.ToString(), detail.ItemKeyId, entityList);
                        }
                        if (account == "")
                        {
                            account = GetAccountSetting(typeof(ContaPlusAccountsEnum), ContaPlusAccountsEnum.GeneralSalesAccount.ToString(), entityList);
                        }
                    }
                }

                // Lines with zero income, or with no account even after the general fallback, add
                // no row at all.
                if (account != "" && detail.TotalIncome != decimal.Zero)
                {
                    if (isInvoice)
                    {
                        accountRecord = AddContaPlusAccount(account, decimal.Zero, detail.TotalIncome, result);
                    }
                    else
                    {
                        accountRecord = AddContaPlusAccount(account, detail.TotalIncome, decimal.Zero, result);
                    }
                }
                // This runs even when no row was added for the detail, so it rewrites the
                // description of whichever row was returned last, which is harmless because that
                // row already carries the same identifier.
                accountRecord.Description = documentIdentifier;
            }

            //Le acreditamos los impuestos de cada uno de los tipos aplicados a la factura
            foreach (TaxValue iva in transaction.Taxes)
            {
                account = GetAccountSetting(typeof(XConfigTaxesBE), "PayedTaxAccountVAT", iva.Id.ToString(), entityList);
                if (isInvoice)
                {
                    accountRecord = AddContaPlusAccount(account, decimal.Zero, iva.TaxAmount, result);
                }
                else
                {
                    accountRecord = AddContaPlusAccount(account, iva.TaxAmount, decimal.Zero, result);
                }
                accountRecord.Description = documentIdentifier;
                // Index 0 is always the customer row, because it is the first row added to the
                // list, so each tax line points back to the customer as its counterpart.
                accountRecord.RelatedAccount = result[0].Account;
                accountRecord.TaxBaseAmount = iva.TaxIncidenceAmount;
                accountRecord.VAT = iva.Tax;
            }

            //Agregamos las cuentas en formato Cartera
            if (transaction.PaymentDetails.Count > 0)
            {
                if (isInvoice)
                {
                    // RecordId 1 keeps this counter-entry apart from the customer row at index 0,
                    // which has RecordId 0; without it the amount would be merged into that row
                    // and the customer would show debit and credit on one line.
                    accountRecord = AddContaPlusAccount(result[0].Account, decimal.Zero, transaction.TotalAmount, result, 1);
                }
                else
                {
                    accountRecord = AddContaPlusAccount(result[0].Account, transaction.TotalAmount, decimal.Zero, result, 1);
                }
                accountRecord.Description = documentIdentifier;
                foreach (InvoicePaymentDetailsBE payment in transaction.PaymentDetails)
                {
                    account = GetAccountSetting(typeof(PaymentTypeBE), payment.PaymentTypeId.ToString(), entityList);
                    if (account == "")
                    {
                        account = GetAccountSetting(typeof(ContaPlusAccountsEnum), ContaPlusAccountsEnum.TenderAccount.ToString(), entityList);
                    }
                    if (isInvoice)
                    {
                        // Payment rows flagged as cash, when the mechanism code is exactly "NU",
                        // get their own row because the Cash flag is part of the merge key, and
                        // WriteLine then emits the expense block with the customer account.
                        accountRecord = AddContaPlusAccount(account, payment.Total, decimal.Zero, result,0,payment.PaymentMechanism == "NU");
                    }
                    else
                    {
                        accountRecord = AddContaPlusAccount(account, decimal.Zero, payment.Total, result,0,payment.PaymentMechanism == "NU");
                    }
                    accountRecord.Description = documentIdentifier;
                    accountRecord.CustomerAccount = result[0].Account;
                    accountRecord.PaymentYear = accountRecord.AccountingDate.Year;
                }
            }
            return result;
        }

        /// <summary>
        /// Nos devuelve la cuenta configurada para un tipo de entidad de un identificador interno
        /// </summary>
        private string GetAccountSetting(Type settingType, string xdKey, List<EntityExportation> settingsList)
        {
            try
            {
                // A missing setting makes FirstOrDefault return null and the property access
                // throw; the catch turns that, and any other failure, into an empty string, which
                // callers treat as "not configured".
                return settingsList.Where(ac => ac.Type.Equals(settingType.Name,StringComparison.InvariantCultureIgnoreCase) && ac.XDKey == xdKey).FirstOrDefault().ExportKey;
            }
            catch (Exception)
            {
                return "";
            }
            
        }
        /// <summary>
        /// Nos devuelve la cuenta configurada para un tipo de entidad de un identificador interno y para tipo de cuenta especifico.
        /// </summary>
        private string GetAccountSetting(Type settingType, string AccountType, string xdKey, List<EntityExportation> settingsList)
        {
            try
            {
                // Same as the overload above, but the AccountType must also match, compared
                // without case; the item lookups use it to tell sales accounts from return
                // accounts.
                return settingsList.Where(ac => ac.Type.Equals(settingType.Name, StringComparison.InvariantCultureIgnoreCase) && ac.AccountType.Equals(AccountType, StringComparison.InvariantCultureIgnoreCase) && ac.XDKey == xdKey).FirstOrDefault().ExportKey;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Se encarga de acumular o agregar una cuenta al listado de cuenta contaplus
        /// </summary>
        private ContaPlusAccountRecord AddContaPlusAccount(string account, decimal debit, decimal credit, List<ContaPlusAccountRecord> currentList, int recordId = 0, bool isCash = false)
        {
            ContaPlusAccountRecord cpAccount;
            foreach (ContaPlusAccountRecord acc in currentList)
            {
                // An existing row is reused only when account, cash flag and RecordId all match
                // and the new amount lands on the side already in use, or the row is still zero on
                // both sides; a debit against a credit-only row opens a new row, so opposite
                // movements on one account stay as separate lines instead of netting out.
                if (acc.Account == account && acc.Cash == isCash && acc.RecordId == recordId)
                {
                    //Si la cuenta esta vacia de debito y de credito (Cuando inicializa) o se esta llenando el mismo lado que ya tiene importe se hara el acumulado.
                    if (acc.DebitAmount != 0 && debit != 0 || acc.CreditAmount != 0 && credit != 0 || (acc.DebitAmount == 0 && acc.CreditAmount == 0))
                    {
                        acc.DebitAmount+=debit;
                        acc.CreditAmount+=credit;
                        return acc;
                    }                    
                }
            }
            cpAccount = new ContaPlusAccountRecord();
            cpAccount.RecordId = recordId;
            cpAccount.Account = account;
            cpAccount.DebitAmount = debit;
            cpAccount.CreditAmount = credit;
            cpAccount.Cash = isCash;
            // Every new row takes its date from the first row, so this must only be called after
            // the customer row has been added; on an empty list this line throws.
            cpAccount.AccountingDate = currentList[0].AccountingDate;
            currentList.Add(cpAccount);
            return cpAccount;
        }

        /// <summary>
        /// Este método exporta los documentos de venta comprendidos entre las fechas indicadas.
        /// </summary>
        public void ExportAllDocumentsBetween(DateTime initialDate, DateTime endDate, bool includePrevious)
        {            
            FilePath = "Diario.txt";
            try
            {
                // The file is overwritten on each run and written as ASCII, so any non-ASCII
                // character in names or descriptions is replaced by '?'.
                file = new StreamWriter(FilePath, false, Encoding.ASCII);                
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return;
            }
            List<SalesDocument> transactions = new List<SalesDocument>();
            List<DocumentExportation> exportedtransactions = new List<DocumentExportation>();
            SalesDocumentProvider provInvoice = new SalesDocumentProvider();
            transactions = provInvoice.GetBetween<SalesDocument>(initialDate, endDate);
            //Exporto las cuentas de la factura a excepcion de las ya exportadas            
            DocumentExportationProvider provExport = new DocumentExportationProvider();            
            exportedtransactions = provExport.GetAll();
            // The counter passed to WriteLine is the document position plus one, so every row of
            // one document shares the same entry number, and skipped documents leave gaps in the
            // numbering.
            for (int i = 0; i < transactions.Count; i++)
            {
                //Evito exportar los que ya fueron exportados.
                bool isAlreadyExported = false;
                for (int j = 0; j < exportedtransactions.Count; j++)
                {
                    if (exportedtransactions[j].DocumentTypeId == transactions[i].Type &&
                        exportedtransactions[j].SeriesId == transactions[i].Series &&
                        exportedtransactions[j].Number == transactions[i].Number)
                    {
                        isAlreadyExported = true;
                        break;
                    }
                }
                //Si envian a incluir previos las exporto.
                if (!isAlreadyExported || includePrevious)
                {
                    List<ContaPlusAccountRecord> result = new List<ContaPlusAccountRecord>();
                    result = GetContaPlusSaleRecords(transactions[i]);                    
                    for (int j = 0; j < result.Count; j++)
                    {
                        WriteLine(transactions[i], result[j], i + 1);
                    }
                    //Marco el documento como exportado.
                    try
                    {
                        DocumentExportation exp = new DocumentExportation();
                        exp.DocumentTypeId = transactions[i].Type;
                        exp.SeriesId = transactions[i].Series;
                        exp.Number = transactions[i].Number;
                        DocumentExportationProvider provDocExpor = new DocumentExportationProvider();
                        provDocExpor.Save(exp, true);

                    }
                    catch (Exception)
                    {
                        // A failure to mark the document is swallowed; its lines are already
                        // written, so it will be exported again on the next run.
                        continue;
                    }                   
                }
            }
            // The writer is only closed when nothing above throws; an exception in the loop leaves
            // the file open and its buffered output unwritten.
            file.Close();
        }
    }
}
