/*
 * Reads and writes one printer-configuration row of the XConfigPrinterBr table. It builds SQL text
 * from an entity's integer settings and runs it through Db.CurrentDatabase. Update writes six
 * settings to the row whose Id matches the entity, and Select loads the row for a given Id into a
 * new entity. Both methods log any exception through Utils.Log and then rethrow it.
 */
using System;
using System.Data;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Business
{
    public class XConfigPrinterBrBO
    {
        private XConfigPrinterBrBE _xcofigTaxes;
        /// <summary>
        /// Shared instance, created on the first GetInstance call and reused by every later call.
        /// </summary>
        private static XConfigPrinterBrBO _instance = null;

        public static XConfigPrinterBrBO GetInstance()
        {
            if (_instance == null)
            {
                _instance = new XConfigPrinterBrBO();
            }
            return _instance;
        }

        public XConfigPrinterBrBO()
        {

        }

        public XConfigPrinterBrBO(XConfigPrinterBrBE xcofigTaxes)
        {
            _xcofigTaxes = xcofigTaxes;
        }

        /// <summary>
        /// Each setting's value is concatenated into the SET clause as text, so IncludeTaxWaiter =
        /// 1 on Id 3 yields "IncludeTaxWaiter = 1 ... WHERE Id = 3;". The method returns whatever
        /// ExecuteCommand reports.
        /// </summary>
        public int Update(XConfigPrinterBrBE xConfigPrinterBr)
        {
            string sqlQry;
            int result;
            try
            {
                sqlQry = " UPDATE XConfigPrinterBr SET " +
                                        " InformCpfBeforeInvoice = " + xConfigPrinterBr.InformCpfBeforeInvoice +
                                        ", IncludeTaxWaiter = " + xConfigPrinterBr.IncludeTaxWaiter +
                                        ", TaxWaiterType = " + xConfigPrinterBr.TaxWaiterType +
                                        ", PaperCutAutomatically = " + xConfigPrinterBr.PaperCutAutomatically +
                                        ", ReductionZonClosingDay = " + xConfigPrinterBr.ReductionZonClosingDay +
                                        ", IncludeOrderNumber = " + xConfigPrinterBr.IncludeOrderNumber +
                                        " WHERE Id = " + xConfigPrinterBr.Id + ";";

                 result = Db.CurrentDatabase.ExecuteCommand(sqlQry);
            }
            catch (Exception ex)
            {
                // The error is logged before it propagates, so the caller still receives the
                // failure.
                Utils.Log.Write(ex);
                throw (ex);
            }

            return result;

        }

        /// <summary>
        /// Returns null when the query yields no table or no rows, and otherwise reads only the
        /// first row.
        /// </summary>
        public XConfigPrinterBrBE Select(int Id)
        {
            try
            {
                XConfigPrinterBrBE xConfigPrinterBrBE = null;

                DataTable t = Db.CurrentDatabase.GetDataTable("select * from XConfigPrinterBr where Id = " + Id.ToString() + ";");

                if (t != null && t.Rows.Count > 0)
                {
                    xConfigPrinterBrBE = new XConfigPrinterBrBE();

                    DataRow xConfigPrinterBrRow = t.Rows[0];

                    // Id comes from the argument, not from the row.
                    xConfigPrinterBrBE.Id = Id;
                    // NULL columns are skipped and keep the entity's default. Non-null values pass
                    // through ToString and Convert.ToInt32, so "1" becomes 1 and non-numeric text
                    // throws into the catch below.
                    if (!xConfigPrinterBrRow.IsNull("InformCpfBeforeInvoice")) { xConfigPrinterBrBE.InformCpfBeforeInvoice = Convert.ToInt32(xConfigPrinterBrRow["InformCpfBeforeInvoice"].ToString()); }
                    if (!xConfigPrinterBrRow.IsNull("IncludeTaxWaiter")) { xConfigPrinterBrBE.IncludeTaxWaiter = Convert.ToInt32(xConfigPrinterBrRow["IncludeTaxWaiter"].ToString()); }
                    if (!xConfigPrinterBrRow.IsNull("TaxWaiterType")) { xConfigPrinterBrBE.TaxWaiterType = Convert.ToInt32(xConfigPrinterBrRow["TaxWaiterType"].ToString()); }
                    if (!xConfigPrinterBrRow.IsNull("PaperCutAutomatically")) { xConfigPrinterBrBE.PaperCutAutomatically = Convert.ToInt32(xConfigPrinterBrRow["PaperCutAutomatically"].ToString()); }
                    if (!xConfigPrinterBrRow.IsNull("ReductionZonClosingDay")) { xConfigPrinterBrBE.ReductionZonClosingDay = Convert.ToInt32(xConfigPrinterBrRow["ReductionZonClosingDay"].ToString()); }
                    if (!xConfigPrinterBrRow.IsNull("IncludeOrderNumber")) { xConfigPrinterBrBE.IncludeOrderNumber = Convert.ToInt32(xConfigPrinterBrRow["IncludeOrderNumber"].ToString()); }
                }

                return xConfigPrinterBrBE;
            }
            catch (Exception ex)
            {
                RalnoRa.Utils.Log.Write(ex);
                throw (ex);
            }

        }

    }
}
