using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using RalnoRa.Data.Providers;
using RalnoRa.Entities;
using RalnoRa.Utils;
using Localization = RalnoRa.Utils.Localization.Localization;

namespace RalnoRa.Data
{
  public class PointsDiscountDocumentProvider : IEntityProvider<PointsDiscountDocument>, IEntityProvider<PointsDiscountDocument, string>
  {
    DbUniversal _currentDb;

    public PointsDiscountDocumentProvider()
    {
      this._currentDb = Db.CurrentDatabase;
    }

    public PointsDiscountDocumentProvider(DbUniversal context)
    {
      this._currentDb = context;
    }

    /// <summary>
    /// Guarda un documento en la BBDD
    /// </summary>
    /// <param name="document">Documento a guardar</param>
    /// <param name="isNew">Indica si es nuevo o se va actualizar</param>
    public bool Save(PointsDiscountDocument document, bool isNew)
    {
      //Si se lanza un excepction la transacción no se guarda por eso lo freno antes
      try
      {
        // Save keeps the header rows, the body and the points ledger entry in one transaction, so
        // all are written or none is. Any failure is rolled back and the exception goes back to the
        // caller.
        SalesDocumentProvider documentProvider = new SalesDocumentProvider(this._currentDb);

        this._currentDb.StartTransaction();

        if (isNew)
        {
          // The document header, its body (immediate discounts only) and the points header go in
          // before the ledger entry is written, all in the same transaction.
          new DocumentHeaderProvider(this._currentDb).Insert(GetDocumentHeader(document), "DocumentsHeaders");
          if (document.DiscountType == PointsDiscountType.Immediate)
          {
            documentProvider.DocumentBodyInsert(GetDocumentBody(document), "DocumentsBodys");
          }
          PointsDiscountDocumentInsert(document);
          new DocumentCounterProvider(this._currentDb).UpdateCounter(document.Type, document.Series, document.Number, null, document.CreateDate);

          new EntityPointsLedgerProvider(this._currentDb).Save(document);
        }
        else
        {
          PointsDiscountDocumentUpdate(document);

          new EntityPointsLedgerProvider(this._currentDb).Update(document);
        }

        this._currentDb.CommitTransaction();

        return true;
      }
      catch (Exception e)
      {
        // The rollback undoes both the header write and the ledger write before the exception is
        // passed on.
        this._currentDb.RollbackTransaction();
        throw e;
      }
    }

    /// <summary>
    /// Crea el registro en la BBDD del documento
    /// </summary>
    /// <param name="document">Documento a insertar en documents header</param>
    public void PointsDiscountDocumentInsert(PointsDiscountDocument document)
    {
      // This writes only the points-specific columns. Save writes the shared document header and
      // body, which GetQuery joins to this row by Guid.
      IDbDataParameter[] parameters = new DbParameter[5];
      var query = $@"INSERT INTO PointsDiscountsHeaders
		          (
		            Guid, DiscountType, PointsMovement, PointsBalance, VoucherGuid
		          )
		          values
		          (
		            @p_guid, @p_discountType, @p_pointsMovement, @p_pointsBalance, @p_voucherGuid
		          );";

      parameters[0] = this._currentDb.CreateParameter("@p_guid", document.Guid);
      parameters[1] = this._currentDb.CreateParameter("@p_discountType", document.DiscountType);
      parameters[2] = this._currentDb.CreateParameter("@p_pointsMovement", document.PointsMovement);
      parameters[3] = this._currentDb.CreateParameter("@p_pointsBalance", document.PointsBalance);
      // A document without a voucher, such as an immediate discount, stores NULL in VoucherGuid.
      // On read, a NULL VoucherGuid comes back as Guid.Empty.
      if (document.Voucher != null)
      {
        parameters[4] = this._currentDb.CreateParameter("@p_voucherGuid", document.Voucher.Guid);
      }
      else
      {
        parameters[4] = this._currentDb.CreateParameter("@p_voucherGuid", DBNull.Value);
      }

      this._currentDb.ExecuteCommand(query, parameters);
    }

    /// <summary>
    /// Actualiza el registro en la BBDD del documento
    /// </summary>
    /// <param name="document">Documento a actualizar</param>
    public void PointsDiscountDocumentUpdate(PointsDiscountDocument document)
    {
      // Update matches the row by Guid. If no row has that Guid, nothing changes and no error is
      // raised here.
      IDbDataParameter[] parameters = new DbParameter[5];

      var query = $@"UPDATE PointsDiscountsHeaders
                    SET DiscountType = @p_discountType, PointsMovement = @p_pointMovement, PointsBalance = @p_pointsBalance, VoucherGuid = @p_voucherGuid 
                    WHERE Guid = @p_guid;
                    ";
      parameters[0] = this._currentDb.CreateParameter("@p_guid", document.Guid);
      parameters[1] = this._currentDb.CreateParameter("@p_discountType", document.DiscountType);
      parameters[2] = this._currentDb.CreateParameter("@p_pointMovement", document.PointsMovement);
      parameters[3] = this._currentDb.CreateParameter("@p_pointsBalance", document.PointsBalance);
      if (document.Voucher != null)
      {
        parameters[4] = this._currentDb.CreateParameter("@p_voucherGuid", document.Voucher.Guid);
      }
      else
      {
        parameters[4] = this._currentDb.CreateParameter("@p_voucherGuid", DBNull.Value);
      }

      this._currentDb.ExecuteCommand(query, parameters);
    }


    /// <summary>
    /// This copies the document into the shared header shape used for the live and cancelled
    /// header tables. Address lines 1 and 2 are joined with a single space. A null city, postal code
    /// or state is stored as an empty string rather than NULL, and ATCUD, CheckSum and ClientVat,
    /// which those tables do not take as NULL, are empty.
    /// </summary>
    private DocumentHeaderBE GetDocumentHeader(PointsDiscountDocument document, bool isVoucher = false)
    {
      var documentHeader = new DocumentHeaderBE
      {
        Id = document.Id,
        EntityKeyId = document.Entity.KeyId,
        EntityDescription = document.Entity.Name,
        EntityVat = document.Entity.Vat,
        EntityAddress = document.Address.Line1 + " " + document.Address.Line2,
        EntityCity = document.Address.City == null ? "" : document.Address.City,
        EntityPostalCode = document.Address.PostalCode == null ? "" : document.Address.PostalCode,
        EntityState = document.Address.StateOrProvince == null ? "" : document.Address.StateOrProvince,
        CreationDate = document.CreateDate,
        CurrencyId = document.Currency.Id,
        CurrencyRate = document.Currency.EuroConvertionRate,
        Guid = document.Guid,
        Number = document.Number,
        OsDate = document.OsDate,
        SerieId = document.Series,
        TotalTaxes = document.TotalTaxAmount,
        TotalIncome = document.TotalNetAmount,
        Total = document.TotalAmount,
        DocumentTypeId = document.Type,
        Obs = document.Observations,
        CreationUserId = document.Salesman.Id,
        DocumentKeyId = document.TypeEntity.KeyId,
        InvoiceType = document.TypeEntity.InvoiceType,
        StatusReason = document.StatusReason,
        ATCUD = string.Empty,
        CheckSum = string.Empty,
        ClientVat = string.Empty
      };
      return documentHeader;
    }

    /// <summary>
    /// Devuelve el cuerpo del documento
    /// </summary>
    /// <param name="document">Documento del que quieres obtener su cuerpo</param>
    /// <returns></returns>
    private DocumentBodyBE GetDocumentBody(PointsDiscountDocument document)
    {
      // This builds the single body line of an immediate-discount document. Deletion fields start
      // at their neutral values, and the sort order is fixed at 1/1 because there is only one
      // line.
      var documentBody = new DocumentBodyBE
      {
        Number = document.Number,
        SerieId = document.Series,
        DocumentTypeId = document.Type,
        DocumentGuid = document.Guid,
        Guid = document.BodyGuid,
        ItemKeyId = document.Item.KeyId,
        ItemDescription = document.Item.Description,
        ItemType = document.Item.ItemType,
        ItemGroupId = document.Item.GroupId,
        Quantity = document.ItemQuantity,
        Deleted = document.Deleted,
        DeletedDate = DateTime.MinValue,
        Bar = IniFile.TerminalConfiguration.Bar,
        IdShop = IniFile.TerminalConfiguration.IdShop,
        ReasonsCancellation = 0,
        Observation = string.Empty,
        CurrencyId = document.Currency.Id,
        CurrencyRate = document.Currency.EuroConvertionRate,
        OrderNumber = GlobalVars.GlobalXConfigBE.OrderCounter,
        SessionDate = document.OsDate,
        ClosedDate = document.CreateDate,
        SortNumber = 1,
        SortLevel = 1,
        EntityKeyId = document.EntityId
      };

      return documentBody;
    }

    private Voucher GetVoucher(Guid voucherGuid)
    {
      return new VoucherProvider(this._currentDb).Get(voucherGuid);
    }

    /// <summary>
    /// This reads one body row for the document from the given table, which is either the live
    /// bodies or the cancelled bodies. Item is only set when its key is found in the global item
    /// dictionary; otherwise it keeps its previous value.
    /// </summary>
    private void GetItem(PointsDiscountDocument document, string tableName)
    {
      IDbDataParameter[] parameters = new DbParameter[1];

      parameters[0] = this._currentDb.CreateParameter("@p_docGuid", document.Guid.ToString());


      var query = string.Format("SELECT Guid, ItemKeyId, Quantity FROM {0} WHERE DocumentGuid = @p_docGuid", tableName);
      // Only one row is read, so a document is assumed to have a single body line.
      DataRow dr = this._currentDb.GetDataRow(query, parameters);
      if (dr != null)
      {
        if (!dr.IsNull("Guid"))
        {
          document.BodyGuid = new Guid(dr["Guid"].ToString());
        }
        if (dr["ItemKeyId"] != null)
        {
          document.ItemKeyId = dr["ItemKeyId"].ToString();
          if (GlobalVars.GlobalDictionaryItems.ContainsKey(document.ItemKeyId))
          {
            document.Item = GlobalVars.GlobalDictionaryItems[document.ItemKeyId];
          }
        }
        if (!dr.IsNull("Quantity"))
        {
          document.ItemQuantity = dr["Quantity"].ToString().StringToDecimal();
        }
      }
    }

    /// <summary>
    /// Elimina un documento
    /// </summary>
    /// <param name="document">Documento a eliminar</param>
    public bool Delete(PointsDiscountDocument document)
    {
      // A document already marked as deleted is not cancelled again, and false is returned in that
      // case.
      if (!document.Deleted)
      {
        // Cancelling copies the header into the cancelled table, removes it from the live table,
        // does the same for the body, and voids the ledger entry. All of this runs in one
        // transaction, so a failure leaves the document live and its points untouched.
        this._currentDb.StartTransaction();
        try
        {
          // Inicializamos los registros a eliminar
          var documentHeaderTemp = this.GetDocumentHeader(document);

          // Marcamos los registros a eliminar
          documentHeaderTemp.Deleted = true;
          documentHeaderTemp.CloseDate = DateTime.Now;

          SalesDocumentProvider documentProvider = new SalesDocumentProvider(this._currentDb);

          DocumentHeaderProvider documentHeaderProvider = new DocumentHeaderProvider(this._currentDb);
          // Insertamos en las tablas canceladas los registros a eliminar
          documentHeaderProvider.Insert(documentHeaderTemp, "DocHeadersCanceled");
          documentProvider.DocumentHeaderDelete(documentHeaderTemp, "DocumentsHeaders");

          // Only immediate discounts have a body row. Voucher documents have no body to move.
          if (document.DiscountType == PointsDiscountType.Immediate)
          {
            var documentBodyTemp = this.GetDocumentBody(document);
            documentBodyTemp.Deleted = true;
            // Eliminamos de las tablas oficiales
            this._currentDb.ExecuteCommand("DELETE FROM DocumentsBodys WHERE DocumentGuid = @p_guid;", this._currentDb.CreateParameter("@p_guid", document.Guid.ToString()));
            // Insertamos en las tablas canceladas los registros a eliminar
            documentProvider.DocumentBodyInsert(documentBodyTemp, "DocBodysCanceled");
          }
          // The ledger entry is voided, not removed, so the points movement stays on record.
          new EntityPointsLedgerProvider(this._currentDb).SetVoid(document.Guid);

          this._currentDb.CommitTransaction();
          return true;
        }
        catch (Exception exception)
        {
          this._currentDb.RollbackTransaction();
          Log.Write(exception);
          return false;
        }
      }
      return false;
    }

    /// <summary>
    /// Obtiene un documento, de la tabla principal o de la de canceladas
    /// </summary>
    /// <param name="type">Tipo de documento</param>
    /// <param name="series">Serie del documento</param>
    /// <param name="number">Número del documento</param>
    /// <returns></returns>
    public PointsDiscountDocument Get(int type, int series, int number)
    {
      // Setting the initial and final number to the same value makes the BETWEEN an exact match.
      // For example, number 5 becomes "Number BETWEEN 5 AND 5".
      var criteria = new DocumentSelectionCriteria
      {
        TypeId = type,
        SeriesId = series,
        InitialNumber = number,
        FinalNumber = number,
      };

      // Buscamos en la tabla oficial
      PointsDiscountDocument document = Get(criteria, "documentsheaders");
      if (document != null)
      {
        // The body table must be the one that pairs with the header table the document was found
        // in.
        GetItem(document, "documentsbodys");

        // The voucher is loaded again here even though GetFromDataTable has already loaded it for
        // voucher documents.
        if (document.DiscountType == PointsDiscountType.Voucher)
        {
          document.Voucher = this.GetVoucher(document.VoucherGuid);
        }
      }
      else
      {
        // Si no se a encontrado lo buscamos en canceladas.
        document = Get(criteria, "docheaderscanceled");
        if (document != null)
        {
          GetItem(document, "docbodyscanceled");

          if (document.DiscountType == PointsDiscountType.Voucher)
          {
            document.Voucher = this.GetVoucher(document.VoucherGuid);
          }
        }
      }

      return document;
    }

    /// <summary>
    /// Obtiene un documento
    /// </summary>
    /// <param name="criteria">Datos del documento que queremos recuperar</param>
    /// <param name="tableName">Tabla de la bbdd donde se encuentra el registro</param>
    /// <returns></returns>
    public PointsDiscountDocument Get(DocumentSelectionCriteria criteria, string tableName)
    {
      var documents = new List<PointsDiscountDocument>();

      // Results are ordered by CreationDate descending, so when several rows match, the most
      // recently created one is returned.
      string query = this.GetQuery(tableName, criteria);

      DataTable dt = this._currentDb.GetDataTable(query);

      documents = GetFromDataTable(dt, false, false);

      // Returns null when no row matches.
      return documents.Count > 0 ? documents.ElementAt(0) : null;
    }

    /// <summary>
    /// A null criteria object gives an empty string, which means no WHERE clause and every row is
    /// returned. Every condition that is set is combined with AND.
    /// </summary>
    private string GetWhereCondition(DocumentSelectionCriteria criteria, string tableName)
    {
      if (criteria != null)
      {
        var conditions = new List<string>();

        // An Id of 0 or less is treated as "not set".
        if (criteria.Id > 0)
        {
          conditions.Add(string.Format("{1}.Id='{0}'", criteria.Id, tableName));
        }
        if (criteria.DocGuid != Guid.Empty)
        {
          conditions.Add(string.Format("{1}.Guid='{0}'", criteria.DocGuid, tableName));
        }

        if (criteria.TypeId.HasValue)
        {
          conditions.Add(string.Format("{1}.DocumentTypeId={0}", criteria.TypeId, tableName));
        }

        if (criteria.SeriesId.HasValue)
        {
          conditions.Add(string.Format("{1}.SerieId={0}", criteria.SeriesId, tableName));
        }

        // Giving both bounds makes an inclusive range. Giving only one bound makes an open-ended
        // range.
        if (criteria.InitialNumber.HasValue && criteria.FinalNumber.HasValue)
        {
          conditions.Add(string.Format("{2}.Number BETWEEN {0} AND {1}", criteria.InitialNumber, criteria.FinalNumber, tableName));
        }
        else if (criteria.InitialNumber.HasValue)
        {
          conditions.Add(string.Format("{1}.Number >= {0}", criteria.InitialNumber, tableName));
        }
        else if (criteria.FinalNumber.HasValue)
        {
          conditions.Add(string.Format("{1}.Number <= {0}", criteria.FinalNumber, tableName));
        }

        if (criteria.InitialSalesman.HasValue && criteria.FinalSalesman.HasValue)
        {
          conditions.Add(string.Format("{2}.CreationUserId BETWEEN {0} AND {1}", criteria.InitialSalesman, criteria.FinalSalesman, tableName));
        }
        else if (criteria.InitialSalesman.HasValue)
        {
          conditions.Add(string.Format("{1}.CreationUserId >= {0}", criteria.InitialSalesman, tableName));
        }
        else if (criteria.FinalSalesman.HasValue)
        {
          conditions.Add(string.Format("{1}.CreationUserId <= {0}", criteria.FinalSalesman, tableName));
        }

        // Dates are compared by calendar day only, using date() and yyyy-MM-dd strings. For
        // example, initial and final date of 2 March match any time on that day.
        if (criteria.InitialDate.HasValue && criteria.FinalDate.HasValue)
        {
          var initialDate = (DateTime)criteria.InitialDate;
          var finalDate = (DateTime)criteria.FinalDate;

          conditions.Add(string.Format("date({2}.CreationDate) BETWEEN '{0}' AND '{1}'", initialDate.ToString("yyyy-MM-dd"), finalDate.ToString("yyyy-MM-dd"), tableName));
        }
        else if (criteria.InitialDate.HasValue)
        {
          var initialDate = (DateTime)criteria.InitialDate;
          conditions.Add(string.Format("date({1}.CreationDate) >= '{0}'", initialDate.ToString("yyyy-MM-dd"), tableName));
        }
        else if (criteria.FinalDate.HasValue)
        {
          var finalDate = (DateTime)criteria.FinalDate;
          conditions.Add(string.Format("date({1}.CreationDate) <= '{0}'", finalDate.ToString("yyyy-MM-dd"), tableName));
        }

        return string.Join(" AND ", conditions.ToArray());
      }

      return string.Empty;
    }

    /// <summary>
    /// Devuelve el siguiente número de documento de una serie
    /// </summary>
    /// <param name="seriesId">Serie a consultar</param>
    /// <param name="docType">Tipo de documento</param>
    /// <param name="createDate">fecha de creacion del documento a emitir</param>
    /// <returns></returns>
    public int GetNextNumber(int seriesId, int docType, out DateTime createDate)
    {
      // When no counter row exists for this series and document type, numbering starts at 1 and
      // the date is today.
      int count = 1;
      createDate = DateTime.Now.Date;
      // This only reads Counter + 1. It does not increment the counter. For example, a stored
      // Counter of 41 returns 42.
      DbDataReader dtReader = this._currentDb.GetDataReader("select Counter + 1, LastIncrementDate from XConfigDocumentsCounters where SerieId = " + seriesId.ToString() + " and DocumentId = " + docType.ToString());
      if (dtReader != null && dtReader.Read())
      {
        count = dtReader.GetInt32(0);
        //esta parte comprueba que el documento que va a crear no tiene fecha atrasada
        //con respecto al último documento creado
        createDate = dtReader.GetDateTime(1);
        // The new document is never dated before today. A LastIncrementDate in the past is raised
        // to today, while one later than today is kept as it is.
        if (createDate < DateTime.Now.Date)
        {
          createDate = DateTime.Now.Date;
        }
      }
      // The reader is closed whether or not a row was found.
      if (dtReader != null && !dtReader.IsClosed)
      {
        dtReader.Close();
        dtReader.Dispose();
      }
      return count;
    }

    /// <summary>
    /// Obtiene los documentos por el tipo y la serie
    /// </summary>
    /// <param name="criteria">Tipo, serie del documento</param>
    /// <returns></returns>
    public List<PointsDiscountDocument> GetForTypeAndSeries(DocumentSelectionCriteria criteria, bool loadFullData = false)
    {
      // Unlike Get, this searches only the live table and loads each document's body.
      List<PointsDiscountDocument> documents = new List<PointsDiscountDocument>();
      string query = this.GetQuery("documentsheaders", criteria);

      DataTable dt = this._currentDb.GetDataTable(query);

      documents = GetFromDataTable(dt, loadFullData, true);
      return documents;
    }

    /// <summary>
    /// Missing columns get fixed defaults: Number 0, OsDate DateTime.MinValue, CreateDate 1 January
    /// 1900, Deleted false, SalesManId 0. A Guid that cannot be parsed becomes Guid.Empty.
    /// </summary>
    private PointsDiscountDocument GetFromDataRow(DataRow dr, bool loadFullData)
    {
      string name = string.Empty;
      PointsDiscountDocument document = null;
      var entityKeyId = string.Empty;
      var euroConvertionRate = default(decimal);
      var currencyId = 0;

      var address = string.Empty;
      var postalCode = string.Empty;
      var state = string.Empty;
      var city = string.Empty;

      if (dr != null)
      {
        document = new PointsDiscountDocument();

        var guid = default(Guid);

        if (!dr.IsNull("Guid"))
        {
          Guid.TryParse(dr["Guid"].ToString(), out guid);
        }

        document.Guid = guid;

        if (!dr.IsNull("Id"))
        {
          document.Id = Convert.ToInt32(dr["Id"].ToString());
        }

        if (!dr.IsNull("DocumentTypeId"))
        {
          document.Type = Convert.ToInt32(dr["DocumentTypeId"].ToString());
        }

        if (!dr.IsNull("SerieId"))
        {
          document.Series = Convert.ToInt32(dr["SerieId"].ToString());
        }

        if (!dr.IsNull("Number"))
        {
          document.Number = Convert.ToInt32(dr["Number"].ToString());
        }
        else
        {
          document.Number = 0;
        }

        if (!dr.IsNull("OsDate"))
        {
          document.OsDate = Convert.ToDateTime(dr["OsDate"].ToString());
        }
        else
        {
          document.OsDate = DateTime.MinValue;
        }

        if (!dr.IsNull("Deleted"))
        {
          document.Deleted = DbUtil.GetBoolean(this._currentDb.DbType, dr["Deleted"]);
        }
        else
        {
          document.Deleted = false;
        }

        if (!dr.IsNull("CreationDate"))
        {
          document.CreateDate = Convert.ToDateTime(dr["CreationDate"].ToString());
        }
        else
        {
          document.CreateDate = new DateTime(1900, 1, 1);
        }

        if (!dr.IsNull("CreationUserId"))
        {
          document.SalesManId = Convert.ToInt32(dr["CreationUserId"].ToString());
        }
        else
        {
          document.SalesManId = 0;
        }

        if (!dr.IsNull("EntityKeyId"))
        {
          entityKeyId = dr["EntityKeyId"].ToString();
        }

        if (!dr.IsNull("EntityDescription"))
        {
          name = dr["EntityDescription"].ToString();
        }

        if (!dr.IsNull("EntityAddress"))
        {
          address = dr["EntityAddress"].ToString();
        }

        if (!dr.IsNull("EntityPostalCode"))
        {
          postalCode = dr["EntityPostalCode"].ToString();
        }

        if (!dr.IsNull("EntityCity"))
        {
          city = dr["EntityCity"].ToString();
        }

        if (!dr.IsNull("EntityState"))
        {
          state = dr["EntityState"].ToString();
        }

        if (!dr.IsNull("Obs"))
        {
          document.Observations = dr["Obs"].ToString();
        }
        else
        {
          document.Observations = "";
        }

        if (!dr.IsNull("CurrencyId"))
        {
          currencyId = Convert.ToInt32(dr["CurrencyId"].ToString());
        }
        else
        {
          currencyId = 0;
        }

        if (!dr.IsNull("CurrencyRate"))
        {
          euroConvertionRate = dr["CurrencyRate"].ToString().StringToDecimal();
        }
        else
        {
          euroConvertionRate = default(decimal);
        }

        if (!dr.IsNull("Total"))
        {
          document.TotalAmount = dr["Total"].ToString().StringToDecimal();
        }
        else
        {
          euroConvertionRate = default(decimal);
        }

        if (!dr.IsNull("PointsBalance"))
        {
          document.PointsBalance = dr["PointsBalance"].ToString().StringToDecimal();
        }

        if (!dr.IsNull("PointsMovement"))
        {
          document.PointsMovement = dr["PointsMovement"].ToString().StringToDecimal();
        }

        if (!dr.IsNull("DiscountType"))
        {
          // DiscountType is cast straight from the column value, so the column must hold a value
          // that unboxes to the enum.
          document.DiscountType = (PointsDiscountType)dr["DiscountType"];
        }

        var voucherGuid = default(Guid);
        if (!dr.IsNull("VoucherGuid"))
        {
          Guid.TryParse(dr["VoucherGuid"].ToString(), out voucherGuid);
        }

        document.VoucherGuid = voucherGuid;
      }

      // With loadFullData the related entities are fetched from the database. Otherwise they are
      // looked up in the global cached lists, and a lookup with no match leaves them null.
      if (loadFullData)
      {
        document.Entity = new EntityProvider(this._currentDb)
            .Get(entityKeyId);

        document.Currency = new CurrencyProvider(this._currentDb)
            .Get(currencyId);

        document.TypeEntity = new DocumentTypeProvider(this._currentDb)
            .Get(document.Type);

        document.SeriesEntity = new DocumentSeriesProvider(this._currentDb)
            .Get(document.Series.ToString());
      }
      else
      {
        document.Entity =
            GlobalVars.GlobalListEntity.FirstOrDefault(
            x => x.KeyId == entityKeyId);

        document.Currency = GlobalVars.GlobalCurrencyList.FirstOrDefault(x => x.Id == currencyId)?.Clone();

        document.TypeEntity = GlobalVars.GlobalListXConfigDocumentsTypes.FirstOrDefault(x => x.Id == document.Type);

        document.SeriesEntity = GlobalVars.GlobalListXConfigDocumentsSeries.FirstOrDefault(x => x.Id == document.Series);
      }

      // The conversion rate stored on the document row replaces whatever rate the currency object
      // already had; the cached currency is cloned above, so the shared list entry keeps its own.
      document.Currency.EuroConvertionRate = euroConvertionRate;
      document.Account = new Account
      {
        KeyId = entityKeyId,
        Name = name
      };
      // The whole stored address goes into Line1, because the header keeps lines 1 and 2 already
      // joined. Country comes from the entity, or from the licence country code when the entity
      // has none.
      document.Address = new Address
      {
        Id = Guid.Empty,
        Line1 = address,
        PostalCode = postalCode,
        StateOrProvince = state,
        City = city,
        Country = string.IsNullOrEmpty(document.Entity.Country) ? Localization.GetCountryCode(XDLicence.ClientCountryCode) : document.Entity.Country
      };
      document.IsNew = false;
      var userProvider = new UserProvider(this._currentDb);
      document.Salesman = userProvider.Get(document.SalesManId);


      return document;
    }

    /// <summary>
    /// Rows keep the query's order, with the newest CreationDate first. Voucher documents get their
    /// voucher loaded for every row, whether or not the body is loaded.
    /// </summary>
    private List<PointsDiscountDocument> GetFromDataTable(DataTable dataTable, bool loadFullData, bool loaditem)
    {
      List<PointsDiscountDocument> documents = new List<PointsDiscountDocument>();

      if (dataTable != null)
      {
        foreach (DataRow dr in dataTable.Rows)
        {
          var document = this.GetFromDataRow(dr, loadFullData);
          documents.Add(document);

          if (loaditem)
          {
            GetItem(document, "documentsbodys");
          }

          if (document.DiscountType == PointsDiscountType.Voucher)
          {
            document.Voucher = this.GetVoucher(document.VoucherGuid);
          }
        }
      }
      return documents;
    }

    /// <summary>
    /// Obtiene el guid de un documento
    /// </summary>
    /// <param name="type">Tipo de documento</param>
    /// <param name="series">Serie del documento</param>
    /// <param name="number">Número del documento</param>
    /// <returns></returns>
    public Guid GetGuid(int type, int series, int number)
    {
      var criteria = new DocumentSelectionCriteria
      {
        TypeId = type,
        SeriesId = series,
        InitialNumber = number,
        FinalNumber = number
      };

      PointsDiscountDocument document = Get(criteria, "documentsheaders");

      if (document == null)
      {
        document = Get(criteria, "docheaderscanceled");
      }

      if (document != null)
      {
        return document.Guid;
      }
      else
      {
        return Guid.Empty;
      }
    }

    /// <summary>
    /// Obtiene el Id de un documento
    /// </summary>
    /// <param name="type">Tipo de documento</param>
    /// <param name="series">Serie del documento</param>
    /// <param name="number">Número del documento</param>
    /// <returns></returns>
    public int GetId(int type, int series, int number)
    {
      var criteria = new DocumentSelectionCriteria
      {
        TypeId = type,
        SeriesId = series,
        InitialNumber = number,
        FinalNumber = number
      };

      PointsDiscountDocument document = Get(criteria, "documentsheaders");

      if (document == null)
      {
        document = Get(criteria, "docheaderscanceled");
      }

      if (document != null)
      {
        return document.Id;
      }
      else
      {
        return -1;
      }
    }

    /// <summary>
    /// Obtiene el Id de un documento
    /// </summary>
    /// <param name="docGuid">Guid del documento</param>
    /// <returns></returns>
    public int GetId(Guid docGuid)
    {
      var criteria = new DocumentSelectionCriteria
      {
        DocGuid = docGuid
      };

      PointsDiscountDocument document = Get(criteria, "documentsheaders");

      if (document == null)
      {
        document = Get(criteria, "docheaderscanceled");
      }

      if (document != null)
      {
        return document.Id;
      }
      else
      {
        return -1;
      }
    }

    /// <summary>
    /// The key is the document Guid as text; text that is not a Guid gives null.
    /// </summary>
    public PointsDiscountDocument Get(string KeyId)
    {
      Guid docGuid;
      if (!Guid.TryParse(KeyId, out docGuid))
      {
        return null;
      }

      return Get(docGuid);
    }

    /// <summary>
    /// Every points document of the live table, with its body, as GetForTypeAndSeries loads them.
    /// </summary>
    public List<PointsDiscountDocument> GetAll()
    {
      DataTable dt = this._currentDb.GetDataTable(this.GetQuery("documentsheaders"));

      return GetFromDataTable(dt, false, true);
    }

    /// <summary>
    /// Obtiene un documento, de la tabla principal o de la de canceladas
    /// </summary>
    /// <param name="docGuid">Guid del documento</param>
    /// <returns></returns>
    public PointsDiscountDocument Get(Guid docGuid)
    {
      var criteria = new DocumentSelectionCriteria
      {
        DocGuid = docGuid
      };

      // Buscamos en la tabla oficial
      PointsDiscountDocument document = Get(criteria, "documentsheaders");
      if (document != null)
      {
        GetItem(document, "documentsbodys");

        if (document.DiscountType == PointsDiscountType.Voucher)
        {
          document.Voucher = this.GetVoucher(document.VoucherGuid);
        }
      }
      else
      {
        // Si no se a encontrado lo buscamos en canceladas.
        document = Get(criteria, "docheaderscanceled");
        if (document != null)
        {
          GetItem(document, "docbodyscanceled");

          if (document.DiscountType == PointsDiscountType.Voucher)
          {
            document.Voucher = this.GetVoucher(document.VoucherGuid);
          }
        }
      }

      return document;
    }

    /// <summary>
    /// Obtiene un documento, de la tabla principal o de la de canceladas
    /// </summary>
    /// <param name="id">Id del documento</param>
    /// <returns></returns>
    public PointsDiscountDocument Get(int id)
    {
      var criteria = new DocumentSelectionCriteria
      {
        Id = id
      };

      // Buscamos en la tabla oficial
      PointsDiscountDocument document = Get(criteria, "documentsheaders");
      if (document != null)
      {
        GetItem(document, "documentsbodys");

        if (document.DiscountType == PointsDiscountType.Voucher)
        {
          document.Voucher = this.GetVoucher(document.VoucherGuid);
        }
      }
      else
      {
        // Si no se a encontrado lo buscamos en canceladas.
        document = Get(criteria, "docheaderscanceled");
        if (document != null)
        {
          GetItem(document, "docbodyscanceled");

          if (document.DiscountType == PointsDiscountType.Voucher)
          {
            document.Voucher = this.GetVoucher(document.VoucherGuid);
          }
        }
      }

      return document;
    }

    /// <summary>
    /// The inner join means only documents that have a points header row are returned. Other
    /// document types in the same tables are left out.
    /// </summary>
    public string GetQuery(string tableName, DocumentSelectionCriteria criteria = null)
    {
      string whereCriteria = this.GetWhereCondition(criteria, tableName);
      string query = string.Format(@"
                    SELECT
                        {0}.Id,
                        {0}.Guid,
                        {0}.DocumentTypeId,
                        {0}.SerieId,
                        {0}.Number,
                        {0}.OsDate,
                        {0}.Deleted,
                        {0}.CreationDate,
                        {0}.CreationUserId,
                        {0}.EntityKeyId,
                        {0}.EntityDescription,
                        {0}.EntityAddress,
                        {0}.EntityPostalCode,
                        {0}.EntityCity,
                        {0}.EntityState,
                        {0}.Obs,
	                    {0}.CurrencyId,
	                    {0}.CurrencyRate,
                        {0}.Total,
                        PH.DiscountType,
                        PH.PointsMovement,
                        PH.PointsBalance,
                        PH.VoucherGuid
                    FROM {0}
                        INNER JOIN pointsdiscountsheaders as PH ON {0}.Guid = PH.Guid", tableName);

      if (!string.IsNullOrEmpty(whereCriteria))
      {
        query += " WHERE " + whereCriteria;
      }

      // The ORDER BY puts the newest document first, which is what the single-result Get relies
      // on.
      query += string.Format(" ORDER BY {0}.CreationDate DESC;", tableName);

      return query;
    }
  }
}
