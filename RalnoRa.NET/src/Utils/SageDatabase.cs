using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using Newtonsoft.Json.Linq;
using RalnoRa.Entities;

namespace RalnoRa.Utils
{
    /// <summary>
    /// The Sage store database (SQL Server) that SageConnector synchronises with. The reads return
    /// whole tables with the column names SageConnector reads; the writes push one local customer,
    /// item or sale (header, taxes, lines, stock, payments, counter) and report success as a bool,
    /// logging the failure. The connection comes from the local file SageConfig.json (the one that
    /// also holds the price slots): "ConnectionString", with "WorkstationId" and "WarehouseId" (both
    /// 1 when absent) naming this till and the warehouse its sales move. Config maps local tax ids to
    /// Sage taxable groups.
    /// </summary>
    public class SageDatabase
    {
        private const string SettingsFile = "SageConfig.json";

        private readonly SageConfigBE _config;
        private readonly string _connectionString;
        private readonly int _workstationId = 1;
        private readonly int _warehouseId = 1;

        public SageDatabase(SageConfigBE config)
        {
            // A null config is replaced so TaxableGroup can read _config without a null check.
            _config = config ?? new SageConfigBE();

            // The relative path resolves against the process's current directory, not the
            // assembly's folder.
            if (File.Exists(SettingsFile))
            {
                JObject settings = JObject.Parse(File.ReadAllText(SettingsFile));
                _connectionString = (string)settings["ConnectionString"];
                if (settings["WorkstationId"] != null)
                    _workstationId = (int)settings["WorkstationId"];
                if (settings["WarehouseId"] != null)
                    _warehouseId = (int)settings["WarehouseId"];
            }

            // This also throws when the file exists but ConnectionString is missing or blank. A
            // misconfiguration therefore fails at construction, not at the first query.
            if (string.IsNullOrWhiteSpace(_connectionString))
                throw new InvalidOperationException("No Sage database is configured: " + SettingsFile + " has no ConnectionString.");
        }

        #region Reads

        public DataSet GetAllCustomers()
        {
            return GetDataSet(@"SELECT CustomerID, OrganizationName, KeyFederalTaxID, Telephone1, Telephone2, Telephone3, Telephone4,
                                       MobileTelephone1, MobileTelephone2, Fax, PriceLineID, CountryID, AddressLine1, AddressLine2,
                                       PostalCode, PaymentID, SalesmanID
                                FROM Customer");
        }

        /// <summary>
        /// The payment terms as (PaymentID, number of days until due).
        /// </summary>
        public List<Tuple<int, int>> GetPayments()
        {
            var result = new List<Tuple<int, int>>();
            foreach (DataRow row in GetDataSet("SELECT PaymentID, PaymentDays FROM Payment").Tables[0].Rows)
            {
                // A null PaymentDays becomes 0, meaning due the same day. A null PaymentID would
                // make Convert throw.
                result.Add(new Tuple<int, int>(Convert.ToInt32(row["PaymentID"]), row.IsNull("PaymentDays") ? 0 : Convert.ToInt32(row["PaymentDays"])));
            }
            return result;
        }

        public DataSet GetAllItems()
        {
            return GetDataSet(@"SELECT ItemID, ReadQuantityFromScale, BarCode, TaxableGroupID, ShortDescription, Description, FamilyID, StockManagement
                                FROM Item");
        }

        /// <summary>
        /// The item's selling prices by price line, in line order: tax included (totals) and
        /// without tax (nets). False, with empty arrays, when the item has none.
        /// </summary>
        public bool GetPricesForItemID(string itemId, out decimal[] totals, out decimal[] nets)
        {
            DataTable table = GetDataSet(@"SELECT PriceLineID, UnitPrice, TaxIncludedPrice FROM ItemSellingPrices WHERE ItemID = @itemId ORDER BY PriceLineID",
                new SqlParameter("@itemId", itemId ?? string.Empty)).Tables[0];

            totals = new decimal[table.Rows.Count];
            nets = new decimal[table.Rows.Count];
            for (int i = 0; i < table.Rows.Count; i++)
            {
                // Null prices read as 0, so a zero here can mean either a stored zero or no value.
                totals[i] = table.Rows[i].IsNull("TaxIncludedPrice") ? 0 : Convert.ToDecimal(table.Rows[i]["TaxIncludedPrice"]);
                nets[i] = table.Rows[i].IsNull("UnitPrice") ? 0 : Convert.ToDecimal(table.Rows[i]["UnitPrice"]);
            }
            // Both out arrays are always assigned, with length zero when this returns false.
            return table.Rows.Count > 0;
        }

        public DataSet GetAllBarcodes()
        {
            return GetDataSet(@"SELECT ItemID, POSItemID, Description, Quantity, BarcodeType, SalePrice, TaxIncludedSalePrice
                                FROM ItemBarcode");
        }

        public DataSet GetAllFamilies()
        {
            return GetDataSet("SELECT FamilyID, Description FROM Family");
        }

        public DataSet GetAllUsers()
        {
            return GetDataSet(@"SELECT SalesmanID, SalesmanName, AddressLine1, AddressLine2, CountryID, PostalCode, MaximumDiscount, ComissionOnSale
                                FROM Salesman");
        }

        public DataSet GetAllAddress()
        {
            return GetDataSet(@"SELECT PartyID, AddressID, AddressLine1, AddressLine2, CountryID, PostalCode, AddressTypeCode
                                FROM PartyAddress");
        }

        public DataSet GetAllCustomerContract()
        {
            return GetDataSet(@"SELECT CustomerContractID, CustomerID, SerialToCreate, DocumentToCreate, Periodicity, Days, PaymentID, PriceLineID,
                                       ContractTaxIncluded, LastContractDate, InitialDate, FinalDate, NextContractDate, PartyAddressID
                                FROM CustomerContract");
        }

        public DataSet GetAllCustomerContractItem()
        {
            return GetDataSet(@"SELECT CustomerID, CustomerContractID, ItemID, ItemDescription, Quantity, UnitPrice, TaxIncludedPrice, Discount
                                FROM CustomerContractItem");
        }

        /// <summary>
        /// The document types the contracts create.
        /// </summary>
        public DataSet GetAllSageContractsDocumentsTypes()
        {
            return GetDataSet("SELECT DISTINCT DocumentToCreate AS TransDocumentID FROM CustomerContract WHERE DocumentToCreate IS NOT NULL");
        }

        /// <summary>
        /// The series the contracts create their documents in.
        /// </summary>
        public DataSet GetAllSageContractsDocumentsSeries()
        {
            return GetDataSet("SELECT DISTINCT SerialToCreate AS Series FROM CustomerContract WHERE SerialToCreate IS NOT NULL");
        }

        public DataSet GetTaxableGroups()
        {
            return GetDataSet("SELECT TaxableGroupID, Description FROM TaxableGroup");
        }

        #endregion

        #region Customers and items

        public bool CustomerExists(string customerId)
        {
            // A null id is looked up as an empty string. Database errors propagate here, because
            // ExecuteScalar does not catch.
            return Convert.ToInt32(ExecuteScalar("SELECT COUNT(*) FROM Customer WHERE CustomerID = @id", new SqlParameter("@id", customerId ?? string.Empty))) > 0;
        }

        /// <summary>
        /// Adds the local customer. The postal code and the city go together into PostalCode, as
        /// the pull splits them.
        /// </summary>
        public bool AddCustomer(Entity entity)
        {
            return Execute(@"INSERT INTO Customer (CustomerID, OrganizationName, KeyFederalTaxID, Telephone1, Telephone2, Telephone3, Telephone4,
                                                   MobileTelephone1, MobileTelephone2, Fax, PriceLineID, CountryID, AddressLine1, AddressLine2,
                                                   PostalCode, SalesmanID)
                             VALUES (@id, @name, @vat, @phone1, @phone2, @phone3, @phone4, @mobile1, @mobile2, @fax, @priceLine, @country,
                                     @address1, @address2, @postalCode, @salesman)",
                new SqlParameter("@id", entity.KeyId ?? string.Empty),
                new SqlParameter("@name", Value(entity.Name)),
                new SqlParameter("@vat", Value(entity.Vat)),
                new SqlParameter("@phone1", Value(entity.Phone1)),
                new SqlParameter("@phone2", Value(entity.Phone2)),
                new SqlParameter("@phone3", Value(entity.Phone3)),
                new SqlParameter("@phone4", Value(entity.Phone4)),
                new SqlParameter("@mobile1", Value(entity.MobilePhone1)),
                new SqlParameter("@mobile2", Value(entity.MobilePhone2)),
                new SqlParameter("@fax", Value(entity.Fax1)),
                new SqlParameter("@priceLine", entity.PriceLine),
                new SqlParameter("@country", Value(entity.Country)),
                new SqlParameter("@address1", Value(entity.Address)),
                new SqlParameter("@address2", Value(entity.State)),
                new SqlParameter("@postalCode", ((entity.PostalCode ?? string.Empty) + " " + (entity.City ?? string.Empty)).Trim()),
                new SqlParameter("@salesman", entity.SalesMan)) == 1;
        }

        public bool ItemExists(string itemId)
        {
            return Convert.ToInt32(ExecuteScalar("SELECT COUNT(*) FROM Item WHERE ItemID = @id", new SqlParameter("@id", itemId ?? string.Empty))) > 0;
        }

        /// <summary>
        /// Adds the local item with its taxable group (through Config) and its five retail prices
        /// as price lines 1 to 5.
        /// </summary>
        public bool AddItem(ItemBE item)
        {
            // Opening the connection and beginning the transaction happen outside the try. A
            // failure there propagates to the caller instead of returning false.
            using (SqlConnection connection = Open())
            using (SqlTransaction transaction = connection.BeginTransaction())
            {
                try
                {
                    // This uses the static Execute, which lets exceptions through, so any failed
                    // insert reaches the catch and rolls everything back. The instance Execute
                    // would log the error, return -1 and let the commit go ahead. Rows affected
                    // are not checked, so only an exception triggers the rollback.
                    Execute(connection, transaction,
                        @"INSERT INTO Item (ItemID, Description, ShortDescription, BarCode, TaxableGroupID, FamilyID, StockManagement, ReadQuantityFromScale)
                          VALUES (@id, @description, @shortDescription, @barcode, @taxableGroup, @family, @stock, @scale)",
                        new SqlParameter("@id", item.KeyId ?? string.Empty),
                        new SqlParameter("@description", Value(item.Description)),
                        new SqlParameter("@shortDescription", Value(item.ShortName1)),
                        new SqlParameter("@barcode", Value(item.Barcode)),
                        new SqlParameter("@taxableGroup", TaxableGroup(item.Tax1)),
                        new SqlParameter("@family", item.GroupId),
                        new SqlParameter("@stock", item.StockControl),
                        new SqlParameter("@scale", item.ItemType == (int)ItemTypeOption.Weight ? 1 : 0));

                    // Each pair is (net, tax included). Array index i becomes price line i + 1, so
                    // all five lines are written even when a price is zero.
                    var prices = new[]
                    {
                        Tuple.Create(item.NetPrice1, item.RetailPrice1), Tuple.Create(item.NetPrice2, item.RetailPrice2),
                        Tuple.Create(item.NetPrice3, item.RetailPrice3), Tuple.Create(item.NetPrice4, item.RetailPrice4),
                        Tuple.Create(item.NetPrice5, item.RetailPrice5)
                    };
                    for (int i = 0; i < prices.Length; i++)
                    {
                        Execute(connection, transaction,
                            @"INSERT INTO ItemSellingPrices (ItemID, PriceLineID, UnitPrice, TaxIncludedPrice) VALUES (@id, @line, @net, @total)",
                            new SqlParameter("@id", item.KeyId ?? string.Empty),
                            new SqlParameter("@line", i + 1),
                            new SqlParameter("@net", prices[i].Item1),
                            new SqlParameter("@total", prices[i].Item2));
                    }

                    transaction.Commit();
                    return true;
                }
                catch (Exception ex)
                {
                    transaction.Rollback();
                    Log.Write(ex);
                    return false;
                }
            }
        }

        #endregion

        #region Sales

        /// <summary>
        /// The sale header: the document is keyed by series, document type (the nature, e.g. "FT")
        /// and number, as every other row of the sale.
        /// </summary>
        public bool AddSaleTransaction(DocumentHeaderBE head, int lineCount)
        {
            return Execute(@"INSERT INTO SaleTransaction (TransSerial, TransDocument, TransDocNumber, CreateDate, PartyID, PartyFederalTaxID,
                                                          TotalAmount, TotalNetAmount, TotalTaxAmount, TotalGlobalDiscountAmount, TotalLineItems,
                                                          WorkstationID, SalesmanID)
                             VALUES (@serial, @document, @number, @date, @party, @vat, @total, @net, @tax, @discount, @lines, @workstation, @salesman)",
                KeyParameters(head,
                    new SqlParameter("@date", head.CreationDate),
                    new SqlParameter("@party", Value(head.EntityKeyId)),
                    new SqlParameter("@vat", Value(head.EntityVat)),
                    new SqlParameter("@total", head.Total),
                    new SqlParameter("@net", head.TotalNetAmount),
                    new SqlParameter("@tax", head.TotalTaxes),
                    new SqlParameter("@discount", head.TotalDiscounts),
                    new SqlParameter("@lines", lineCount),
                    new SqlParameter("@workstation", _workstationId),
                    new SqlParameter("@salesman", head.CreationUserId))) == 1;
        }

        /// <summary>
        /// The open balance of the sale in the customer's account.
        /// </summary>
        public bool AddCustomerLedgerAccount(DocumentHeaderBE head)
        {
            return Execute(@"INSERT INTO CustomerLedgerAccount (TransSerial, TransDocument, TransDocNumber, PartyID, CreateDate, DueDate, TotalAmount, TotalPendingAmount)
                             VALUES (@serial, @document, @number, @party, @date, @dueDate, @total, @pending)",
                KeyParameters(head,
                    new SqlParameter("@party", Value(head.EntityKeyId)),
                    new SqlParameter("@date", head.CreationDate),
                    new SqlParameter("@dueDate", head.DueDate < new DateTime(1753, 1, 1) ? head.CreationDate : head.DueDate),
                    new SqlParameter("@total", head.Total),
                    new SqlParameter("@pending", head.DueValue))) == 1;
        }

        /// <summary>
        /// One tax total of the sale: the taxable amount (Total), the tax (TotalTaxes) and the
        /// amount with tax (TotalIncome) of the lines with that tax and rate.
        /// </summary>
        public bool AddTaxTransaction(DocumentHeaderBE head, TaxValueBE taxValue)
        {
            return Execute(@"INSERT INTO TaxTransaction (TransSerial, TransDocument, TransDocNumber, TaxableGroupID, TaxRate, TaxableAmount, TaxAmount, TotalAmount)
                             VALUES (@serial, @document, @number, @group, @rate, @taxable, @tax, @total)",
                KeyParameters(head,
                    new SqlParameter("@group", TaxableGroup(taxValue.TaxId)),
                    new SqlParameter("@rate", taxValue.TaxValue),
                    new SqlParameter("@taxable", taxValue.Total),
                    new SqlParameter("@tax", taxValue.TotalTaxes),
                    new SqlParameter("@total", taxValue.TotalIncome))) == 1;
        }

        public bool AddSaleTransactionDetail(DocumentHeaderBE head, DocumentBodyBE line, int lineNumber)
        {
            return Execute(@"INSERT INTO SaleTransactionDetails (TransSerial, TransDocument, TransDocNumber, LineItemID, ItemID, Description, Quantity,
                                                                 UnitPrice, TaxIncludedPrice, DiscountAmount, TotalNetAmount, TaxableGroupID, TaxRate, WarehouseID)
                             VALUES (@serial, @document, @number, @line, @item, @description, @quantity, @unitPrice, @taxIncludedPrice, @discount,
                                     @net, @group, @rate, @warehouse)",
                KeyParameters(head,
                    new SqlParameter("@line", lineNumber),
                    new SqlParameter("@item", Value(line.ItemKeyId)),
                    new SqlParameter("@description", Value(line.ItemDescription)),
                    new SqlParameter("@quantity", line.Quantity),
                    new SqlParameter("@unitPrice", line.NetPrice),
                    new SqlParameter("@taxIncludedPrice", line.RetailPrice),
                    new SqlParameter("@discount", line.TotalDiscounts),
                    new SqlParameter("@net", line.TotalNetAmount),
                    new SqlParameter("@group", TaxableGroup(line.TaxId)),
                    new SqlParameter("@rate", line.TaxValue),
                    new SqlParameter("@warehouse", _warehouseId))) == 1;
        }

        public bool AddTaxTransactionDetail(DocumentHeaderBE head, DocumentBodyBE line, int lineNumber)
        {
            return Execute(@"INSERT INTO TaxTransactionDetails (TransSerial, TransDocument, TransDocNumber, LineItemID, TaxableGroupID, TaxRate, TaxableAmount, TaxAmount)
                             VALUES (@serial, @document, @number, @line, @group, @rate, @taxable, @tax)",
                KeyParameters(head,
                    new SqlParameter("@line", lineNumber),
                    new SqlParameter("@group", TaxableGroup(line.TaxId)),
                    new SqlParameter("@rate", line.TaxValue),
                    new SqlParameter("@taxable", line.TotalIncome),
                    new SqlParameter("@tax", line.TotalTaxes))) == 1;
        }

        /// <summary>
        /// Takes the sold quantity out of the warehouse's stock. An item without a stock row there
        /// (no stock control) is left alone and counts as done.
        /// </summary>
        public bool UpdateItemStock(DocumentHeaderBE head, string itemId, decimal quantity)
        {
            // ">= 0" treats zero rows affected (no stock row for this warehouse) as success. Only
            // -1, a logged failure, gives false. A negative quantity adds to stock.
            return Execute(@"UPDATE ItemStock SET PhysicalQty = PhysicalQty - @quantity WHERE ItemID = @item AND WarehouseID = @warehouse",
                new SqlParameter("@quantity", quantity),
                new SqlParameter("@item", itemId ?? string.Empty),
                new SqlParameter("@warehouse", _warehouseId)) >= 0;
        }

        public bool AddStockHistory(DocumentHeaderBE head, DocumentBodyBE line, int lineNumber)
        {
            return Execute(@"INSERT INTO StockHistory (TransSerial, TransDocument, TransDocNumber, TransactionLineID, ItemID, WarehouseID, CreateDate, Quantity, UnitPrice)
                             VALUES (@serial, @document, @number, @line, @item, @warehouse, @date, @quantity, @unitPrice)",
                KeyParameters(head,
                    new SqlParameter("@line", lineNumber),
                    new SqlParameter("@item", Value(line.ItemKeyId)),
                    new SqlParameter("@warehouse", _warehouseId),
                    new SqlParameter("@date", head.CreationDate),
                    new SqlParameter("@quantity", -line.Quantity),
                    new SqlParameter("@unitPrice", line.NetPrice))) == 1;
        }

        /// <summary>
        /// One payment of the sale (its payment type and amount); change given back is negative.
        /// </summary>
        public bool AddTenderLineItem(DocumentHeaderBE head, InvoicePaymentDetailsBE payment)
        {
            return Execute(@"INSERT INTO TenderLineItem (TransSerial, TransDocument, TransDocNumber, TenderID, Amount, WorkstationID, CreateDate)
                             VALUES (@serial, @document, @number, @tender, @amount, @workstation, @date)",
                KeyParameters(head,
                    new SqlParameter("@tender", payment.PaymentTypeId),
                    new SqlParameter("@amount", payment.IsChange ? -payment.Total : payment.Total),
                    new SqlParameter("@workstation", _workstationId),
                    new SqlParameter("@date", head.CreationDate))) == 1;
        }

        /// <summary>
        /// Moves the series' next number past this sale, never back.
        /// </summary>
        public bool UpdateDocumentCounter(DocumentHeaderBE head)
        {
            // The NextNumber <= @number condition stops the counter from ever moving back. With
            // NextNumber 10, sale 12 sets it to 13, and sale 8 then changes nothing. Zero rows,
            // also the case when the series row is missing, still counts as success because of the
            // >= 0.
            return Execute(@"UPDATE DocumentsSeries SET NextNumber = @number + 1
                             WHERE Series = @serial AND TransDocument = @document AND NextNumber <= @number",
                KeyParameters(head)) >= 0;
        }

        #endregion

        #region Helpers

        private SqlParameter[] KeyParameters(DocumentHeaderBE head, params SqlParameter[] others)
        {
            // A fresh list is built on every call. A SqlParameter already in one command's
            // collection cannot be added to another command.
            var parameters = new List<SqlParameter>
            {
                new SqlParameter("@serial", string.IsNullOrEmpty(head.DocumentSeriesId) ? head.SerieId.ToString() : head.DocumentSeriesId),
                new SqlParameter("@document", Value(head.InvoiceType)),
                new SqlParameter("@number", head.Number)
            };
            parameters.AddRange(others);
            return parameters.ToArray();
        }

        /// <summary>
        /// The Sage taxable group a local tax maps to (Config.XDToSageTaxes); 0 when unmapped.
        /// </summary>
        private int TaxableGroup(int taxId)
        {
            int group;
            // A null map and an unmapped tax id both give 0. The row is still written with group 0
            // rather than failing.
            return _config.XDToSageTaxes != null && _config.XDToSageTaxes.TryGetValue(taxId, out group) ? group : 0;
        }

        private static object Value(string text)
        {
            // ADO.NET treats a parameter whose Value is null as not supplied, and the command
            // fails. DBNull sends SQL NULL instead.
            return (object)text ?? DBNull.Value;
        }

        private SqlConnection Open()
        {
            var connection = new SqlConnection(_connectionString);
            connection.Open();
            return connection;
        }

        private DataSet GetDataSet(string sql, params SqlParameter[] parameters)
        {
            using (SqlConnection connection = Open())
            using (var command = new SqlCommand(sql, connection))
            using (var adapter = new SqlDataAdapter(command))
            {
                // Fill runs on the already open connection. The DataSet it fills is disconnected
                // and stays usable after the connection is disposed.
                command.Parameters.AddRange(parameters);
                var dataSet = new DataSet();
                adapter.Fill(dataSet);
                return dataSet;
            }
        }

        private object ExecuteScalar(string sql, params SqlParameter[] parameters)
        {
            using (SqlConnection connection = Open())
            using (var command = new SqlCommand(sql, connection))
            {
                command.Parameters.AddRange(parameters);
                return command.ExecuteScalar();
            }
        }

        /// <summary>
        /// Rows affected, or -1 when the command failed (the failure is logged).
        /// </summary>
        private int Execute(string sql, params SqlParameter[] parameters)
        {
            // The connection is opened inside the try, so a connection failure is also logged and
            // returned as -1. Callers compare with 1 or 0, so -1 always means failure.
            try
            {
                using (SqlConnection connection = Open())
                {
                    return Execute(connection, null, sql, parameters);
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return -1;
            }
        }

        /// <summary>
        /// Nothing is caught here. Exceptions propagate so a caller holding a transaction can roll
        /// it back.
        /// </summary>
        private static int Execute(SqlConnection connection, SqlTransaction transaction, string sql, params SqlParameter[] parameters)
        {
            using (var command = new SqlCommand(sql, connection, transaction))
            {
                command.Parameters.AddRange(parameters);
                return command.ExecuteNonQuery();
            }
        }

        #endregion
    }
}
