/*
 * Maps configuration and extract records to SQLite tables through parameterized SQL, with one
 * method per insert, update, delete or single-row read. Each write method builds an
 * SqliteParameter array whose names match the @p_ placeholders in its SQL text, hands both to
 * ExecuteCommand and returns its int result. Each read method passes them to GetDataRow instead,
 * copies the returned row's columns into a new entity, or returns null when no row comes back.
 * Every method shares the same error path: the exception is written with Log.Write and thrown
 * again, so callers still see the failure. Deleting a country first queries XConfigRegions and
 * refuses with an exception while any region still points at it.
 */
using System;
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
  public partial class SqliteDA : ISqlDA
  {
    /// <summary>
    /// Writes one XConfigSaleZonesAreaObjectsConfig row holding the Id, the twenty XPrinter flags
    /// and the two printer ids from the entity. Because the SQL says "Insert or ignore", SQLite
    /// skips the row instead of raising an error when it would break a uniqueness constraint such
    /// as an existing Id. A caller that needs stored values replaced must call
    /// SaleZoneAreaObjectConfigUpdate instead.
    /// </summary>
    public int SaleZoneAreaObjectConfigInsert(SaleZoneAreaObjectConfigBE saleZoneAreaObjectConfig)
    {
      // Twenty-three slots: index 0 for the Id, 1 to 20 for XPrinter1 to XPrinter20, and 21 and 22
      // for the two printer ids. The size must match the slots filled below, because a slot left
      // unfilled is passed on to ExecuteCommand as null.
      SqliteParameter[] parameters = new SqliteParameter[23];

      // The column list and the values list must keep the same order and count. Adding a column
      // means adding it to both lists, adding its placeholder, and adding a slot to the array
      // above.
      string sqlCommand = "Insert or ignore into XConfigSaleZonesAreaObjectsConfig" +
                          "(" +
                          "    Id," +
                          "    XPrinter1, XPrinter2, XPrinter3, XPrinter4, XPrinter5, XPrinter6, XPrinter7, XPrinter8, XPrinter9, XPrinter10, " +
                          "    XPrinter11, XPrinter12, XPrinter13, XPrinter14, XPrinter15, XPrinter16, XPrinter17, XPrinter18, XPrinter19, XPrinter20, " +
                          "    SContaPrinterId, FContaPrinterId " +
                          ")" +
                          "values" +
                          "(" +
                          "    @p_id, " +
                          "    @p_xPrinter1, @p_xPrinter2, @p_xPrinter3, @p_xPrinter4, @p_xPrinter5, @p_xPrinter6, @p_xPrinter7, @p_xPrinter8, @p_xPrinter9, @p_xPrinter10, " +
                          "    @p_xPrinter11, @p_xPrinter12, @p_xPrinter13, @p_xPrinter14, @p_xPrinter15, @p_xPrinter16, @p_xPrinter17, @p_xPrinter18, @p_xPrinter19, @p_xPrinter20, " +
                          "    @p_sContaPrinterId, @p_fContaPrinterId " +
                          " );";

      try
      {
        // Parameters are created from name and value only, so the provider infers each type from
        // the runtime value of the entity property rather than from a declared DbType.
        parameters[0] = new SqliteParameter("@p_id", saleZoneAreaObjectConfig.Id);
        parameters[1] = new SqliteParameter("@p_xPrinter1", saleZoneAreaObjectConfig.XPrinter1);
        parameters[2] = new SqliteParameter("@p_xPrinter2", saleZoneAreaObjectConfig.XPrinter2);
        parameters[3] = new SqliteParameter("@p_xPrinter3", saleZoneAreaObjectConfig.XPrinter3);
        parameters[4] = new SqliteParameter("@p_xPrinter4", saleZoneAreaObjectConfig.XPrinter4);
        parameters[5] = new SqliteParameter("@p_xPrinter5", saleZoneAreaObjectConfig.XPrinter5);
        parameters[6] = new SqliteParameter("@p_xPrinter6", saleZoneAreaObjectConfig.XPrinter6);
        parameters[7] = new SqliteParameter("@p_xPrinter7", saleZoneAreaObjectConfig.XPrinter7);
        parameters[8] = new SqliteParameter("@p_xPrinter8", saleZoneAreaObjectConfig.XPrinter8);
        parameters[9] = new SqliteParameter("@p_xPrinter9", saleZoneAreaObjectConfig.XPrinter9);
        parameters[10] = new SqliteParameter("@p_xPrinter10", saleZoneAreaObjectConfig.XPrinter10);
        parameters[11] = new SqliteParameter("@p_xPrinter11", saleZoneAreaObjectConfig.XPrinter11);
        parameters[12] = new SqliteParameter("@p_xPrinter12", saleZoneAreaObjectConfig.XPrinter12);
        parameters[13] = new SqliteParameter("@p_xPrinter13", saleZoneAreaObjectConfig.XPrinter13);
        parameters[14] = new SqliteParameter("@p_xPrinter14", saleZoneAreaObjectConfig.XPrinter14);
        parameters[15] = new SqliteParameter("@p_xPrinter15", saleZoneAreaObjectConfig.XPrinter15);
        parameters[16] = new SqliteParameter("@p_xPrinter16", saleZoneAreaObjectConfig.XPrinter16);
        parameters[17] = new SqliteParameter("@p_xPrinter17", saleZoneAreaObjectConfig.XPrinter17);
        parameters[18] = new SqliteParameter("@p_xPrinter18", saleZoneAreaObjectConfig.XPrinter18);
        parameters[19] = new SqliteParameter("@p_xPrinter19", saleZoneAreaObjectConfig.XPrinter19);
        parameters[20] = new SqliteParameter("@p_xPrinter20", saleZoneAreaObjectConfig.XPrinter20);
        parameters[21] = new SqliteParameter("@p_sContaPrinterId", saleZoneAreaObjectConfig.SContaPrinterId);
        parameters[22] = new SqliteParameter("@p_fContaPrinterId", saleZoneAreaObjectConfig.FContaPrinterId);

        // ExecuteCommand's int result is returned to the caller unchanged.
        return ExecuteCommand(sqlCommand, parameters);
      }
      catch (Exception exception)
      {
        // Logging and then rethrowing means the failure is both recorded and still reaches the
        // caller; every method in this class ends with this same pattern.
        Log.Write(exception);
        throw exception;
      }
    }

    /// <summary>
    /// Overwrites all twenty-two data columns of the row whose Id matches the entity's Id. The Id
    /// itself is used only in the WHERE clause and is never changed. If no row has that Id, the
    /// statement matches nothing and SQLite raises no error, so an update on a missing row does not
    /// create it.
    /// </summary>
    public int SaleZoneAreaObjectConfigUpdate(SaleZoneAreaObjectConfigBE saleZoneAreaObjectConfig)
    {
      // Uses the same twenty-three-slot layout as the insert, so both methods must change together
      // when a column is added.
      SqliteParameter[] parameters = new SqliteParameter[23];

      string sqlCommand = "Update XConfigSaleZonesAreaObjectsConfig" +
                          "   Set " +
                          "        XPrinter1 = @p_xPrinter1, XPrinter2 = @p_xPrinter2, XPrinter3 = @p_xPrinter3, XPrinter4 = @p_xPrinter4, XPrinter5 = @p_xPrinter5," +
                          "        XPrinter6 = @p_xPrinter6, XPrinter7 = @p_xPrinter7, XPrinter8 = @p_xPrinter8, XPrinter9 = @p_xPrinter9, XPrinter10 = @p_xPrinter10," +
                          "        XPrinter11 = @p_xPrinter11, XPrinter12 = @p_xPrinter12, XPrinter13 = @p_xPrinter13, XPrinter14 = @p_xPrinter14, XPrinter15 = @p_xPrinter15," +
                          "        XPrinter16 = @p_xPrinter16, XPrinter17 = @p_xPrinter17, XPrinter18 = @p_xPrinter18, XPrinter19 = @p_xPrinter19, XPrinter20 = @p_xPrinter20," +
                          "        SContaPrinterId = @p_sContaPrinterId, FContaPrinterId = @p_fContaPrinterId " +
                          "    Where" +
                          "        Id = @p_id;";

      try
      {
        parameters[0] = new SqliteParameter("@p_id", saleZoneAreaObjectConfig.Id);
        parameters[1] = new SqliteParameter("@p_xPrinter1", saleZoneAreaObjectConfig.XPrinter1);
        parameters[2] = new SqliteParameter("@p_xPrinter2", saleZoneAreaObjectConfig.XPrinter2);
        parameters[3] = new SqliteParameter("@p_xPrinter3", saleZoneAreaObjectConfig.XPrinter3);
        parameters[4] = new SqliteParameter("@p_xPrinter4", saleZoneAreaObjectConfig.XPrinter4);
        parameters[5] = new SqliteParameter("@p_xPrinter5", saleZoneAreaObjectConfig.XPrinter5);
        parameters[6] = new SqliteParameter("@p_xPrinter6", saleZoneAreaObjectConfig.XPrinter6);
        parameters[7] = new SqliteParameter("@p_xPrinter7", saleZoneAreaObjectConfig.XPrinter7);
        parameters[8] = new SqliteParameter("@p_xPrinter8", saleZoneAreaObjectConfig.XPrinter8);
        parameters[9] = new SqliteParameter("@p_xPrinter9", saleZoneAreaObjectConfig.XPrinter9);
        parameters[10] = new SqliteParameter("@p_xPrinter10", saleZoneAreaObjectConfig.XPrinter10);
        parameters[11] = new SqliteParameter("@p_xPrinter11", saleZoneAreaObjectConfig.XPrinter11);
        parameters[12] = new SqliteParameter("@p_xPrinter12", saleZoneAreaObjectConfig.XPrinter12);
        parameters[13] = new SqliteParameter("@p_xPrinter13", saleZoneAreaObjectConfig.XPrinter13);
        parameters[14] = new SqliteParameter("@p_xPrinter14", saleZoneAreaObjectConfig.XPrinter14);
        parameters[15] = new SqliteParameter("@p_xPrinter15", saleZoneAreaObjectConfig.XPrinter15);
        parameters[16] = new SqliteParameter("@p_xPrinter16", saleZoneAreaObjectConfig.XPrinter16);
        parameters[17] = new SqliteParameter("@p_xPrinter17", saleZoneAreaObjectConfig.XPrinter17);
        parameters[18] = new SqliteParameter("@p_xPrinter18", saleZoneAreaObjectConfig.XPrinter18);
        parameters[19] = new SqliteParameter("@p_xPrinter19", saleZoneAreaObjectConfig.XPrinter19);
        parameters[20] = new SqliteParameter("@p_xPrinter20", saleZoneAreaObjectConfig.XPrinter20);
        parameters[21] = new SqliteParameter("@p_sContaPrinterId", saleZoneAreaObjectConfig.SContaPrinterId);
        parameters[22] = new SqliteParameter("@p_fContaPrinterId", saleZoneAreaObjectConfig.FContaPrinterId);

        return ExecuteCommand(sqlCommand, parameters);
      }
      catch (Exception exception)
      {
        Log.Write(exception);
        throw exception;
      }    
    }

    /// <summary>
    /// Removes the row by Id only; no other property of the entity is read, so an entity with just
    /// Id set is enough.
    /// </summary>
    public int SaleZoneAreaObjectConfigDelete(SaleZoneAreaObjectConfigBE saleZoneAreaObjectConfig)
    {
      SqliteParameter[] parameters = new SqliteParameter[1];

      // If no row has the given Id, SQLite deletes nothing and raises no error.
      string sqlCommand = "Delete from XConfigSaleZonesAreaObjectsConfig" +
                          "    Where" +
                          "        Id = @p_id;";
      try
      {
        parameters[0] = new SqliteParameter("@p_id", saleZoneAreaObjectConfig.Id);

        return ExecuteCommand(sqlCommand, parameters);
      }
      catch (Exception exception)
      {
        Log.Write(exception);
        throw exception;
      }    
    }

    /// <summary>
    /// Reads back one row by id and rebuilds the entity from it, returning null when GetDataRow
    /// finds no row.
    /// </summary>
    public SaleZoneAreaObjectConfigBE SaleZoneAreaObjectConfigSelect(int saleZoneAreaObjectId)
    {
      SaleZoneAreaObjectConfigBE saleZoneAreaObjectConfig;

      SqliteParameter[] parameters = new SqliteParameter[1];

      // The table name is written in lower case here but in mixed case in the other statements.
      // SQLite matches table and column names without regard to case, so both refer to the same
      // table. Id is left out of the select list because the caller already supplies it.
      string sqlCommand = @"
                select 
                    XPrinter1, XPrinter2, XPrinter3, XPrinter4, XPrinter5, XPrinter6, XPrinter7, XPrinter8, XPrinter9, 
                    XPrinter10, XPrinter11, XPrinter12, XPrinter13, XPrinter14, XPrinter15, XPrinter16, XPrinter17, XPrinter18, 
                    XPrinter19, XPrinter20, SContaPrinterId, FContaPrinterId 
                    FROM xconfigsalezonesareaobjectsconfig
                    where
                        id = @p_id;
            ";

      try
      {
        parameters[0] = new SqliteParameter("@p_id", saleZoneAreaObjectId);

        // A null result means the query matched nothing; otherwise the row supplies every column
        // listed in the select.
        DataRow dataRow = this.GetDataRow(sqlCommand, parameters);

        if (dataRow != null)
        {
          saleZoneAreaObjectConfig = new SaleZoneAreaObjectConfigBE();

          // Id is copied from the argument rather than read from the row, since the row carries
          // only the data columns.
          saleZoneAreaObjectConfig.Id = saleZoneAreaObjectId;

          // Each column is copied only when it is not NULL. A NULL column leaves the property as
          // the freshly constructed entity holds it, so NULL and that initial value read back the
          // same way.
          if (!dataRow.IsNull("XPrinter1"))
          {
            // DbUtil.GetBoolean turns the stored column value into the bool property.
            saleZoneAreaObjectConfig.XPrinter1 = DbUtil.GetBoolean(dataRow["XPrinter1"]);
          }
          if (!dataRow.IsNull("XPrinter2"))
          {
            saleZoneAreaObjectConfig.XPrinter2 = DbUtil.GetBoolean(dataRow["XPrinter2"]);
          }
          if (!dataRow.IsNull("XPrinter3"))
          {
            saleZoneAreaObjectConfig.XPrinter3 = DbUtil.GetBoolean(dataRow["XPrinter3"]);
          }
          if (!dataRow.IsNull("XPrinter4"))
          {
            saleZoneAreaObjectConfig.XPrinter4 = DbUtil.GetBoolean(dataRow["XPrinter4"]);
          }
          if (!dataRow.IsNull("XPrinter5"))
          {
            saleZoneAreaObjectConfig.XPrinter5 = DbUtil.GetBoolean(dataRow["XPrinter5"]);
          }
          if (!dataRow.IsNull("XPrinter6"))
          {
            saleZoneAreaObjectConfig.XPrinter6 = DbUtil.GetBoolean(dataRow["XPrinter6"]);
          }
          if (!dataRow.IsNull("XPrinter7"))
          {
            saleZoneAreaObjectConfig.XPrinter7 = DbUtil.GetBoolean(dataRow["XPrinter7"]);
          }
          if (!dataRow.IsNull("XPrinter8"))
          {
            saleZoneAreaObjectConfig.XPrinter8 = DbUtil.GetBoolean(dataRow["XPrinter8"]);
          }
          if (!dataRow.IsNull("XPrinter9"))
          {
            saleZoneAreaObjectConfig.XPrinter9 = DbUtil.GetBoolean(dataRow["XPrinter9"]);
          }
          if (!dataRow.IsNull("XPrinter10"))
          {
            saleZoneAreaObjectConfig.XPrinter10 = DbUtil.GetBoolean(dataRow["XPrinter10"]);
          }
          if (!dataRow.IsNull("XPrinter11"))
          {
            saleZoneAreaObjectConfig.XPrinter11 = DbUtil.GetBoolean(dataRow["XPrinter11"]);
          }
          if (!dataRow.IsNull("XPrinter12"))
          {
            saleZoneAreaObjectConfig.XPrinter12 = DbUtil.GetBoolean(dataRow["XPrinter12"]);
          }
          if (!dataRow.IsNull("XPrinter13"))
          {
            saleZoneAreaObjectConfig.XPrinter13 = DbUtil.GetBoolean(dataRow["XPrinter13"]);
          }
          if (!dataRow.IsNull("XPrinter14"))
          {
            saleZoneAreaObjectConfig.XPrinter14 = DbUtil.GetBoolean(dataRow["XPrinter14"]);
          }
          if (!dataRow.IsNull("XPrinter15"))
          {
            saleZoneAreaObjectConfig.XPrinter15 = DbUtil.GetBoolean(dataRow["XPrinter15"]);
          }
          if (!dataRow.IsNull("XPrinter16"))
          {
            saleZoneAreaObjectConfig.XPrinter16 = DbUtil.GetBoolean(dataRow["XPrinter16"]);
          }
          if (!dataRow.IsNull("XPrinter17"))
          {
            saleZoneAreaObjectConfig.XPrinter17 = DbUtil.GetBoolean(dataRow["XPrinter17"]);
          }
          if (!dataRow.IsNull("XPrinter18"))
          {
            saleZoneAreaObjectConfig.XPrinter18 = DbUtil.GetBoolean(dataRow["XPrinter18"]);
          }
          if (!dataRow.IsNull("XPrinter19"))
          {
            saleZoneAreaObjectConfig.XPrinter19 = DbUtil.GetBoolean(dataRow["XPrinter19"]);
          }
          if (!dataRow.IsNull("XPrinter20"))
          {
            saleZoneAreaObjectConfig.XPrinter20 = DbUtil.GetBoolean(dataRow["XPrinter20"]);
          }
          if (!dataRow.IsNull("SContaPrinterId"))
          {
            // The id is read by turning the column value into text and parsing it. A stored
            // integer 7 becomes "7" and then 7. Text that is not a whole number makes
            // Convert.ToInt32 throw, and that exception goes through the catch below.
            saleZoneAreaObjectConfig.SContaPrinterId = Convert.ToInt32(dataRow["SContaPrinterId"].ToString());
          }
          if (!dataRow.IsNull("FContaPrinterId"))
          {
            saleZoneAreaObjectConfig.FContaPrinterId = Convert.ToInt32(dataRow["FContaPrinterId"].ToString());
          }
          // Only reached with a row in hand; the null return below covers the no-row case.
          return saleZoneAreaObjectConfig;
        }

        return null;
      }
      catch (Exception exception)
      {
        Log.Write(exception);
        throw exception;
      }
    }

    /// <summary>
    /// Adds one row to cacextract from a checking-account customer entity, carrying the customer
    /// key and name, both dates, series and document number, the credit and debit figures, type,
    /// currency and the license fields. Unlike the sale-zone config insert this is a plain insert,
    /// so any constraint the table enforces fails with an error, which is logged and rethrown.
    /// </summary>
    public int CacExtractInsert(CheckingAccountCustomersBE checkingAccountCustomer)
    {
      // Twenty-four slots, one for each column named in the insert.
      SqliteParameter[] parameters = new SqliteParameter[24];

        string sqlCommand = @"insert into cacextract
                          (
                            Id, CustomerKeyId, CustomerName,RegisterDate,ExpirationDate,SerieId,DocNumber,Description,BalanceCredit,BalanceDebt,MovementCredit,MovementDebt,Type,CurrencyId,TotalMovementCredit,TotalMovementDebt,TotalBalanceCredit,TotalBalanceDebt,LicenseCompanyName,LicenseAdress,LicensePostalCode,LicenseCity,LicenseCountry,LicenseVat
                          )
                          values
                          (
                            @p_id, 
                            @p_customerKeyId, 
                            @p_customerName, 
                            @p_registerDate, 
                            @p_expirationDate, 
                            @p_serieId,
                            @p_docNumber, 
                            @p_description, 
                            @p_balanceCredit, 
                            @p_balanceDebt, 
                            @p_movementCredit, 
                            @p_movementDebt, 
                            @p_type, 
                            @p_currencyId, 
                            @p_totalMovementCredit, 
                            @p_totalMovementDebt, 
                            @p_totalBalanceCredit, 
                            @p_totalBalanceDebt, 
                            @p_licenseCompanyName, 
                            @p_licenseAdress, 
                            @p_licensePostalCode, 
                            @p_licenseCity, 
                            @p_licenseCountry, 
                            @p_licenseVat
                          )";

      try
      {
        // Each parameter gets an explicit DbType before its value is set, rather than letting the
        // provider infer the type from the value.
        parameters[0] = new SqliteParameter("@p_id", DbType.Int32);
        parameters[0].Value = checkingAccountCustomer.Id;

        parameters[1] = new SqliteParameter("@p_customerKeyId", DbType.String);
        parameters[1].Value = checkingAccountCustomer.CustomerKeyId;

        parameters[2] = new SqliteParameter("@p_customerName", DbType.String);
        parameters[2].Value = checkingAccountCustomer.CustomerName;

        parameters[3] = new SqliteParameter("@p_registerDate", DbType.DateTime);
        parameters[3].Value = checkingAccountCustomer.RegisterDate;

        parameters[4] = new SqliteParameter("@p_expirationDate", DbType.DateTime);
        parameters[4].Value = checkingAccountCustomer.ExpirationDate;

        // The array order does not follow the column order: docNumber sits at 5 and serieId at 23.
        // This is harmless because placeholders are bound by name, not by position.
        parameters[5] = new SqliteParameter("@p_docNumber", DbType.Int32);
        parameters[5].Value = checkingAccountCustomer.DocNumber;

        parameters[6] = new SqliteParameter("@p_description", DbType.String);
        parameters[6].Value = checkingAccountCustomer.Description;

        // The credit and debit amounts are bound from the entity's String-suffixed properties with
        // DbType.String, so these columns receive text in whatever form the entity produces, not
        // numbers.
        parameters[7] = new SqliteParameter("@p_balanceCredit", DbType.String);
        parameters[7].Value = checkingAccountCustomer.BalanceCreditString;

        parameters[8] = new SqliteParameter("@p_balanceDebt", DbType.String);
        parameters[8].Value = checkingAccountCustomer.BalanceDebtString;

        parameters[9] = new SqliteParameter("@p_movementCredit", DbType.String);
        parameters[9].Value = checkingAccountCustomer.MovementCreditString;

        parameters[10] = new SqliteParameter("@p_movementDebt", DbType.String);
        parameters[10].Value = checkingAccountCustomer.MovementDebtString;

        parameters[11] = new SqliteParameter("@p_type", DbType.String);
        parameters[11].Value = checkingAccountCustomer.Type;

        parameters[12] = new SqliteParameter("@p_currencyId", DbType.Int32);
        parameters[12].Value = checkingAccountCustomer.CurrencyId;

        parameters[13] = new SqliteParameter("@p_totalMovementCredit", DbType.String);
        parameters[13].Value = checkingAccountCustomer.TotalMovementCreditString;

        parameters[14] = new SqliteParameter("@p_totalMovementDebt", DbType.String);
        parameters[14].Value = checkingAccountCustomer.TotalMovementDebtString;

        parameters[15] = new SqliteParameter("@p_totalBalanceCredit", DbType.String);
        parameters[15].Value = checkingAccountCustomer.TotalBalanceCreditString;

        parameters[16] = new SqliteParameter("@p_totalBalanceDebt", DbType.String);
        parameters[16].Value = checkingAccountCustomer.TotalBalanceDebtString;

        parameters[17] = new SqliteParameter("@p_licenseCompanyName", DbType.String);
        parameters[17].Value = checkingAccountCustomer.LicenseCompanyName;

        parameters[18] = new SqliteParameter("@p_licenseAdress", DbType.String);
        parameters[18].Value = checkingAccountCustomer.LicenseAdress;

        parameters[19] = new SqliteParameter("@p_licensePostalCode", DbType.String);
        parameters[19].Value = checkingAccountCustomer.LicensePostalCode;

        parameters[20] = new SqliteParameter("@p_licenseCity", DbType.String);
        parameters[20].Value = checkingAccountCustomer.LicenseCity;

        parameters[21] = new SqliteParameter("@p_licenseCountry", DbType.String);
        parameters[21].Value = checkingAccountCustomer.LicenseCountry;

        parameters[22] = new SqliteParameter("@p_licenseVat", DbType.String);
        parameters[22].Value = checkingAccountCustomer.LicenseVat;

        // SerieId is filled last, which keeps the array full; without it slot 23 would stay null.
        parameters[23] = new SqliteParameter("@p_serieId", DbType.Int32);
        parameters[23].Value = checkingAccountCustomer.SerieId;

        return ExecuteCommand(sqlCommand, parameters);
      }
      catch (Exception exception)
      {
        Log.Write(exception);
        throw exception;
      } 
    }

    /// <summary>
    /// Adds one xconfigtaxestypes row with only KeyId and Description. No Id is supplied, so that
    /// column takes whatever the table definition gives it on insert.
    /// </summary>
    public int XConfigTaxTypeInsert(XConfigTaxTypeBE taxType)
    {
      SqliteParameter[] parameters = new SqliteParameter[2];

      string sqlCommand = @"insert into xconfigtaxestypes
                  (
                    KeyId, Description
                              )
                              values
                              (
                    @p_keyId, @p_description
                              )";

      try
      {
        // Both values are bound as DbType.String.
        parameters[0] = new SqliteParameter("@p_keyId", DbType.String);
        parameters[0].Value = taxType.KeyId;

        parameters[1] = new SqliteParameter("@p_description", DbType.String);
        parameters[1].Value = taxType.Description;

        return ExecuteCommand(sqlCommand, parameters);
      }
      catch (Exception exception)
      {
        Log.Write(exception);
        throw exception;
      }     
    }

    public int XConfigTaxTypeUpdate(XConfigTaxTypeBE taxType)
    {
      SqliteParameter[] parameters = new SqliteParameter[2];

      string sqlCommand = @"update xconfigtaxestypes
          set
KeyId = @p_keyId, Description = @p_description
          Where Id = @p_keyId;";
      try
      {
        parameters[0] = new SqliteParameter("@p_keyId", DbType.String);
        parameters[0].Value = taxType.KeyId;

        parameters[1] = new SqliteParameter("@p_description", DbType.String);
        parameters[1].Value = taxType.Description;

        return ExecuteCommand(sqlCommand, parameters);
      }
      catch (Exception exception)
      {
        Log.Write(exception);
        throw exception;
      }     
    }

    /// <summary>
    /// Deletes the xconfigtaxestypes row whose Id column equals the entity's KeyId; no other
    /// property of the entity is read.
    /// </summary>
    public int XConfigTaxTypeDelete(XConfigTaxTypeBE taxType)
    {

      SqliteParameter[] parameters = new SqliteParameter[1];

      string sqlCommand = @"delete from xconfigtaxestypes
                    Where Id = @p_keyId;";

      try
      {
        // This parameter is built from name and value only, so its type is inferred from the
        // string KeyId. The insert and update instead set DbType.String explicitly.
        parameters[0] = new SqliteParameter("@p_keyId", taxType.KeyId);

        return ExecuteCommand(sqlCommand, parameters);
      }
      catch (Exception exception)
      {
        Log.Write(exception);
        throw exception;
      }
    }

    /// <summary>
    /// Looks up one tax type by the given string. It returns null when no row matches; otherwise it
    /// returns an entity whose two text fields are never null.
    /// </summary>
    public XConfigTaxTypeBE XConfigTaxTypeSelect(string keyId)
    {
      SqliteParameter[] parameters = new SqliteParameter[1];

      string sqlCommand = @"select 
                    KeyId, Description
                              from xconfigtaxestypes
                              Where Id = @p_keyId          ";

      try
      {
        // The string argument is bound to @p_keyId and compared against the Id column in the WHERE
        // clause.
        parameters[0] = new SqliteParameter("@p_keyId", keyId);

        DataRow dataRow = GetDataRow(sqlCommand, parameters);

        if (dataRow != null)
        {
          XConfigTaxTypeBE taxType = new XConfigTaxTypeBE();

          // A NULL KeyId or Description is turned into an empty string, so callers can use the
          // fields without a null check.
          if (!dataRow.IsNull("KeyId"))
          {
            taxType.KeyId = dataRow["KeyId"].ToString();
          }
          else
          {
            taxType.KeyId = "";
          }

          if (!dataRow.IsNull("Description"))
          {
            taxType.Description = dataRow["Description"].ToString();
          }
          else
          {
            taxType.Description = "";
          }

          return taxType;
        }

        return null;
      }
      catch (Exception exception)
      {
        Log.Write(exception);
        throw exception;
      }
    }

    /// <summary>
    /// Adds one xconfigcountries row with a caller-supplied Id, the KeyId and both descriptions. As
    /// a plain insert, any constraint the table enforces on these values fails with an error rather
    /// than being skipped.
    /// </summary>
    public int XConfigCountryInsert(XConfigCountryBE country)
    {
      SqliteParameter[] parameters = new SqliteParameter[4];

      string sqlCommand = @"insert into xconfigcountries
                              (
                    Id,KeyId, ShortDescription, Description
                              )
                              values
                              (
                    @p_id, @p_keyId, @p_shortDescription, @p_description
                              )";

      try
      {
        parameters[0] = new SqliteParameter("@p_id", country.Id);
        parameters[1] = new SqliteParameter("@p_keyId", country.KeyId);
        parameters[2] = new SqliteParameter("@p_shortDescription", country.ShortDescription);
        parameters[3] = new SqliteParameter("@p_description", country.Description);

        return ExecuteCommand(sqlCommand, parameters);
      }
      catch (Exception exception)
      {
        Log.Write(exception);
        throw exception;
      }     
    }
    /// <summary>
    /// Overwrites KeyId and both descriptions of the country matched by the entity's Id. The Id is
    /// only matched, never changed, and a missing row leaves the table untouched without an error.
    /// </summary>
    public int XConfigCountryUpdate(XConfigCountryBE country)
    {
      SqliteParameter[] parameters = new SqliteParameter[4];

      string sqlCommand = @"update xconfigcountries
          set
KeyId = @p_keyId, ShortDescription = @p_shortDescription, Description = @p_description
          Where Id = @p_id;";
      try
      {
        // All four parameters are filled even though the SET list uses three; @p_id is consumed by
        // the WHERE clause.
        parameters[0] = new SqliteParameter("@p_id", country.Id);
        parameters[1] = new SqliteParameter("@p_keyId", country.KeyId);
        parameters[2] = new SqliteParameter("@p_shortDescription", country.ShortDescription);
        parameters[3] = new SqliteParameter("@p_description", country.Description);

        return ExecuteCommand(sqlCommand, parameters);
      }
      catch (Exception exception)
      {
        Log.Write(exception);
        throw exception;
      }     
    }

    /// <summary>
    /// Refuses to delete a country that is still referenced from XConfigRegions; otherwise deletes
    /// it by Id.
    /// </summary>
    public int XConfigCountryDelete(XConfigCountryBE country)
    {
      
      SqliteParameter[] parameters = new SqliteParameter[1];
      parameters[0] = new SqliteParameter("@p_id", country.Id);

      // The query only needs to know whether any region row has this CountryId, so it selects a
      // constant 1 instead of columns. One returned row is enough to block the delete.
      string sqlCommandTest = "select 1 from XConfigRegions where CountryId = @p_id";

      // This check and the throw below sit outside the try block. The "Country in use." exception,
      // and any failure of this query, therefore reach the caller without passing through
      // Log.Write.
      DataTable testingDataTable = GetDataTable(sqlCommandTest, parameters);

      // A null table is handled like an empty one, and the delete goes ahead.
      if (testingDataTable != null && testingDataTable.Rows.Count > 0)
      {
        throw new Exception("Country in use.");
      }



      // A new array and a new parameter are built for the delete instead of reusing the ones from
      // the usage check.
      parameters = new SqliteParameter[1];

      string sqlCommand = @"delete from xconfigcountries
          Where Id = @p_id;";

      try
      {
        parameters[0] = new SqliteParameter("@p_id", country.Id);

        return ExecuteCommand(sqlCommand, parameters);
      }
      catch (Exception exception)
      {
        Log.Write(exception);
        throw exception;
      }
    }

    /// <summary>
    /// Reads one country by id and returns null when it is absent. Id is copied from the argument,
    /// and every NULL text column comes back as an empty string.
    /// </summary>
    public XConfigCountryBE XConfigCountrySelect(int id)
    {
      SqliteParameter[] parameters = new SqliteParameter[1];

      string sqlCommand = @"select 
KeyId, ShortDescription, Description
          from xconfigcountries
          Where Id = @p_id          ";

      try
      {
        parameters[0] = new SqliteParameter("@p_id", id);

        // GetDataRow yields null when no country has this id, and that case falls through to the
        // null return at the end.
        DataRow dataRow = GetDataRow(sqlCommand, parameters);

        if (dataRow != null)
        {
          XConfigCountryBE country = new XConfigCountryBE();

          country.Id = id;

          if (!dataRow.IsNull("KeyId"))
          {
            country.KeyId = dataRow["KeyId"].ToString();
          }
          else
          {
            country.KeyId = "";
          }

          if (!dataRow.IsNull("ShortDescription"))
          {
            country.ShortDescription = dataRow["ShortDescription"].ToString();
          }
          else
          {
            country.ShortDescription = "";
          }

          if (!dataRow.IsNull("Description"))
          {
            country.Description = dataRow["Description"].ToString();
          }
          else
          {
            country.Description = "";
          }

          return country;
        }

        return null;
      }
      catch (Exception exception)
      {
        Log.Write(exception);
        throw exception;
      }  
    }
  }
}
