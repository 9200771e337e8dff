/*
 * Reads and writes SQLite rows for three areas: customer checking-account movements and the
 * customers that have them, inbox messages, and delivery regions. The checking-account readers
 * build SQL text by splicing in a customer key with its single quotes doubled. They run it through
 * Db.CurrentDatabase.GetDataTable and copy each DataRow column by column into entity objects,
 * skipping null columns so the entity keeps its default. Their failures are logged and turned into
 * a null result. The inbox and delivery-region methods instead bind named SqliteParameter values,
 * go through ExecuteCommand, GetDataRow and GetDataTable, and log then rethrow any exception, so
 * callers must handle both styles.
 */
using System;
using System.Data;


using RalnoRa.Entities;
using RalnoRa.Utils;
using System.Collections.Generic;
using Mono.Data.Sqlite;

namespace RalnoRa.Data
{
    public partial class SqliteDA : ISqlDA
    {
        #region CheckingAccountCustomers


        /// <summary>
        /// Returns every checking-account movement stored for one customer key, ordered by Id, one
        /// entity per table row. A null key becomes an empty string, so it matches only rows whose
        /// CustomerKeyId is empty. The result is an empty list when the customer has no rows, and
        /// null when GetDataTable yields null or any step throws, so null and empty carry different
        /// meanings for callers.
        /// </summary>
        public List<CheckingAccountCustomersBE> GetAllFromCusmore(string customerKeyId)
        {
            DataTable dt;
            // Doubling each single quote lets the key sit inside the quoted SQL literal below; for
            // example the key AB'1 becomes AB''1, which SQLite reads back as AB'1.
            string safeCustomerKeyId = (customerKeyId ?? string.Empty).Replace("'", "''");
            // Adding 0.000000 to Total makes SQLite compute a REAL result, so a total stored as an
            // integer still comes back as a floating-point value before the decimal conversion
            // below.
            string sqlQuery =
                "SELECT Id," +
                "       CustomerKeyId," +
                "       CustomerName," +
                "       RegisterDate," +
                "       ExpirationDate," +
                "       SerieId," +
                "       DocNumber," +
                "       InternalNumber," +
                "       Description," +
                "       Total + 0.000000 as Total," +
                "       Type," +
                "       CurrencyId," +
                "       DocumentTypeId," +
                "      CurrencyRate " +
                " FROM CheckingAccountCustomers " +
                " WHERE CustomerKeyId = '" + safeCustomerKeyId + "' " +
                " ORDER BY Id;";

            CheckingAccountCustomersBE data = new CheckingAccountCustomersBE();
            List<CheckingAccountCustomersBE> result = new List<CheckingAccountCustomersBE>();

            try
            {
                dt = Db.CurrentDatabase.GetDataTable(sqlQuery);

                if (dt != null)
                {
                    // Rows are mapped in table order, which is the ORDER BY Id of the query, so
                    // the list keeps that order.
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        DataRow row = dt.Rows[i];

                        // A fresh entity per row is needed because the list stores references;
                        // reusing one object would make every entry show the last row's values.
                        data = new CheckingAccountCustomersBE();
                        data.Id = Convert.ToInt32(row["Id"].ToString());

                        if (!row.IsNull("Id"))
                        {
                            data.Id = Convert.ToInt32(row["Id"].ToString());
                        }
                        // From here each column is copied only when it is not DBNull; a null
                        // column leaves the property at whatever a new CheckingAccountCustomersBE
                        // holds.
                        if (!row.IsNull("CustomerKeyId"))
                        {
                            data.CustomerKeyId = row["CustomerKeyId"].ToString();
                        }
                        if (!row.IsNull("CustomerName"))
                        {
                            data.CustomerName = row["CustomerName"].ToString();
                        }
                        if (!row.IsNull("RegisterDate"))
                        {
                            // Convert.ToDateTime parses the column's text with the current
                            // culture, so the stored format must be one that culture reads; an
                            // unreadable value throws, and the catch turns the whole call into
                            // null.
                            data.RegisterDate = Convert.ToDateTime(row["RegisterDate"].ToString());
                        }
                        if (!row.IsNull("ExpirationDate"))
                        {
                            data.ExpirationDate = Convert.ToDateTime(row["ExpirationDate"].ToString());
                        }
                        if (!row.IsNull("SerieId"))
                        {
                            // Integer columns go through ToString and Convert.ToInt32; a stored
                            // value with a fraction such as 3.5 fails to parse and ends the whole
                            // read with null, not just this row.
                            data.SerieId = Convert.ToInt32(row["SerieId"].ToString());
                        }
                        if (!row.IsNull("DocNumber"))
                        {
                            data.DocNumber = Convert.ToInt32(row["DocNumber"].ToString());
                        }
                        if (!row.IsNull("InternalNumber"))
                        {
                            data.InternalNumber = Convert.ToInt32(row["InternalNumber"].ToString());
                        }
                        if (!row.IsNull("Description"))
                        {
                            data.Description = row["Description"].ToString();
                        }
                        if (!row.IsNull("Total"))
                        {
                            // Total is rounded to two places with midpoints pushed away from zero:
                            // 12.345 becomes 12.35 and -12.345 becomes -12.35, where the default
                            // banker's rounding would give 12.34.
                            data.Total = Math.Round(StringUtils.StringToDecimal(row["Total"].ToString()), 2, MidpointRounding.AwayFromZero);
                        }
                        if (!row.IsNull("Type"))
                        {
                            data.Type = row["Type"].ToString();
                        }
                        if (!row.IsNull("CurrencyId"))
                        {
                            data.CurrencyId = Convert.ToInt32(row["CurrencyId"].ToString());
                        }
                        if (!row.IsNull("DocumentTypeId"))
                        {
                            data.DocumentTypeId = Convert.ToInt32(row["DocumentTypeId"].ToString());
                        }
                        if (!row.IsNull("CurrencyRate"))
                        {
                            // CurrencyRate is not rounded, unlike Total, so it keeps whatever
                            // precision StringToDecimal returns.
                            data.CurrencyRate = StringUtils.StringToDecimal(row["CurrencyRate"].ToString());
                        }
                        result.Add(data);
                    }
                    return result;
                }
                // A null table is reported as null rather than as an empty list.
                return null;
            }
            catch (Exception ex)
            {
                // Any exception, including a parse failure in one row, is logged and discards the
                // rows already mapped.
                Log.Write(ex);
                return null;
            }
        }


        /// <summary>
        /// Builds a customer's account statement from two views of the same
        /// CheckingAccountCustomers rows. Movements of type C appear as one summary line each.
        /// Every movement of the customer that has matching document body lines appears once per
        /// body line, with that line's item, quantity, price, amount, terminal and user. Returns an
        /// empty list when nothing matches, and null on a null table or on any exception.
        /// </summary>
        public List<CheckingAccountCustomersBE> GetAllDetailedFromCustomer(string customerKeyId)
        {
            DataTable dt;
            // Same quote doubling as GetAllFromCusmore; the one escaped value is spliced into both
            // halves of the UNION.
            string safeCustomerKeyId = (customerKeyId ?? string.Empty).Replace("'", "''");
            // The first branch turns each type C movement into a summary line whose ItemKeyId
            // joins series and number, so SerieId 3 and DocNumber 15 give 3/15, with Quantity and
            // RetailPrice fixed at 1 and Terminal and Userid at 0. The second branch left-joins
            // movements of any type to DocumentsBodys on document type, series and number, and the
            // CreationDate IS NOT NULL test drops movements for which the join found no body line.
            // A C movement that has body lines therefore appears in both branches. ORDER BY Id
            // sorts the combined rows, so rows sharing an Id sit together with no set order among
            // them.
            string sqlQuery =
                        "SELECT\r\n" +
                        "\t\t\t\t\tCC.Id AS Id,\r\n" +
                        "\t\t\t\t    CC.RegisterDate AS CreationDate,\r\n" +
                        "\t\t\t\t\tCC.ExpirationDate AS ExpirationDate,\r\n" +
                        "\t\t\t\t\t(CC.SerieId || '/' || CC.DocNumber) AS ItemKeyId,\r\n" +
                        "\t\t\t\t    CC.Description AS ItemDescription,\r\n" +
                        "\t\t\t\t    (1) AS Quantity,\r\n" +
                        "\t\t\t\t    (1) AS RetailPrice,\r\n" +
                        "\t\t\t\t    cc.Total + 0.000000 AS TotalAmount,\r\n" +
                        "\t\t\t\t    (0) AS Terminal,\r\n" +
                        "\t\t\t\t    (0) AS Userid,\r\n" +
                        "\t\t\t\t    CC.Type AS MovementType,\r\n" +
                        "\t\t\t\t\tCC.CurrencyId AS CurrencyId,\r\n" +
                        "                    CC.DocumentTypeId AS DocumentTypeId,\r\n" +
                        "\t\t\t\t\tCC.CurrencyRate AS CurrencyRate\r\n" +
                        "\t\t\t\tFROM CheckingAccountCustomers AS CC\r\n" +
                        "\t\t\t\tWHERE CC.Type = 'C' AND CC.CustomerKeyId = '" + safeCustomerKeyId + "'\r\n" +
                        "\t\t\t\tUNION ALL\r\n" +
                        "\t\t\t\tSELECT\r\n" +
                        "\t\t\t\t\tCC.Id,\r\n" +
                        "\t\t\t\t\tDATE(db.CreationDate) AS CreationDate,\r\n" +
                        "\t\t\t\t\tCC.ExpirationDate AS ExpirationDate,\r\n" +
                        "\t\t\t\t\tdb.ItemKeyId AS ItemKeyId,\r\n" +
                        "\t\t\t\t\tdb.ItemDescription AS ItemDescription,\r\n" +
                        "\t\t\t\t\tdb.Quantity AS Quantity,\r\n" +
                        "\t\t\t\t\tdb.RetailPrice AS RetailPrice,\r\n" +
                        "\t\t\t\t\tdb.TotalAmount + 0.000000 AS TotalAmount,\r\n" +
                        "\t\t\t\t\tdb.Terminal AS Terminal,\r\n" +
                        "\t\t\t\t\tdb.CreationUserid AS Userid,\r\n" +
                        "\t\t\t\t\tCC.Type AS MovementType,\r\n" +
                        "\t\t\t\t\tCC.CurrencyId,\r\n" +
                        "                    CC.DocumentTypeId,\r\n" +
                        "\t\t\t\t\tCC.CurrencyRate\r\n" +
                        "\t\t\t\tFROM CheckingAccountCustomers AS CC\r\n" +
                        "\t\t\t\tLEFT JOIN DocumentsBodys AS db \r\n" +
                        "\t\t\t\t\t   ON db.DocumentTypeId = CC.DocumentTypeId\r\n" +
                        "\t\t\t\t\t  AND db.SerieId = CC.SerieId\r\n" +
                        "\t\t\t\t\t  AND db.Number = CC.DocNumber\r\n" +
                        "\t\t\t\tWHERE\r\n" +
                        "\t\t\t\t\tCC.CustomerKeyId = '" + safeCustomerKeyId + "' AND CreationDate IS NOT NULL\r\n" +
                        "\t\t\t\tORDER BY Id;";

            CheckingAccountCustomersBE data = new CheckingAccountCustomersBE();
            List<CheckingAccountCustomersBE> result = new List<CheckingAccountCustomersBE>();

            try
            {
                dt = Db.CurrentDatabase.GetDataTable(sqlQuery);

                if (dt != null)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        DataRow row = dt.Rows[i];

                        // A fresh entity per row keeps list entries distinct; the column names
                        // read below are the query's aliases, not the table's.
                        data = new CheckingAccountCustomersBE();

                        if (!row.IsNull("Id"))
                        {
                            data.Id = Convert.ToInt32(row["Id"].ToString());
                        }
                        // The aliased CreationDate is the movement's RegisterDate on summary lines
                        // and the body line's DATE() text on detail lines; both land in
                        // RegisterDate.
                        if (!row.IsNull("CreationDate"))
                        {
                            data.RegisterDate = Convert.ToDateTime(row["CreationDate"].ToString());
                        }
                        if (!row.IsNull("ExpirationDate"))
                        {
                            data.ExpirationDate = Convert.ToDateTime(row["ExpirationDate"].ToString());
                        }
                        // ItemKeyId is the body line's item key on detail lines and the
                        // series/number text, for example 3/15, on summary lines.
                        if (!row.IsNull("ItemKeyId"))
                        {
                            data.ItemKeyId = row["ItemKeyId"].ToString();
                        }
                        if (!row.IsNull("ItemDescription"))
                        {
                            data.Description = row["ItemDescription"].ToString();
                        }
                        if (!row.IsNull("Quantity"))
                        {
                            // Quantity and RetailPrice are the constant 1 on summary lines, so
                            // there Total alone carries the amount.
                            data.Quantity = StringUtils.StringToDecimal(row["Quantity"].ToString());
                        }
                        if (!row.IsNull("RetailPrice"))
                        {
                            data.RetailPrice = StringUtils.StringToDecimal(row["RetailPrice"].ToString());
                        }
                        if (!row.IsNull("TotalAmount"))
                        {
                            // TotalAmount is converted but, unlike Total in GetAllFromCusmore, not
                            // rounded to two places.
                            data.Total = StringUtils.StringToDecimal(row["TotalAmount"].ToString());
                        }
                        if (!row.IsNull("Terminal"))
                        {
                            // Terminal and Userid come out as 0 on summary lines because the query
                            // sets them as constants.
                            data.TerminalId = Convert.ToInt32(row["Terminal"].ToString());
                        }
                        if (!row.IsNull("Userid"))
                        {
                            data.UserId = Convert.ToInt32(row["Userid"].ToString());
                        }
                        if (!row.IsNull("MovementType"))
                        {
                            data.Type = row["MovementType"].ToString();
                        }
                        if (!row.IsNull("CurrencyId"))
                        {
                            data.CurrencyId = Convert.ToInt32(row["CurrencyId"].ToString());
                        }
                        if (!row.IsNull("DocumentTypeId"))
                        {
                            data.DocumentTypeId = Convert.ToInt32(row["DocumentTypeId"].ToString());
                        }
                        if (!row.IsNull("CurrencyRate"))
                        {
                            data.CurrencyRate = StringUtils.StringToDecimal(row["CurrencyRate"].ToString());
                        }
                        result.Add(data);
                    }
                    return result;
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
        /// Returns the Entities rows for every customer key that has at least one checking-account
        /// movement, ordered by Entities Id. It runs two queries: the first collects the distinct
        /// keys, and the second fetches the matching entities through a KeyId IN list built from
        /// them. Keys with no Entities row are simply absent from the result. Returns null when
        /// there are no movements, when the second table is null, or on any exception.
        /// </summary>
        public List<Entity> GetAllCustomerWithCA()
        {
            DataTable dt;
            string auxString = "";
            Entity data;
            List<Entity> result = new List<Entity>();
            try
            {
                // GROUP BY yields each CustomerKeyId once, so the IN list built below carries no
                // duplicates, and ordering by key fixes the list's order.
                string sqlQuery = "SELECT CustomerKeyId " +
                                  "  FROM CheckingAccountCustomers " +
                                  " GROUP BY CustomerKeyId ORDER BY CustomerKeyId;";
                dt = Db.CurrentDatabase.GetDataTable(sqlQuery);
                // Returning early when no key exists keeps the second query from running with an
                // empty IN list.
                if (dt.Rows.Count <= 0) { return null; }

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // auxString grows into a comma-separated list of quoted keys with their single
                    // quotes doubled; keys A1 and B'2 give 'A1','B''2'. The empty-string test
                    // decides whether a leading comma is needed.
                    if (auxString.Length == 0)
                    {
                        auxString = "'" + Convert.ToString(dt.Rows[i][0]).Replace("'", "''") + "'";
                    }
                    else
                    {
                        auxString = auxString + ",'" + Convert.ToString(dt.Rows[i][0]).Replace("'", "''") + "'";
                    }
                }

                sqlQuery = "Select " +
                            "Id, " +
                            "KeyId, " +
                            "Name, " +
                            "Address, " +
                            "PostalCode, " +
                            "City, " +
                            "State, " +
                            "Country, " +

                            "Vat, " +
                            "BankName, " +
                            "BankIdentifierCode, " +
                            "BankIBAN, " +
                            "BankCardNumber," +


                            "Phone1, " +
                            "Phone2, " +
                            "MobilePhone1, " +
                            "MobilePhone2, " +
                            "Fax1, " +
                            "Fax2, " +
                            "Email1, " +
                            "Email2, " +

                            "ContactName, " +
                            "ContactPhone, " +
                            "ContactEmail, " +

                            "Obs, " +
                            "DefaultRetailPrice, " +
                            "DefaultPaymentType, " +
                            "LimitCredit, " +
                            "LastPurchase, " +
                            "Balance, " +
                            "Discount, " +
                            "DateOfBirth, " +
                            "Password, " +
                            "Latitude, " +
                            "Longitude " +

                        "FROM Entities " +
                        "WHERE KeyId IN ( " + auxString + ")" +
                        "  ORDER by Id ;";


                // The second query's WHERE KeyId IN list holds every key from the first query, so
                // its SQL text grows with the number of customers that have movements.
                dt = Db.CurrentDatabase.GetDataTable(sqlQuery);
                if (dt != null)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        DataRow row = dt.Rows[i];
                        data = new Entity();
                        // Id is read without a null check, so every Entities row is expected to
                        // carry one; otherwise the conversion throws and the call returns null.
                        data.Id = Convert.ToInt32(row["Id"].ToString());

                        // Every other column is copied only when it is not DBNull, leaving a new
                        // Entity's default otherwise.
                        if (!row.IsNull("KeyId"))
                        {
                            data.KeyId = row["KeyId"].ToString();
                        }
                        if (!row.IsNull("Name"))
                        {
                            data.Name = row["Name"].ToString();
                        }
                        if (!row.IsNull("Address"))
                        {
                            data.Address = row["Address"].ToString();
                        }
                        if (!row.IsNull("PostalCode"))
                        {
                            data.PostalCode = row["PostalCode"].ToString();
                        }
                        if (!row.IsNull("City"))
                        {
                            data.City = row["City"].ToString();
                        }
                        if (!row.IsNull("State"))
                        {
                            data.State = row["State"].ToString();
                        }
                        if (!row.IsNull("Country"))
                        {
                            data.Country = row["Country"].ToString();
                        }
                        if (!row.IsNull("Vat"))
                        {
                            data.Vat = row["Vat"].ToString();
                        }
                        if (!row.IsNull("BankName"))
                        {
                            data.BankName = row["BankName"].ToString();
                        }
                        if (!row.IsNull("BankIdentifierCode"))
                        {
                            data.BankIdentifierCode = row["BankIdentifierCode"].ToString();
                        }
                        if (!row.IsNull("BankIBAN"))
                        {
                            data.BankIBAN = row["BankIBAN"].ToString();
                        }
                        if (!row.IsNull("BankCardNumber"))
                        {
                            data.BankCardNumber = row["BankCardNumber"].ToString();
                        }
                        if (!row.IsNull("Phone1"))
                        {
                            data.Phone1 = row["Phone1"].ToString();
                        }

                        if (!row.IsNull("Phone2"))
                        {
                            data.Phone2 = row["Phone2"].ToString();
                        }

                        if (!row.IsNull("MobilePhone1"))
                        {
                            data.MobilePhone1 = row["MobilePhone1"].ToString();
                        }
                        if (!row.IsNull("MobilePhone2"))
                        {
                            data.MobilePhone2 = row["MobilePhone2"].ToString();
                        }
                        if (!row.IsNull("Fax1"))
                        {
                            data.Fax1 = row["Fax1"].ToString();
                        }
                        if (!row.IsNull("Fax2"))
                        {
                            data.Fax2 = row["Fax2"].ToString();
                        }
                        if (!row.IsNull("Email1"))
                        {
                            data.Email1 = row["Email1"].ToString();
                        }
                        if (!row.IsNull("Email2"))
                        {
                            data.Email2 = row["Email2"].ToString();
                        }
                        if (!row.IsNull("ContactName"))
                        {
                            data.ContactName = row["ContactName"].ToString();
                        }
                        if (!row.IsNull("ContactPhone"))
                        {
                            data.ContactPhone = row["ContactPhone"].ToString();
                        }
                        if (!row.IsNull("ContactEmail"))
                        {
                            data.ContactEmail = row["ContactEmail"].ToString();
                        }
                        if (!row.IsNull("Obs"))
                        {
                            data.Obs = row["Obs"].ToString();
                        }

                        if (!row.IsNull("DefaultRetailPrice"))
                        {
                            // DefaultRetailPrice and DefaultPaymentType are read as whole numbers;
                            // a stored value with a fraction makes Convert.ToInt32 throw and the
                            // call return null.
                            data.DefaultRetailPrice = Convert.ToInt32(row["DefaultRetailPrice"].ToString());
                        }
                        if (!row.IsNull("DefaultPaymentType"))
                        {
                            data.DefaultPaymentType = Convert.ToInt32(row["DefaultPaymentType"].ToString());
                        }
                        if (!row.IsNull("LimitCredit"))
                        {
                            // LimitCredit, Balance and Discount go through StringToDecimal with no
                            // rounding.
                            data.LimitCredit = StringUtils.StringToDecimal(row["LimitCredit"].ToString());
                        }
                        if (!row.IsNull("LastPurchase"))
                        {
                            // LastPurchase and DateOfBirth are parsed from text with the current
                            // culture, as in the movement readers.
                            data.LastPurchase = Convert.ToDateTime(row["LastPurchase"].ToString());
                        }
                        if (!row.IsNull("Balance"))
                        {
                            data.Balance = StringUtils.StringToDecimal(row["Balance"].ToString());
                        }
                        if (!row.IsNull("Discount"))
                        {
                            data.Discount = StringUtils.StringToDecimal(row["Discount"].ToString());
                        }
                        if (!row.IsNull("DateOfBirth"))
                        {
                            data.DateOfBirth = Convert.ToDateTime(row["DateOfBirth"].ToString());
                        }
                        if (!row.IsNull("Password"))
                        {
                            data.Password = row["Password"].ToString();
                        }

                        // Latitude and Longitude stay as text; nothing here parses them to
                        // numbers.
                        if (!row.IsNull("Latitude"))
                        {
                            data.Latitude = row["Latitude"].ToString();
                        }

                        if (!row.IsNull("Longitude"))
                        {
                            data.Longitude = row["Longitude"].ToString();
                        }
                        result.Add(data);
                    }
                    // Rows come back in Entities Id order, not in the key order used to build the
                    // IN list.
                    return result;
                }
                return null;
            }
            catch (Exception ex)
            {
                // As in the other checking-account readers, the failure is logged and reported as
                // null rather than rethrown.
                Log.Write(ex);
                return null;
            }
        }
        #endregion

        #region Inbox Messages

        /// <summary>
        /// Inserts one inbox message from the fields of inbox and returns the int from
        /// ExecuteCommand. Each value is bound through a named parameter rather than spliced into
        /// the SQL, so quotes in Message or Receiver need no escaping. Id is not in the column
        /// list. Any exception is logged and rethrown.
        /// </summary>
        public int InboxInsert(InboxBE inbox)
        {
            SqliteParameter[] sqlParameters = new SqliteParameter[8];

            // Each placeholder, including the one spelled @p_messageSatus, must match a parameter
            // name created below character for character.
            const string query =
                "insert into Inbox\r\n" +
                "                  (\r\n" +
                "                     Sender, UserId, Receiver, CreationDate, Priority, MessageStatus, MessageType, Message\r\n" +
                "                  )\r\n" +
                "                  values\r\n" +
                "                  (\r\n" +
                "                    @p_sender, @p_userId, @p_receiver, @p_creationDate, @p_priority, @p_messageSatus, @p_messageType, @p_message\r\n" +
                "                  )";

            try
            {
                sqlParameters[0] = new SqliteParameter("@p_sender", DbType.Int32);
                sqlParameters[0].Value = inbox.Sender;

                sqlParameters[1] = new SqliteParameter("@p_userId", DbType.Int32);
                sqlParameters[1].Value = inbox.UserId;

                sqlParameters[2] = new SqliteParameter("@p_receiver", DbType.String);
                sqlParameters[2].Value = inbox.Receiver;

                // CreationDate is bound as DbType.DateTime; InboxSelect reads it back through
                // Convert.ToDateTime of the column's text.
                sqlParameters[3] = new SqliteParameter("@p_creationDate", DbType.DateTime);
                sqlParameters[3].Value = inbox.CreationDate;

                // Priority, MessageStatus and MessageType hold InboxBE enum values bound as Int32;
                // the select methods cast the stored integers back to those enums.
                sqlParameters[4] = new SqliteParameter("@p_priority", DbType.Int32);
                sqlParameters[4].Value = inbox.Priority;

                sqlParameters[5] = new SqliteParameter("@p_messageSatus", DbType.Int32);
                sqlParameters[5].Value = inbox.MessageStatus;

                sqlParameters[6] = new SqliteParameter("@p_messageType", DbType.Int32);
                sqlParameters[6].Value = inbox.MessageType;

                sqlParameters[7] = new SqliteParameter("@p_message", DbType.String);
                sqlParameters[7].Value = inbox.Message;

                return this.ExecuteCommand(query, sqlParameters);
            }
            catch (Exception ex)
            {
                // Logged here, then passed on to the caller, unlike the checking-account readers,
                // which return null.
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Overwrites every column of the inbox row whose Id equals inbox.Id, including Sender and
        /// CreationDate, so a caller changing one field must pass an InboxBE that holds the current
        /// values of the rest. An Id with no row updates nothing.
        /// </summary>
        public int InboxUpdate(InboxBE inbox)
        {
            SqliteParameter[] sqlParameters = new SqliteParameter[9];

            const string query =
                "update Inbox\r\n" +
                "                  set\r\n" +
                "                    Sender = @p_sender, UserId = @p_userId, Receiver = @p_receiver, CreationDate = @p_creationDate, Priority = @p_priority, MessageStatus = @p_messageSatus, MessageType = @p_messageType, Message = @p_message\r\n" +
                "                  Where Id = @p_id;";

            try
            {
                // @p_id is first in the array though last in the SQL; values are matched to
                // placeholders by name, so array order does not have to follow the statement.
                sqlParameters[0] = new SqliteParameter("@p_id", DbType.Int32);
                sqlParameters[0].Value = inbox.Id;

                sqlParameters[1] = new SqliteParameter("@p_sender", DbType.Int32);
                sqlParameters[1].Value = inbox.Sender;

                sqlParameters[2] = new SqliteParameter("@p_userId", DbType.Int32);
                sqlParameters[2].Value = inbox.UserId;

                sqlParameters[3] = new SqliteParameter("@p_receiver", DbType.String);
                sqlParameters[3].Value = inbox.Receiver;

                sqlParameters[4] = new SqliteParameter("@p_creationDate", DbType.DateTime);
                sqlParameters[4].Value = inbox.CreationDate;

                sqlParameters[5] = new SqliteParameter("@p_priority", DbType.Int32);
                sqlParameters[5].Value = inbox.Priority;

                sqlParameters[6] = new SqliteParameter("@p_messageSatus", DbType.Int32);
                sqlParameters[6].Value = inbox.MessageStatus;

                sqlParameters[7] = new SqliteParameter("@p_messageType", DbType.Int32);
                sqlParameters[7].Value = inbox.MessageType;

                sqlParameters[8] = new SqliteParameter("@p_message", DbType.String);
                sqlParameters[8].Value = inbox.Message;

                return this.ExecuteCommand(query, sqlParameters);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Deletes the inbox row whose Id equals inbox.Id; no other field of inbox is read. Returns
        /// ExecuteCommand's result, and logs and rethrows on failure.
        /// </summary>
        public int InboxDelete(InboxBE inbox)
        {
            SqliteParameter[] sqlParameters = new SqliteParameter[1];

            const string query =
                "delete from Inbox\r\n" +
                "                  Where Id = @p_id;";

            try
            {
                // This constructor sets only the name and the value; no DbType is given, unlike
                // the explicitly typed parameters in InboxInsert.
                sqlParameters[0] = new SqliteParameter("@p_id", inbox.Id);

                return this.ExecuteCommand(query, sqlParameters);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Loads one inbox message by Id through GetDataRow and returns null when no row comes
        /// back. The Id on the result is the argument, not read from the row. Null columns leave
        /// the defaults. The integers for Priority, MessageStatus and MessageType are cast to their
        /// enums, and a C# cast does not check that the value is a defined member, so an unknown
        /// number such as 9 is kept as it is.
        /// </summary>
        public InboxBE InboxSelect(int inboxId)
        {
            SqliteParameter[] sqlParameters = new SqliteParameter[1];
            DataRow dataRow;
            InboxBE inbox;

            const string query =
                "select\r\n" +
                "                    Id, Sender, UserId, Receiver, CreationDate, Priority, MessageStatus, MessageType, Message\r\n" +
                "                  from Inbox\r\n" +
                "                  Where Id = @p_id";

            try
            {
                sqlParameters[0] = new SqliteParameter("@p_id", inboxId);

                dataRow = this.GetDataRow(query, sqlParameters);

                if (dataRow != null)
                {
                    inbox = new InboxBE();
                    inbox.Id = inboxId;

                    if (!dataRow.IsNull("Sender"))
                    {
                        inbox.Sender = Convert.ToInt32(dataRow["Sender"].ToString());
                    }

                    if (!dataRow.IsNull("UserId"))
                    {
                        inbox.UserId = Convert.ToInt32(dataRow["UserId"].ToString());
                    }

                    if (!dataRow.IsNull("Receiver"))
                    {
                        inbox.Receiver = dataRow["Receiver"].ToString();
                    }

                    if (!dataRow.IsNull("CreationDate"))
                    {
                        inbox.CreationDate = Convert.ToDateTime(dataRow["CreationDate"].ToString());
                    }

                    if (!dataRow.IsNull("Priority"))
                    {
                        inbox.Priority = (InboxBE.InboxMessagePriority)Convert.ToInt32(dataRow["Priority"].ToString());
                    }

                    if (!dataRow.IsNull("MessageStatus"))
                    {
                        inbox.MessageStatus = (InboxBE.InboxMessageStatus)Convert.ToInt32(dataRow["MessageStatus"].ToString());
                    }

                    if (!dataRow.IsNull("MessageType"))
                    {
                        inbox.MessageType = (InboxBE.InboxMessageType)Convert.ToInt32(dataRow["MessageType"].ToString());
                    }

                    if (!dataRow.IsNull("Message"))
                    {
                        inbox.Message = dataRow["Message"].ToString();
                    }

                    return inbox;
                }

                return null;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }
        /// <summary>
        /// Returns every message for one receiver and message type, ordered by Priority and then
        /// CreationDate, both ascending. Unlike the single-row readers it returns an empty list,
        /// never null, when GetDataTable gives no table or no rows. Exceptions inside the try are
        /// logged and rethrown.
        /// </summary>
        public List<InboxBE> InboxSelectMessages(string receiver, InboxBE.InboxMessageType messageType)
        {
            List<InboxBE> inboxMessages = new List<InboxBE>();
            SqliteParameter[] sqlParameters = new SqliteParameter[2];
            DataRow dataRow;
            InboxBE inbox;
            DataTable dataTable;

            const string query =
                "select  Id, Sender, UserId, Receiver, CreationDate, Priority, MessageStatus, MessageType, Message  from Inbox  where Receiver = @p_receiver and MessageType = @p_messageType  order by Priority, CreationDate";

            // These parameters are built before the try block, so an exception here reaches the
            // caller without being logged.
            sqlParameters[0] = new SqliteParameter("@p_receiver", receiver);
            sqlParameters[1] = new SqliteParameter("@p_messageType", messageType);

            try
            {
                dataTable = this.GetDataTable(query, sqlParameters);

                if (dataTable != null)
                {
                    for (int i = 0; i < dataTable.Rows.Count; i++)
                    {
                        dataRow = dataTable.Rows[i];
                        inbox = new InboxBE();
                        // Id is read without a null check; the other columns keep a new InboxBE's
                        // defaults when null.
                        inbox.Id = Convert.ToInt32(dataRow["Id"].ToString());

                        if (!dataRow.IsNull("Sender"))
                        {
                            inbox.Sender = Convert.ToInt32(dataRow["Sender"].ToString());
                        }

                        if (!dataRow.IsNull("UserId"))
                        {
                            inbox.UserId = Convert.ToInt32(dataRow["UserId"].ToString());
                        }

                        if (!dataRow.IsNull("Receiver"))
                        {
                            inbox.Receiver = dataRow["Receiver"].ToString();
                        }

                        if (!dataRow.IsNull("CreationDate"))
                        {
                            inbox.CreationDate = Convert.ToDateTime(dataRow["CreationDate"].ToString());
                        }

                        if (!dataRow.IsNull("Priority"))
                        {
                            inbox.Priority = (InboxBE.InboxMessagePriority)Convert.ToInt32(dataRow["Priority"].ToString());
                        }

                        if (!dataRow.IsNull("MessageStatus"))
                        {
                            inbox.MessageStatus = (InboxBE.InboxMessageStatus)Convert.ToInt32(dataRow["MessageStatus"].ToString());
                        }

                        if (!dataRow.IsNull("MessageType"))
                        {
                            inbox.MessageType = (InboxBE.InboxMessageType)Convert.ToInt32(dataRow["MessageType"].ToString());
                        }

                        if (!dataRow.IsNull("Message"))
                        {
                            inbox.Message = dataRow["Message"].ToString();
                        }

                        inboxMessages.Add(inbox);
                    }
                }

                return inboxMessages;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        #endregion

        #region Delivery Regions
        /// <summary>
        /// Inserts a delivery region's Description, Value and Type through bound parameters and
        /// returns ExecuteCommand's int; Id is not in the column list. Exceptions are logged and
        /// rethrown.
        /// </summary>
        public int DeliveryRegionInsert(DeliveryRegionBE entity)
        {

            SqliteParameter[] sqlParameters = new SqliteParameter[3];

            string query = "Insert into DeliveryRegion(" +
                                  "   Description, Value, Type" +
                                ")" +
                                "values(" +
                                "   @p_description, @p_value, @p_type);";

            try
            {
                sqlParameters[0] = new SqliteParameter("@p_description", DbType.String);
                sqlParameters[0].Value = entity.Description;
                // Only the Description parameter carries a Size, 100, and DeliveryRegionUpdate
                // sets the same value.
                sqlParameters[0].Size = 100;

                // Value is bound as Decimal; DeliveryRegionSelect reads it back through
                // StringToDecimal.
                sqlParameters[1] = new SqliteParameter("@p_value", DbType.Decimal);
                sqlParameters[1].Value = entity.Value;

                sqlParameters[2] = new SqliteParameter("@p_type", DbType.Int32);
                sqlParameters[2].Value = entity.Type;

                return this.ExecuteCommand(query, sqlParameters);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Replaces Description, Value and Type of the region whose Id equals entity.Id and returns
        /// ExecuteCommand's int; when no row has that Id, nothing changes. Exceptions are logged
        /// and rethrown.
        /// </summary>
        public int DeliveryRegionUpdate(DeliveryRegionBE entity)
        {
            SqliteParameter[] sqlParameters = new SqliteParameter[4];

            string query = "Update DeliveryRegion set" +
                                "    Description = @p_description, Value = @p_value, Type = @p_type" +
                                "  Where Id = @p_id ;";

            try
            {
                // @p_id leads the array though it closes the SQL; each value is matched to its
                // placeholder by name.
                sqlParameters[0] = new SqliteParameter("@p_id", DbType.Int32);
                sqlParameters[0].Value = entity.Id;

                sqlParameters[1] = new SqliteParameter("@p_description", DbType.String);
                sqlParameters[1].Value = entity.Description;
                sqlParameters[1].Size = 100;

                sqlParameters[2] = new SqliteParameter("@p_value", DbType.Decimal);
                sqlParameters[2].Value = entity.Value;

                sqlParameters[3] = new SqliteParameter("@p_type", DbType.Int32);
                sqlParameters[3].Value = entity.Type;

                return this.ExecuteCommand(query, sqlParameters);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Deletes the region whose Id equals entity.Id; no other field of entity is read.
        /// Exceptions are logged and rethrown.
        /// </summary>
        public int DeliveryRegionDelete(DeliveryRegionBE entity)
        {
            SqliteParameter[] sqlParameters = new SqliteParameter[1];

            string query = "Delete from DeliveryRegion" +
                                "   Where       Id = @p_id;";

            try
            {
                sqlParameters[0] = new SqliteParameter("@p_id", DbType.Int32);
                sqlParameters[0].Value = entity.Id;

                return this.ExecuteCommand(query, sqlParameters);

            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Loads one delivery region by Id through GetDataRow and returns null when no row matches.
        /// Unlike InboxSelect, Id is taken from the row itself. Null columns leave a new
        /// DeliveryRegionBE's defaults.
        /// </summary>
        public DeliveryRegionBE DeliveryRegionSelect(int entityId)
        {
            DeliveryRegionBE entity;
            DataRow dataRow;

            SqliteParameter[] sqlParameters = new SqliteParameter[1];

            string query =
                "SELECT " +
                "   Id, Description, Value, Type" +
                "  FROM DeliveryRegion" +
                " WHERE Id = @p_id;";

            try
            {
                sqlParameters[0] = new SqliteParameter("@p_id", DbType.Int32);
                sqlParameters[0].Value = entityId;

                dataRow = this.GetDataRow(query, sqlParameters);

                if (dataRow != null)
                {
                    entity = new DeliveryRegionBE();

                    if (!dataRow.IsNull("Id"))
                    {
                        entity.Id = Convert.ToInt32(dataRow["Id"].ToString());
                    }

                    if (!dataRow.IsNull("Description"))
                    {
                        entity.Description = dataRow["Description"].ToString();
                    }

                    if (!dataRow.IsNull("Value"))
                    {
                        // Value goes through StringToDecimal without rounding, so it keeps the
                        // precision stored for it.
                        entity.Value = StringUtils.StringToDecimal(dataRow["Value"].ToString());
                    }

                    if (!dataRow.IsNull("Type"))
                    {
                        // Type is parsed with Convert.ToInt32; a stored value with a fraction
                        // throws, and the catch logs and rethrows it.
                        entity.Type = Convert.ToInt32(dataRow["Type"].ToString());
                    }

                    return entity;
                }

                return null;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }
        #endregion
    }
}
