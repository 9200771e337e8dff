/*
 * Partial MySqlDA data-access code that reads and writes payment bank details, configuration
 * regions, customer checking-account movements, the customers that have such movements, and inbox
 * messages. Writes and single-row reads build named MySqlParameter arrays and hand them with fixed
 * SQL to ExecuteCommand or GetDataRow. List reads call GetDataTable and map each DataRow to an
 * entity field by field, skipping NULL columns so those properties keep their defaults. Customer
 * queries embed the customer key as an escaped string literal rather than a parameter. Payment,
 * region and inbox methods let exceptions reach the caller, after logging where a catch exists;
 * the checking-account list methods log them and return null.
 */
using System.Linq;
using System.Data;
using RalnoRa.Utils;
using System.Collections.Generic;
using System;
using RalnoRa.Entities;
using MySqlConnector;

namespace RalnoRa.Data
{
    /// <summary>
    ///  Data Acess Singleton MySQL
    /// </summary>
    public partial class MySqlDA : ISqlDA
    {
        /// <summary>
        /// Updates the PaymentBankDetails row whose Guid matches bankDetail.Guid, overwriting all
        /// fourteen other columns with the entity's current values, so a property left at its
        /// default replaces what was stored.
        /// </summary>
        public int PaymentBankDetailUpdate(PaymentBankDetail bankDetail)
        {
            // The size of 15 must equal the number of assignments below; a slot left unset would
            // stay null in the array passed on.
            MySqlParameter[] parameterArray = new MySqlParameter[15];

            // Parameters are bound by name, so the array order need not follow the column order in
            // this text, but every @p_ name here must have a matching entry below.
            String queryText = @"
                    update PaymentBankDetails
                    set
                        Number = @p_number, SerieId = @p_serieId, DocumentTypeId = @p_documentTypeId, 
                        PaymenttypeId = @p_paymenttypeId, PaymentMechanism = @p_paymentMechanism, DeferredDate = @p_deferredDate, AccountNumber = @p_accountNumber, CheckSequenceNumber = @p_checkSequenceNumber, 
                        Amount = @p_amount,  Observation = @p_observation, ImageGuid = @p_imageGuid, BankKeyId = @p_bankKeyId, BankDescription = @p_bankDescription, BusinessAccountId = @p_businessAccountId
                    where  
                        Guid = @p_guid;";

            try
            {
                // The Guid is sent as its string form, which is what PaymentBankDetailSelect
                // compares against when it looks the row up again.
                parameterArray[0] = new MySqlParameter("@p_guid", bankDetail.Guid.ToString());
                parameterArray[1] = new MySqlParameter("@p_number", bankDetail.Number);
                parameterArray[2] = new MySqlParameter("@p_serieId", bankDetail.SerieId);
                parameterArray[3] = new MySqlParameter("@p_documentTypeId", bankDetail.DocumentTypeId);
                parameterArray[4] = new MySqlParameter("@p_paymenttypeId", bankDetail.PaymenTypeId);
                parameterArray[5] = new MySqlParameter("@p_paymentMechanism", bankDetail.PaymentMechanism);
                parameterArray[6] = new MySqlParameter("@p_deferredDate", bankDetail.DeferredDate);
                parameterArray[7] = new MySqlParameter("@p_accountNumber", bankDetail.AccountNumber);
                parameterArray[8] = new MySqlParameter("@p_checkSequenceNumber", bankDetail.CheckSequenceNumber);
                parameterArray[9] = new MySqlParameter("@p_amount", bankDetail.Amount);
                parameterArray[10] = new MySqlParameter("@p_observation", bankDetail.Observation);
                // ImageGuid is stored as text in the same way and parsed back with new Guid(...)
                // when read.
                parameterArray[11] = new MySqlParameter("@p_imageGuid", bankDetail.ImageGuid.ToString());
                parameterArray[12] = new MySqlParameter("@p_bankKeyId", bankDetail.BankKeyId);
                parameterArray[13] = new MySqlParameter("@p_bankDescription", bankDetail.BankDescription);
                parameterArray[14] = new MySqlParameter("@p_businessAccountId", bankDetail.BusinessAccountId);

                String commandText = queryText;
                IDbDataParameter[] commandParameters = parameterArray;
                {
                    // The result of ExecuteCommand is handed back to the caller unchanged.
                    return ExecuteCommand(commandText, commandParameters);
                }

            }
            catch (Exception ex)
            {
                // The error is logged here and then rethrown, so callers still see the failure.
                Log.Write(ex);
                throw ex;
            }

        }
        /// <summary>
        /// Deletes by the document triple Number, SerieId and DocumentTypeId rather than by Guid,
        /// so every bank detail row sharing that triple is removed in one call.
        /// </summary>
        public int PaymentBankDetailDelete(int number, int serieId, int DocumentTypeId)
        {
            // Three named parameters, one per key column in the WHERE clause.
            MySqlParameter[] parameterArray = new MySqlParameter[3];

            String queryText = @"
                    delete from PaymentBankDetails
                    where  
                        Number = @p_number AND SerieId = @p_serieId AND DocumentTypeId = @p_documentTypeId;";

            try
            {
                parameterArray[0] = new MySqlParameter("@p_number", number);
                parameterArray[1] = new MySqlParameter("@p_serieId", serieId);
                parameterArray[2] = new MySqlParameter("@p_documentTypeId", DocumentTypeId);

                String commandText = queryText;
                IDbDataParameter[] commandParameters = parameterArray;
                {
                    // The value of ExecuteCommand is returned as is; a triple that matches nothing
                    // is not treated as an error here.
                    return ExecuteCommand(commandText, commandParameters);
                }

            }
            catch (Exception ex)
            {
                // As in the update, the exception is logged and then propagated.
                Log.Write(ex);
                throw ex;
            }

        }
        /// <summary>
        /// Deletes the single row identified by the entity's Guid; only Guid is read from
        /// bankDetail.
        /// </summary>
        public int PaymentBankDetailDelete(PaymentBankDetail bankDetail)
        {
            MySqlParameter[] parameterArray = new MySqlParameter[1];

            String queryText = @"
                    delete from PaymentBankDetails
                    where  
                        Guid = @p_guid;";

            try
            {
                // Unlike the update and the select, the Guid value is passed here without calling
                // ToString(), leaving its conversion to the driver.
                parameterArray[0] = new MySqlParameter("@p_guid", bankDetail.Guid);

                String commandText = queryText;
                IDbDataParameter[] commandParameters = parameterArray;
                {
                    return ExecuteCommand(commandText, commandParameters);
                }

            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }

        }
        /// <summary>
        /// Loads one bank detail by Guid, returning null when GetDataRow finds no row.
        /// </summary>
        public PaymentBankDetail PaymentBankDetailSelect(Guid guid)
        {

            MySqlParameter[] parameterArray = new MySqlParameter[1];

            String queryText = @"Select Guid, Number, SerieId, DocumentTypeId, PaymenttypeId, PaymentMechanism, DeferredDate, AccountNumber, CheckSequenceNumber, Amount,  Observation, ImageGuid, BankKeyId, BankDescription, BusinessAccountId From PaymentBankDetails Where Guid = @p_guid;";


            try
            {
                // The key is bound as the Guid's string form, matching how PaymentBankDetailUpdate
                // writes Guid.
                parameterArray[0] = new MySqlParameter("@p_guid", guid.ToString());

                String commandText = queryText;
                IDbDataParameter[] commandParameters = parameterArray;
                {
                    DataRow row = GetDataRow(commandText, commandParameters);
                    // Stays null unless a row comes back, which is the "not found" result callers
                    // receive.
                    PaymentBankDetail bankDetail = null;

                    if (row != null)
                    {
                        bankDetail = new PaymentBankDetail();

                        // new Guid(string) throws FormatException if the stored text is not a
                        // valid Guid; that exception reaches the catch below and is rethrown.
                        if (!row.IsNull("Guid")) { bankDetail.Guid = new Guid(row["Guid"].ToString()); }
                        if (!row.IsNull("Number")) { bankDetail.Number = Convert.ToInt32(row["Number"].ToString()); } // No checkings since no checkings are supposed to be needed...
                        if (!row.IsNull("SerieId")) { bankDetail.SerieId = Convert.ToInt32(row["SerieId"].ToString()); }
                        if (!row.IsNull("DocumentTypeId")) { bankDetail.DocumentTypeId = Convert.ToInt32(row["DocumentTypeId"].ToString()); }
                        if (!row.IsNull("PaymenttypeId")) { bankDetail.PaymenTypeId = Convert.ToInt32(row["PaymenttypeId"].ToString()); }
                        if (!row.IsNull("PaymentMechanism")) { bankDetail.PaymentMechanism = row["PaymentMechanism"].ToString(); }
                        // Dates go through ToString() and Convert.ToDateTime, so parsing follows
                        // the current culture's date format.
                        if (!row.IsNull("DeferredDate")) { bankDetail.DeferredDate = Convert.ToDateTime(row["DeferredDate"].ToString()); }
                        if (!row.IsNull("AccountNumber")) { bankDetail.AccountNumber = row["AccountNumber"].ToString(); }
                        if (!row.IsNull("CheckSequenceNumber")) { bankDetail.CheckSequenceNumber = row["CheckSequenceNumber"].ToString(); }
                        if (!row.IsNull("Amount")) { bankDetail.Amount = StringUtils.StringToDecimal(row["Amount"].ToString()); }
                        if (!row.IsNull("Observation")) { bankDetail.Observation = row["Observation"].ToString(); }
                        // A NULL ImageGuid leaves the property at its default value rather than
                        // failing.
                        if (!row.IsNull("ImageGuid")) { bankDetail.ImageGuid = new Guid(row["ImageGuid"].ToString()); }
                        if (!row.IsNull("BankKeyId")) { bankDetail.BankKeyId = row["BankKeyId"].ToString(); }
                        if (!row.IsNull("BankDescription")) { bankDetail.BankDescription = row["BankDescription"].ToString(); }
                        if (!row.IsNull("BusinessAccountId")) { bankDetail.BusinessAccountId = Convert.ToInt32(row["BusinessAccountId"].ToString()); }

                    }

                    return bankDetail;
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                // Lookup failures are logged and rethrown; only a missing row yields null.
                throw ex;
            }
        }
        /// <summary>
        /// Returns every configuration region with its country's description, ordered by Id; this
        /// method has no try/catch, so database or conversion errors go straight to the caller.
        /// </summary>
        public List<XConfigRegionBE> GetXConfigRegionList()
        {

            List<XConfigRegionBE> List = new List<XConfigRegionBE>();
            // The LEFT JOIN keeps regions whose CountryId matches no country; for those
            // CountryDescriptionHolder is DBNull, and DBNull.ToString() gives an empty string.
            DataTable table = GetDataTable("select XConfigRegions.Id as Id,XConfigRegions.KeyId as KeyId,XConfigRegions.CountryId as CountryId,XConfigRegions.Description as Description, XConfigCountries.Description as CountryDescriptionHolder from XConfigRegions left join XConfigCountries on XConfigRegions.CountryId = XConfigCountries.Id order by Id;");

            XConfigRegionBE region = null;

            // A null table yields an empty list, not null.
            if (table != null)
            {
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    region = new XConfigRegionBE();

                    // Id and CountryId are converted without a NULL check; a NULL value gives an
                    // empty string and Convert.ToInt32 then throws FormatException.
                    region.Id = Convert.ToInt32(table.Rows[i]["Id"].ToString());
                    region.KeyId = table.Rows[i]["KeyId"].ToString();
                    region.Description = table.Rows[i]["Description"].ToString();
                    region.CountryId = Convert.ToInt32(table.Rows[i]["CountryId"].ToString());
                    // CountryDescriptionHolder is filled from the joined country row, not from the
                    // regions table.
                    region.CountryDescriptionHolder = table.Rows[i]["CountryDescriptionHolder"].ToString();

                    List.Add(region);
                }
            }

            return List;
        }

        /// <summary>
        /// Lists the raw checking-account movements of one customer, ordered by RegisterDate.
        /// </summary>
        public List<CheckingAccountCustomersBE> GetAllFromCustomer(string customerKeyId)
        {

            // The key is escaped with MySqlHelper.EscapeString and placed inside single quotes in
            // the SQL; a null key becomes an empty string, which matches only rows whose
            // CustomerKeyId is empty.
            string queryText = @"SELECT Id,        CustomerKeyId,        CustomerName,        RegisterDate,        ExpirationDate,        SerieId,        DocNumber,        InternalNumber,        Description,        Total,        Type,        CurrencyId,        DocumentTypeId,       CurrencyRate  FROM CheckingAccountCustomers  WHERE CustomerKeyId = '" + MySqlHelper.EscapeString(customerKeyId ?? "") + @"'  ORDER BY RegisterDate;";

            DataTable table;
            // This first instance is replaced on every loop pass; only the objects created inside
            // the loop end up in the list.
            CheckingAccountCustomersBE customer = new CheckingAccountCustomersBE();
            List<CheckingAccountCustomersBE> List = new List<CheckingAccountCustomersBE>();
            try
            {
                table = Db.CurrentDatabase.GetDataTable(queryText);

                if (table != null)
                {
                    for (Int32 i = 0; i < table.Rows.Count; i++)
                    {
                        DataRow row = table.Rows[i];
                        customer = new CheckingAccountCustomersBE();

                        // Id is converted once here without a NULL check and again on the next
                        // line with one, so the check only helps if this first conversion
                        // succeeds.
                        customer.Id = Convert.ToInt32(row["Id"].ToString());

                        if (!row.IsNull("Id")) { customer.Id = Convert.ToInt32(row["Id"].ToString()); }
                        if (!row.IsNull("CustomerKeyId")) { customer.CustomerKeyId = row["CustomerKeyId"].ToString(); }
                        if (!row.IsNull("CustomerName")) { customer.CustomerName = row["CustomerName"].ToString(); }
                        if (!row.IsNull("RegisterDate")) { customer.RegisterDate = Convert.ToDateTime(row["RegisterDate"].ToString()); }
                        if (!row.IsNull("ExpirationDate")) { customer.ExpirationDate = Convert.ToDateTime(row["ExpirationDate"].ToString()); }
                        if (!row.IsNull("SerieId")) { customer.SerieId = Convert.ToInt32(row["SerieId"].ToString()); }
                        if (!row.IsNull("DocNumber")) { customer.DocNumber = Convert.ToInt32(row["DocNumber"].ToString()); }
                        if (!row.IsNull("InternalNumber")) { customer.InternalNumber = Convert.ToInt32(row["InternalNumber"].ToString()); }
                        if (!row.IsNull("Description")) { customer.Description = row["Description"].ToString(); }
                        // Total is rounded to two decimals with midpoint away from zero, e.g.
                        // 10.125 becomes 10.13 and -10.125 becomes -10.13; CurrencyRate below is
                        // not rounded.
                        if (!row.IsNull("Total")) { customer.Total = Math.Round(StringUtils.StringToDecimal(row["Total"].ToString()), 2, MidpointRounding.AwayFromZero); }
                        if (!row.IsNull("Type")) { customer.Type = row["Type"].ToString(); }
                        if (!row.IsNull("CurrencyId")) { customer.CurrencyId = Convert.ToInt32(row["CurrencyId"].ToString()); }
                        if (!row.IsNull("DocumentTypeId")) { customer.DocumentTypeId = Convert.ToInt32(row["DocumentTypeId"].ToString()); }
                        if (!row.IsNull("CurrencyRate")) { customer.CurrencyRate = StringUtils.StringToDecimal(row["CurrencyRate"].ToString()); }



                        // Rows are appended in query order, so the list stays sorted by
                        // RegisterDate.
                        List.Add(customer);
                    }
                    // A table with no rows gives an empty list; null is returned only when
                    // GetDataTable returns null or an exception occurs.
                    return List;
                }

                return null;
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed; callers get null and must check for it.
                Log.Write(ex);

                return null;
            }

        }

        /// <summary>
        /// Builds a detailed statement for one customer: each credit movement as one summary line
        /// plus the document body lines behind the customer's movements, merged and ordered by Id.
        /// </summary>
        public List<CheckingAccountCustomersBE> GetAllDetailedFromCustomer(string customerKeyId)
        {
            // The key is escaped once and reused in both halves of the UNION so the two WHERE
            // clauses match the same customer.
            string escapedKeyId = MySqlHelper.EscapeString(customerKeyId ?? "");

            // The first SELECT takes only Type 'C' rows and fakes a single line with Quantity and
            // RetailPrice of 1 and ItemKeyId built as SerieId/DocNumber, e.g. SerieId 3 and
            // DocNumber 125 give "3/125". The second SELECT joins DocumentsBodys on type, series
            // and number and computes each line total as TotalAmount + ServiceTaxValue -
            // HoldingTaxValue, e.g. 100 + 23 - 5 = 118. Its filter on CreationDate IS NOT NULL
            // drops rows without a creation date. UNION ALL keeps duplicates, and both halves must
            // keep the same column count and order.
            string queryText = @"Select
					CC.Id AS Id,
				    CC.RegisterDate AS CreationDate,
					CC.ExpirationDate AS ExpirationDate,
				    CONCAT(CC.SerieId, '/', CC.DocNumber) AS ItemKeyId,
				    CC.Description AS ItemDescription,
				    (1) AS Quantity,
				    (1) AS RetailPrice,
				    cc.Total AS TotalAmount,
				    (0) AS Terminal,
				    (0) AS Userid,
				    CC.Type AS MovementType,
					CC.CurrencyId,
                    CC.DocumentTypeId,
					CC.CurrencyRate
				FROM CheckingAccountCustomers AS CC
				WHERE CC.Type = 'C' AND CC.CustomerKeyId = '" + escapedKeyId + @"'
				UNION ALL
				SELECT 
					CC.Id AS Id,
					DATE(db.CreationDate) AS CreationDate,
					CC.ExpirationDate AS ExpirationDate,
					db.ItemKeyId AS ItemKeyId,
					db.ItemDescription AS ItemDescription,
					db.Quantity AS Quantity,
					db.RetailPrice AS RetailPrice,
					db.TotalAmount + db.ServiceTaxValue - db.HoldingTaxValue as TotalAmount,
					db.Terminal AS Terminal,
					db.CreationUserid AS Userid,
					CC.Type AS MovementType,
					CC.CurrencyId,
                    CC.DocumentTypeId,
					CC.CurrencyRate
				FROM CheckingAccountCustomers AS CC
				LEFT JOIN DocumentsBodys AS db 
					   ON db.DocumentTypeId = CC.DocumentTypeId
					  AND db.SerieId = CC.SerieId
					  AND db.Number = CC.DocNumber
				WHERE
					CustomerKeyId = '" + escapedKeyId + @"' AND CreationDate IS NOT NULL
				ORDER BY Id;";

            DataTable table;
            // The instance created here is overwritten inside the loop and is never added.
            CheckingAccountCustomersBE customer = new CheckingAccountCustomersBE();
            List<CheckingAccountCustomersBE> List = new List<CheckingAccountCustomersBE>();
            try
            {
                table = Db.CurrentDatabase.GetDataTable(queryText);

                if (table != null)
                {
                    for (Int32 i = 0; i < table.Rows.Count; i++)
                    {
                        DataRow row = table.Rows[i];
                        customer = new CheckingAccountCustomersBE();

                        if (!row.IsNull("Id")) { customer.Id = Convert.ToInt32(row["Id"].ToString()); }
                        // The CreationDate column fills RegisterDate; for body lines it is
                        // DATE(...) of the body's creation time, so the time part is cut.
                        if (!row.IsNull("CreationDate")) { customer.RegisterDate = Convert.ToDateTime(row["CreationDate"].ToString()); }
                        if (!row.IsNull("ExpirationDate")) { customer.ExpirationDate = Convert.ToDateTime(row["ExpirationDate"].ToString()); }
                        // ItemKeyId is "SerieId/DocNumber" for credit summary lines and the
                        // article key for body lines.
                        if (!row.IsNull("ItemKeyId")) { customer.ItemKeyId = row["ItemKeyId"].ToString(); }
                        // Description receives the item description, not the movement description
                        // used by GetAllFromCustomer.
                        if (!row.IsNull("ItemDescription")) { customer.Description = row["ItemDescription"].ToString(); }
                        if (!row.IsNull("Quantity")) { customer.Quantity = StringUtils.StringToDecimal(row["Quantity"].ToString()); }
                        if (!row.IsNull("RetailPrice")) { customer.RetailPrice = StringUtils.StringToDecimal(row["RetailPrice"].ToString()); }
                        // Unlike GetAllFromCustomer, Total is taken without rounding, so line
                        // totals keep whatever decimals the database computed.
                        if (!row.IsNull("TotalAmount")) { customer.Total = StringUtils.StringToDecimal(row["TotalAmount"].ToString()); }
                        // Terminal and Userid are 0 on credit summary lines, since the first
                        // SELECT sets them as constants.
                        if (!row.IsNull("Terminal")) { customer.TerminalId = Convert.ToInt32(row["Terminal"].ToString()); }
                        if (!row.IsNull("Userid")) { customer.UserId = Convert.ToInt32(row["Userid"].ToString()); }
                        if (!row.IsNull("MovementType")) { customer.Type = row["MovementType"].ToString(); }
                        if (!row.IsNull("CurrencyId")) { customer.CurrencyId = Convert.ToInt32(row["CurrencyId"].ToString()); }
                        if (!row.IsNull("DocumentTypeId")) { customer.DocumentTypeId = Convert.ToInt32(row["DocumentTypeId"].ToString()); }
                        if (!row.IsNull("CurrencyRate")) { customer.CurrencyRate = StringUtils.StringToDecimal(row["CurrencyRate"].ToString()); }



                        List.Add(customer);
                    }
                    // An empty result gives an empty list; null means the table was null or an
                    // exception was logged.
                    return List;
                }

                return null;
            }
            catch (Exception ex)
            {
                Log.Write(ex);

                return null;
            }
        }

        /// <summary>
        /// Returns the Entities records of every customer key that appears in
        /// CheckingAccountCustomers, using two queries: one for the distinct keys, then one for the
        /// matching entities.
        /// </summary>
        public List<Entity> GetAllCustomerWithCA()
        {
            DataTable table;
            string customerKeyNames = "";
            Entity customer;
            List<Entity> customerList = new List<Entity>();


            try
            {
                // GROUP BY yields each CustomerKeyId once, sorted, so the IN list built below has
                // no duplicates.
                string queryOne = "SELECT CustomerKeyId" +
                                "   FROM CheckingAccountCustomers" +
                                "  GROUP BY CustomerKeyId" +
                                " ORDER BY CustomerKeyId;";

                table = Db.CurrentDatabase.GetDataTable(queryOne);

                // When no customer has movements the method returns null rather than an empty
                // list, which avoids running the second query with an empty IN list.
                if (table.Rows.Count <= 0) { return null; }

                for (int i = 0; i < table.Rows.Count; i++)
                {

                    // Builds a comma-separated list of quoted, escaped keys, e.g. keys C1 and C2
                    // give 'C1','C2'; Convert.ToString on a DBNull key yields an empty string, so
                    // that key becomes ''.
                    if (customerKeyNames.Length == 0)
                    {
                        customerKeyNames = "'" + MySqlHelper.EscapeString(Convert.ToString(table.Rows[i][0]) ?? "") + "'";
                    }
                    else
                    {
                        customerKeyNames = customerKeyNames + ",'" + MySqlHelper.EscapeString(Convert.ToString(table.Rows[i][0]) ?? "") + "'";
                    }
                }
                // The entities are chosen with KeyId IN (...) on the list just built and ordered
                // by Id, so the result order does not follow the key order of the first query.
                var queryTwo = "Select " +
                                     "\t\tId, KeyId, Name, Address, AddressLine2, portNumber, Complement, Neighborhood, Reference, PostalCode, City, State, Country, DeliveryRegionId, Vat, BankName, BankIdentifierCode, BankIBAN, BankCardNumber\t" +
                                     ", Phone1, Phone2, MobilePhone1, MobilePhone2, Fax1, Fax2, Email1, Email2, ContactName, ContactPhone, ContactEmail\t" +
                                     ", Obs, DefaultRetailPrice, DefaultPaymentType, LimitCredit, LastPurchase, Balance, Discount, DateOfBirth, Password, Latitude, Longitude\t" +
                                "FROM Entities " +
                                "\tWHERE KeyId IN (" + customerKeyNames + ") " +
                                "  ORDER by Id ;";

                // The same table variable now holds the entities, replacing the key list.
                table = Db.CurrentDatabase.GetDataTable(queryTwo);

                if (table != null)
                {
                    for (Int32 i = 0; i < table.Rows.Count; i++)
                    {
                        DataRow row = table.Rows[i];
                        customer = new Entity();

                        // Id is read without a NULL check; a NULL or non-numeric Id throws, and
                        // the catch below turns that into a null result for the whole list.
                        customer.Id = Convert.ToInt32(row["Id"].ToString());

                        if (!row.IsNull("KeyId")) { customer.KeyId = row["KeyId"].ToString(); }
                        if (!row.IsNull("Name")) { customer.Name = row["Name"].ToString(); }
                        if (!row.IsNull("Address")) { customer.Address = row["Address"].ToString(); }
                        if (!row.IsNull("AddressLine2")) { customer.AddressLine2 = row["AddressLine2"].ToString(); }
                        if (!row.IsNull("portNumber")) { customer.PortNumber = row["portNumber"].ToString(); }
                        if (!row.IsNull("Complement")) { customer.Complement = row["Complement"].ToString(); }
                        if (!row.IsNull("Neighborhood")) { customer.Neighborhood = row["Neighborhood"].ToString(); }
                        if (!row.IsNull("Reference")) { customer.Reference = row["Reference"].ToString(); }
                        if (!row.IsNull("PostalCode")) { customer.PostalCode = row["PostalCode"].ToString(); }
                        if (!row.IsNull("City")) { customer.City = row["City"].ToString(); }
                        if (!row.IsNull("State")) { customer.State = row["State"].ToString(); }
                        if (!row.IsNull("Country")) { customer.Country = row["Country"].ToString(); }
                        // When IsNullOrNotExists is true DeliveryRegionId is set explicitly to 0,
                        // so the field always ends up with a value.
                        if (!(row.IsNullOrNotExists("DeliveryRegionId"))) { customer.DeliveryRegionId = Convert.ToInt32(row["DeliveryRegionId"].ToString()); } else { customer.DeliveryRegionId = 0; }
                        if (!row.IsNull("Vat")) { customer.Vat = row["Vat"].ToString(); }
                        if (!row.IsNull("BankName")) { customer.BankName = row["BankName"].ToString(); }
                        if (!row.IsNull("BankIdentifierCode")) { customer.BankIdentifierCode = row["BankIdentifierCode"].ToString(); }
                        if (!row.IsNull("BankIBAN")) { customer.BankIBAN = row["BankIBAN"].ToString(); }
                        if (!row.IsNull("BankCardNumber")) { customer.BankCardNumber = row["BankCardNumber"].ToString(); }
                        if (!row.IsNull("Phone1")) { customer.Phone1 = row["Phone1"].ToString(); }
                        if (!row.IsNull("Phone2")) { customer.Phone2 = row["Phone2"].ToString(); }
                        if (!row.IsNull("MobilePhone1")) { customer.MobilePhone1 = row["MobilePhone1"].ToString(); }
                        if (!row.IsNull("MobilePhone2")) { customer.MobilePhone2 = row["MobilePhone2"].ToString(); }
                        if (!row.IsNull("Fax1")) { customer.Fax1 = row["Fax1"].ToString(); }
                        if (!row.IsNull("Fax2")) { customer.Fax2 = row["Fax2"].ToString(); }
                        if (!row.IsNull("Email1")) { customer.Email1 = row["Email1"].ToString(); }
                        if (!row.IsNull("Email2")) { customer.Email2 = row["Email2"].ToString(); }
                        if (!row.IsNull("ContactName")) { customer.ContactName = row["ContactName"].ToString(); }
                        if (!row.IsNull("ContactPhone")) { customer.ContactPhone = row["ContactPhone"].ToString(); }
                        if (!row.IsNull("ContactEmail")) { customer.ContactEmail = row["ContactEmail"].ToString(); }
                        if (!row.IsNull("Obs")) { customer.Obs = row["Obs"].ToString(); }
                        // DefaultRetailPrice and DefaultPaymentType are read as integers; a stored
                        // value that is not a whole number makes Convert.ToInt32 throw.
                        if (!row.IsNull("DefaultRetailPrice")) { customer.DefaultRetailPrice = Convert.ToInt32(row["DefaultRetailPrice"].ToString()); }
                        if (!row.IsNull("DefaultPaymentType")) { customer.DefaultPaymentType = Convert.ToInt32(row["DefaultPaymentType"].ToString()); }
                        // Monetary fields use StringUtils.StringToDecimal on the column's string
                        // form rather than a direct cast.
                        if (!row.IsNull("LimitCredit")) { customer.LimitCredit = StringUtils.StringToDecimal(row["LimitCredit"].ToString()); }
                        if (!row.IsNull("LastPurchase")) { customer.LastPurchase = Convert.ToDateTime(row["LastPurchase"].ToString()); }
                        if (!row.IsNull("Balance")) { customer.Balance = StringUtils.StringToDecimal(row["Balance"].ToString()); }
                        if (!row.IsNull("Discount")) { customer.Discount = StringUtils.StringToDecimal(row["Discount"].ToString()); }
                        if (!row.IsNull("DateOfBirth")) { customer.DateOfBirth = Convert.ToDateTime(row["DateOfBirth"].ToString()); }
                        if (!row.IsNull("Password")) { customer.Password = row["Password"].ToString(); }
                        if (!row.IsNull("Latitude")) { customer.Latitude = row["Latitude"].ToString(); }
                        if (!row.IsNull("Longitude")) { customer.Longitude = row["Longitude"].ToString(); }


                        customerList.Add(customer);
                    }
                    return customerList;
                }

                return null;
            }
            catch (Exception ex)
            {
                // Any failure in either query or in the mapping is logged, and the caller receives
                // null.
                Log.Write(ex);

                return null;
            }

        }

        ///****************************************************
        ///*****************    INBOX    **********************

        public int InboxInsert(InboxBE inbox)
        {
            // Inserts a new inbox message; Id is not supplied, so the Id column gets whatever
            // value the database assigns.
            MySqlParameter[] parameterArray = new MySqlParameter[8];

            // The placeholder @p_messageSatus must be spelled exactly as in the parameter below;
            // renaming only one of the two would leave the value unbound.
            String queryText = @"insert into Inbox
                  (
                     Sender, UserId, Receiver, CreationDate, Priority, MessageStatus, MessageType, Message
                  )
                  values
                  (
                    @p_sender, @p_userId, @p_receiver, @p_creationDate, @p_priority, @p_messageSatus, @p_messageType, @p_message
                  )";

            try
            {
                parameterArray[0] = new MySqlParameter("@p_sender", inbox.Sender); // No checkings since no checkings are supposed to be needed...
                parameterArray[1] = new MySqlParameter("@p_userId", inbox.UserId);
                parameterArray[2] = new MySqlParameter("@p_receiver", inbox.Receiver);
                // The enum and date properties are passed as parameter values directly, leaving
                // their conversion to the driver.
                parameterArray[3] = new MySqlParameter("@p_creationDate", inbox.CreationDate);
                parameterArray[4] = new MySqlParameter("@p_priority", inbox.Priority);
                parameterArray[5] = new MySqlParameter("@p_messageSatus", inbox.MessageStatus);
                parameterArray[6] = new MySqlParameter("@p_messageType", inbox.MessageType);
                parameterArray[7] = new MySqlParameter("@p_message", inbox.Message);

                String commandText = queryText;
                IDbDataParameter[] commandParameters = parameterArray;
                // The value returned by ExecuteCommand is handed back unchanged; the new Id is not
                // read back here.
                return ExecuteCommand(commandText, commandParameters);

            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }



        /// <summary>
        /// Overwrites every column of the inbox row whose Id matches inbox.Id.
        /// </summary>
        public int InboxUpdate(InboxBE inbox)
        {
            MySqlParameter[] parameterArray = new MySqlParameter[9];

            String queryText = @"update Inbox
                  set
                    Sender = @p_sender, UserId = @p_userId, Receiver = @p_receiver, CreationDate = @p_creationDate, Priority = @p_priority, MessageStatus = @p_messageSatus, MessageType = @p_messageType, Message = @p_message
                  Where Id = @p_id;";

            try
            {
                // Id goes first in the array while it comes last in the SQL; since binding is by
                // name, the order has no effect.
                parameterArray[0] = new MySqlParameter("@p_id", inbox.Id); // No checkings since no checkings are supposed to be needed...
                parameterArray[1] = new MySqlParameter("@p_sender", inbox.Sender);
                parameterArray[2] = new MySqlParameter("@p_userId", inbox.UserId);
                parameterArray[3] = new MySqlParameter("@p_receiver", inbox.Receiver);
                parameterArray[4] = new MySqlParameter("@p_creationDate", inbox.CreationDate);
                parameterArray[5] = new MySqlParameter("@p_priority", inbox.Priority);
                parameterArray[6] = new MySqlParameter("@p_messageSatus", inbox.MessageStatus);
                parameterArray[7] = new MySqlParameter("@p_messageType", inbox.MessageType);
                parameterArray[8] = new MySqlParameter("@p_message", inbox.Message);

                String commandText = queryText;
                IDbDataParameter[] commandParameters = parameterArray;
                return ExecuteCommand(commandText, commandParameters);

            }
            catch (Exception ex)
            {
                Log.Write(ex);
                // As with insert, failures are logged and rethrown.
                throw ex;
            }
        }

        /// <summary>
        /// Deletes the inbox row whose Id matches inbox.Id; only Id is read from the entity.
        /// </summary>
        public int InboxDelete(InboxBE inbox)
        {

            MySqlParameter[] parameterArray = new MySqlParameter[1];

            String queryText = @"delete from Inbox
                  Where Id = @p_id;";

            try
            {
                parameterArray[0] = new MySqlParameter("@p_id", inbox.Id);

                String commandText = queryText;
                IDbDataParameter[] commandParameters = parameterArray;
                return ExecuteCommand(commandText, commandParameters);

            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }

        }

        /// <summary>
        /// Loads one inbox message by Id, returning null when no row matches.
        /// </summary>
        public InboxBE InboxSelect(int inboxId)
        {
            MySqlParameter[] parameterArray = new MySqlParameter[1];

            String queryText = @"select
                    Id, Sender, UserId, Receiver, CreationDate, Priority, MessageStatus, MessageType, Message
                  from Inbox
                  Where Id = @p_id";

            try
            {
                parameterArray[0] = new MySqlParameter("@p_id", inboxId);

                String commandText = queryText;
                IDbDataParameter[] commandParameters = parameterArray;
                {
                    DataRow row = GetDataRow(commandText, commandParameters);

                    if (row != null)
                    {
                        InboxBE inbox = new InboxBE();
                        // Id is taken from the argument, not from the row, since the row was found
                        // by that Id.
                        inbox.Id = inboxId;

                        if (!row.IsNull("Sender")) { inbox.Sender = Convert.ToInt32(row["Sender"].ToString()); }
                        if (!row.IsNull("UserId")) { inbox.UserId = Convert.ToInt32(row["UserId"].ToString()); }
                        if (!row.IsNull("Receiver")) { inbox.Receiver = row["Receiver"].ToString(); }
                        if (!row.IsNull("CreationDate")) { inbox.CreationDate = Convert.ToDateTime(row["CreationDate"].ToString()); }
                        // These are unboxing casts from object straight to the enum types, which
                        // succeed only when the boxed value is exactly the enum's underlying type;
                        // any other numeric type read by the driver throws InvalidCastException.
                        if (!row.IsNull("Priority")) { inbox.Priority = (InboxBE.InboxMessagePriority)row["Priority"]; }
                        if (!row.IsNull("MessageStatus")) { inbox.MessageStatus = (InboxBE.InboxMessageStatus)row["MessageStatus"]; }
                        if (!row.IsNull("MessageType")) { inbox.MessageType = (InboxBE.InboxMessageType)row["MessageType"]; }
                        if (!row.IsNull("Message")) { inbox.Message = row["Message"].ToString(); }
                        return inbox;
                    }

                    // Null means no message with that Id; failures are rethrown below instead.
                    return null;
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

    } // *********************     [ FIM DOS PARTIAL CLASS MYSQLDA ]     *********************
}
