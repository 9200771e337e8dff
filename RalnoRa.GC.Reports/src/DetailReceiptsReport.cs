/*
 * Builds a detailed receipts report with one row per receipt body line joined to its receipt
 * header, filtered by creation date, customer key range, creating user range, document type and
 * the deleted flag. The constructors record the document type, then build the parameter groups and
 * the columns. Refresh turns the parameter values into query text, gets the SQL from GetQuery,
 * runs it through ReportDataProvider, and maps the table with GetValuesFromDataTable into the list
 * exposed by Values. Mapping also fills display fields from global lists of employees, document
 * types, currencies, series and entities.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports
{
	[ClassTranslation(32211)]
	[ReportDataType(typeof(DetailReceiptsReportData))]
	public class DetailReceiptsReport : ReportBase
	{
		/// <summary>
		/// Holds the rows last mapped by Refresh or passed to SetValues. Both replace the whole
		/// list rather than editing it, so a list obtained earlier from Values keeps its old rows.
		/// </summary>
		List<DetailReceiptsReportData> _values = new List<DetailReceiptsReportData>();

		/// <summary>
		/// Built once per instance from the properties of DetailReceiptsReportData and returned
		/// unchanged by Columns.
		/// </summary>
		ObservableCollection<Column> _columns;

		/// <summary>
		/// The parameter fields are read by Refresh and GetQuery at call time, so whatever values
		/// they hold then shape the query.
		/// </summary>
		ReportParameter<Date> _initialDate;
		ReportParameter<Date> _finalDate;
		ReportParameter<bool> _excludDeleted;
		ReportParameterLookup<string, Entity> _initialCustomer;
		ReportParameterLookup<string, Entity> _finalCustomer;
		ReportParameterLookup<int, UserBE> _initialUser;
		ReportParameterLookup<int, UserBE> _finalUser;
		ReportParameterList<int> _docs;

        public override string ColumnGenerator => "columnGeneratorStyleWithWidth";
        /// <summary>
        /// A value of -1 means every document type. It limits both the entries offered in _docs and
        /// the rows returned by GetQuery. The parameterless constructor leaves it at the enum
        /// default, integer 0, which filters like any other value.
        /// </summary>
        EDocumentType _docType;
        public DetailReceiptsReport(EDocumentType docType)
        {
            // This assignment has to come before SetupParams, because SetupParams reads _docType
            // to choose which document types _docs offers.
            _docType = docType;
            SetupParams();
            _columns = Extensions.GetColumns(typeof(DetailReceiptsReportData));

        }

        public DetailReceiptsReport()
		{
			SetupParams();
			_columns = Extensions.GetColumns(typeof(DetailReceiptsReportData));
		}

	    void SetupParams()
		{
			// The default range runs from one month before today to today. For example, on the
			// 15th it starts on the 15th of the previous month. Both ends are compared by calendar
			// day in the where clause.
			_initialDate = new ReportParameter<Date>()
			{
				Name = "InitialDate",
				Description = Language.Translate(32989),
				Caption = Language.Translate(32970),
				ParamHolder = "@initialDate",
				Value = Date.Today.AddMonths(-1),
				Dynamic = false
			};

			_finalDate = new ReportParameter<Date>()
			{
				Name = "EndDate",
				Description = Language.Translate(32990),
				Caption = Language.Translate(32971),
				ParamHolder = "@finalDate",
                Value = Date.Today,
                Dynamic = false
			};

			ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
			{
				Parameters = new List<ReportParameter> { _initialDate, _finalDate }
			});

			//customers
			_initialCustomer = new ReportParameterLookup<string, Entity>()
			{
				Name = "InitialCustomer",
				Caption = Language.Translate(33019),
				Value = "",
				ParamHolder = "@initialCustomer",
				Dynamic = false
			};

			// The empty start key and a key of 25 'Z' characters bound the default customer range.
			// Every customer key that sorts between them under the database's string comparison is
			// included.
			_finalCustomer = new ReportParameterLookup<string, Entity>()
			{
				Name = "FinalCustomer",
				Caption = Language.Translate(33020),
				Value = new string('Z', 25),
				ParamHolder = "@finalCustomer",
				Dynamic = false
			};

			ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33021))
			{
				Parameters = new List<ReportParameter> { _initialCustomer, _finalCustomer }
			});


			//Users
			_initialUser = new ReportParameterLookup<int, UserBE>()
			{
				Name = "InitialUser",
				Caption = Language.Translate(33067),
				Value = 0,
				ParamHolder = "@initialUser",
				Dynamic = false
			};

			// The defaults 0 and 999999999 leave the creating user filter open for any user id in
			// that range.
			_finalUser = new ReportParameterLookup<int, UserBE>()
			{
				Name = "FinalUser",
				Caption = Language.Translate(33068),
				Value = 999999999,
				ParamHolder = "@finalUser",
				Dynamic = false
			};

			ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33069))
			{
				Parameters = new List<ReportParameter> { _initialUser, _finalUser }
			});

			// This group is added with no parameters. Its parameters are attached later by index,
			// once _docs and _excludDeleted exist.
			ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33070)));

			List<ReportParameter> regParams = new List<ReportParameter>(1);

			_docs = new ReportParameterList<int>()
			{
				Caption = Language.Translate(33071),
			};
            // Key 0 is the entry for all document types. GetQuery treats 0 as no filter, so no
            // real document type should use this key.
            _docs.ValueList.Add(new System.Collections.Generic.KeyValuePair<int, string>(0, Language.Translate(33072)));
			foreach (XConfigDocumentsTypesBE d in GlobalVars.GlobalListXConfigDocumentsTypes)
			{
                // Only configured document types of the report's kind are offered, unless _docType
                // is -1, in which case all of them are listed.
                if (d.DocumentType == (int)_docType || (int)_docType == -1)
                {
                    _docs.ValueList.Add(new KeyValuePair<int, string>(d.Id, d.Description));
                }
            }
			// The default selection is 0, the no-filter entry.
			_docs.Value = 0;

            regParams.Add(_docs);

			_excludDeleted = new ReportParameter<bool>()
			{
				Caption = Language.Translate(35345),
				Value = true
			};
			regParams.Add(_excludDeleted);

			// The group is found by position: index 3 is the fourth group this method adds. Adding
			// or moving a group earlier in the method would attach these parameters to the wrong
			// group.
			ParameterGroups[3].Parameters = regParams;
		}

		public override string Name
		{
			get { return Language.Translate(32211); }
		}

		public override IList Values
		{
			get { return _values; }
		}

		/// <summary>
		/// Each run replaces Values only when the provider returns a table. If it returns null, the
		/// previous rows stay. ReportRefreshed is raised in both cases.
		/// </summary>
		public override void Refresh()
		{
			// The dates are formatted as year-month-day text so the DATE() calls in the where
			// clause can compare them. For example, March 5 of a year becomes that year followed
			// by "-03-05".
			_initialDate.ParamValue = _initialDate.Value.ToString("yyyy-MM-dd");
			_finalDate.ParamValue = _finalDate.Value.ToString("yyyy-MM-dd");

			_initialCustomer.ParamValue = _initialCustomer.Value;
			_finalCustomer.ParamValue = _finalCustomer.Value;

			// The user ids are passed as their decimal text. For example, the default upper bound
			// becomes "999999999".
			_initialUser.ParamValue = (_initialUser.Value.ToString()) ?? "";
			_finalUser.ParamValue = (_finalUser.Value.ToString()) ?? "";

			// The query is rebuilt on every refresh because its where clause contains the current
			// _docs, _docType and _excludDeleted values directly as text.
			ReportQuery rq = GetQuery();
			DataTable dataTable = ReportDataProvider.GetInstance().ExecuteQuery(rq, ParameterGroups);
			if (dataTable != null)
			{
				// The cast relies on GetValuesFromDataTable returning a
				// List<DetailReceiptsReportData>. Any other list type would throw here.
				_values = (List<DetailReceiptsReportData>)GetValuesFromDataTable(dataTable);
			}

			if (ReportRefreshed != null)
				ReportRefreshed(this, EventArgs.Empty);
		}

		public override Type ValuesType
		{
			get { return typeof(DetailReceiptsReportData); }
		}

		/// <summary>
		/// Returns the SQL and a separate where clause. Sql contains ReportQuery.WHERE_CLAUSE
		/// between the joins and the ORDER BY. The where clause holds the named placeholders plus
		/// literal values taken from _docs, _docType and _excludDeleted.
		/// </summary>
		public override ReportQuery GetQuery()
		{
			// The inner join on Guid = DocumentGuid gives one row per body line, so a header with
			// no body lines is not returned. The left join to documentsheaders leaves
			// DH_ExtraDocReference null when no matching document exists. The join to
			// xconfigdocumentstypes keeps only headers whose document type is configured. Most
			// amounts are multiplied by their currency rate: a body Total of 100 at rate 1.5 gives
			// RB_Total 150. The header TotalIncome and the body HoldingTaxValue are returned as
			// stored.
			ReportQuery q = new ReportQuery()
			{
				Sql = @"SELECT 
                        ReceiptsHeaders.Id,
                        ReceiptsHeaders.Guid,
                        ReceiptsHeaders.DocumentTypeId,
                        ReceiptsHeaders.SerieId,
                        ReceiptsHeaders.Number,
                        ReceiptsHeaders.OsDate,
                        ReceiptsHeaders.CreationDate,
                        ReceiptsHeaders.CreationUserId,
                        ReceiptsHeaders.EntityKeyId,
                        ReceiptsHeaders.EntityDescription,
                        ReceiptsHeaders.EntityAddress,
                        ReceiptsHeaders.EntityPostalCode,
                        ReceiptsHeaders.entitycity,
                        ReceiptsHeaders.entitystate,
                        ReceiptsHeaders.EntityVat,
                        ReceiptsHeaders.CurrencyId,
                        ReceiptsHeaders.CurrencyRate,
                        ReceiptsHeaders.DiscountPercentage,
                        (ReceiptsHeaders.DiscountValue * ReceiptsHeaders.CurrencyRate) AS DiscountValue,
                        (ReceiptsHeaders.Total * ReceiptsHeaders.CurrencyRate) as Total,
                        ReceiptsHeaders.Obs,
                        ReceiptsHeaders.Deleted,
                        ReceiptsHeaders.TotalIncome,
                        (ReceiptsHeaders.TotalTaxes * ReceiptsHeaders.CurrencyRate) as TotalTaxes,
                        ReceiptsHeaders.StatusReason,
                        ReceiptsHeaders.NumDocCx,
                        ReceiptsHeaders.Terminal,
                        ReceiptsHeaders.NumberCopies,
                        ReceiptsHeaders.OtherValues,
                        ReceiptsBodys.Id AS RB_Id,
	                    ReceiptsBodys.IdHeader AS RB_IdHeader,
                        ReceiptsBodys.Guid as RB_Guid,
                        ReceiptsBodys.DocumentGuid as RB_DocumentGuid,
                        ReceiptsBodys.DocumentTypeId AS RB_DocumentTypeId,
                        ReceiptsBodys.SerieId AS RB_SerieId,
                        ReceiptsBodys.Number AS RB_Number,
                        DH.ExtraDocReference AS DH_ExtraDocReference,
                        ReceiptsBodys.DocumentTypeDescription AS RB_DocumentTypeDescription,
	                    ReceiptsBodys.CreationDate AS RB_CreationDate,
                        ReceiptsBodys.CurrencyId AS RB_CurrencyId,
                        ReceiptsBodys.CurrencyRate AS RB_CurrencyRate,
                        ReceiptsBodys.DueDate AS RB_DueDate,
                        (ReceiptsBodys.Total * ReceiptsBodys.CurrencyRate) AS RB_Total,
                        (ReceiptsBodys.DueValue * ReceiptsBodys.CurrencyRate) AS RB_DueValue,
                        (ReceiptsBodys.NetAmount * ReceiptsBodys.CurrencyRate) AS RB_NetAmount,
                        (ReceiptsBodys.TotalIncome * ReceiptsBodys.CurrencyRate) AS RB_TotalIncome,
                        (ReceiptsBodys.TotalTaxes * ReceiptsBodys.CurrencyRate) AS RB_TotalTaxes,
                        ReceiptsBodys.HoldingTaxValue AS RB_HoldingTaxValue,
                        (ReceiptsBodys.TotalHoldingTaxes * ReceiptsBodys.CurrencyRate) AS RB_TotalHoldingTaxes
                    FROM
                        receiptsheaders As ReceiptsHeaders
                            INNER JOIN
                        (SELECT 
                            ReceiptsBodys.Id,
		                    ReceiptsBodys.IdHeader,
                            ReceiptsBodys.Guid,
                            ReceiptsBodys.DocumentGuid,
                            ReceiptsBodys.DocumentTypeId,
                            ReceiptsBodys.SerieId,
                            ReceiptsBodys.Number,
		                    ReceiptsBodys.DocumentTypeDescription,
		                    ReceiptsBodys.CreationDate,
                            ReceiptsBodys.CurrencyId,
                            ReceiptsBodys.CurrencyRate,
		                    ReceiptsBodys.DueDate,
		                    ReceiptsBodys.Total,
		                    ReceiptsBodys.DueValue,
		                    ReceiptsBodys.NetAmount,
		                    ReceiptsBodys.TotalIncome,
		                    ReceiptsBodys.TotalTaxes,
		                    ReceiptsBodys.HoldingTaxValue,
		                    ReceiptsBodys.TotalHoldingTaxes
                        FROM
                            receiptsbodys AS ReceiptsBodys) AS ReceiptsBodys ON ReceiptsHeaders.Guid = ReceiptsBodys.DocumentGuid
                        LEFT JOIN documentsheaders as DH ON ReceiptsBodys.DocumentTypeId = DH.DocumentTypeId AND ReceiptsBodys.SerieId = DH.SerieId AND ReceiptsBodys.Number = DH.Number
                        INNER JOIN xconfigdocumentstypes on ReceiptsHeaders.DocumentTypeId = xconfigdocumentstypes.Id" + ReportQuery.WHERE_CLAUSE + @"
					ORDER BY RB_CreationDate DESC;",

				WhereClause = $@"WHERE DATE(ReceiptsHeaders.CreationDate) >= DATE({_initialDate.ParamHolder})
							    AND
							    DATE(ReceiptsHeaders.CreationDate) <= DATE({_finalDate.ParamHolder})
                                AND
                                (ReceiptsHeaders.EntityKeyId >= {_initialCustomer.ParamHolder}) AND (ReceiptsHeaders.EntityKeyId <= {_finalCustomer.ParamHolder})
                                AND
                                (ReceiptsHeaders.CreationUserId >= {_initialUser.ParamHolder}) AND (ReceiptsHeaders.CreationUserId <= {_finalUser.ParamHolder})
                                AND
                                IF({_docs.Value.ToString()} != 0, xconfigdocumentstypes.Id = {_docs.Value.ToString()}, true)",

				DataTableName = "DetailReceiptsReport",
			};

            // A specific report kind restricts rows to headers whose configured document type has
            // that kind. With -1 no such condition is added.
            if ((int)_docType != -1)
            {
                q.WhereClause += " AND xconfigdocumentstypes.DocumentType = " + (int)_docType;
            }

            // The deleted filter is read when the query is built, so changing it takes effect on
            // the next Refresh.
            if (_excludDeleted.Value)
            {
                q.WhereClause += " AND ReceiptsHeaders.Deleted = 0";
            }

			return q;
		}

		public override ObservableCollection<Column> Columns
		{
			get { return _columns; }
		}

		/// <summary>
		/// Maps each row to a DetailReceiptsReportData and returns the rows in the table's order,
		/// which is newest body creation date first. A null column leaves its property at the
		/// default. After the columns are read, display fields are looked up from global lists. In
		/// each lookup the first match wins, and no match leaves the field unset.
		/// </summary>
		public override IList GetValuesFromDataTable(DataTable data)
		{
			List<DetailReceiptsReportData> orderedReceipts = new List<DetailReceiptsReportData>();

			// Any exception while reading a row ends the loop and is passed on to the caller, so a
			// partial list is never returned as if it were complete.
			try
			{
				DetailReceiptsReportData receipt;
				for (int i = 0; i < data.Rows.Count; i++)
				{
					if (data != null)
					{
						DataRow dr = data.Rows[i];

						receipt = new DetailReceiptsReportData();

						// Id and DocumentTypeId are converted through their text form, so the
						// value must be a plain integer string.
						if (!dr.IsNull("Id"))
							receipt.ReceiptId = Convert.ToInt32(dr["Id"].ToString());

						if (!dr.IsNull("DocumentTypeId"))
							receipt.DocumentTypeId = Convert.ToInt32(dr["DocumentTypeId"].ToString());

						if (!dr.IsNull("SerieId"))
							receipt.SerieId = Convert.ToInt32(dr["SerieId"]);

						if (!dr.IsNull("Number"))
							receipt.Number = Convert.ToInt32(dr["Number"]);

						if (!dr.IsNull("Terminal"))
							receipt.Terminal = Convert.ToInt32(dr["Terminal"]);

						if (!dr.IsNull("OsDate"))
							receipt.OsDate = Convert.ToDateTime(dr["OsDate"]);

						if (!dr.IsNull("CreationDate"))
							receipt.CreationDate = Convert.ToDateTime(dr["CreationDate"]);

						if (!dr.IsNull("CreationUserId"))
							receipt.CreationUserId = Convert.ToInt32(dr["CreationUserId"]);

						if (!dr.IsNull("EntityKeyId"))
							receipt.EntityKeyId = dr["EntityKeyId"].ToString();

						if (!dr.IsNull("EntityDescription"))
							receipt.EntityDescription = dr["EntityDescription"].ToString();

						if (!dr.IsNull("EntityAddress"))
							receipt.EntityAddress = dr["EntityAddress"].ToString();

						if (!dr.IsNull("EntityPostalCode"))
							receipt.EntityPostalCode = dr["EntityPostalCode"].ToString();

						if (!dr.IsNull("EntityCity"))
							receipt.EntityCity = dr["EntityCity"].ToString();

						if (!dr.IsNull("EntityState"))
							receipt.EntityState = dr["EntityState"].ToString();

						if (!dr.IsNull("EntityVat"))
							receipt.EntityVat = dr["EntityVat"].ToString();

						if (!dr.IsNull("DiscountValue"))
							receipt.DiscountValue = Convert.ToDecimal(dr["DiscountValue"]);

						if (!dr.IsNull("Total"))
							receipt.Total = Convert.ToDecimal(dr["Total"]);

						if (!dr.IsNull("NumberCopies"))
							receipt.NumberCopies = Convert.ToInt32(dr["NumberCopies"]);

						if (!dr.IsNull("CurrencyId"))
							receipt.CurrencyId = Convert.ToInt32(dr["CurrencyId"]);

                        if (!dr.IsNull("RB_Id"))
                            receipt.RB_Id = Convert.ToInt32(dr["RB_Id"].ToString());

                        if (!dr.IsNull("RB_DocumentTypeId"))
                            receipt.RB_DocumentTypeId = Convert.ToInt32(dr["RB_DocumentTypeId"].ToString());

                        if (!dr.IsNull("RB_SerieId"))
                            receipt.RB_SerieId = Convert.ToInt32(dr["RB_SerieId"].ToString());

                        if (!dr.IsNull("RB_Number"))
                            receipt.RB_Number = Convert.ToInt32(dr["RB_Number"].ToString());

                        if (!dr.IsNull("DH_ExtraDocReference"))
                            receipt.DH_ExtraDocReference = dr["DH_ExtraDocReference"].ToString();

                        if (!dr.IsNull("RB_DocumentTypeDescription"))
                            receipt.RB_DocumentTypeDescription = dr["RB_DocumentTypeDescription"].ToString();

                        if (!dr.IsNull("RB_CreationDate"))
                            receipt.RB_CreationDate = Convert.ToDateTime(dr["RB_CreationDate"]);

                        if (!dr.IsNull("RB_DueDate"))
                            receipt.RB_DueDate = Convert.ToDateTime(dr["RB_DueDate"]);

                        if (!dr.IsNull("RB_Total"))
                            receipt.RB_Total = Convert.ToDecimal(dr["RB_Total"]);

                        if (!dr.IsNull("RB_DueValue"))
                            receipt.RB_DueValue = Convert.ToDecimal(dr["RB_DueValue"]);

                        if (!dr.IsNull("RB_NetAmount"))
                            receipt.RB_NetAmount = Convert.ToDecimal(dr["RB_NetAmount"]);

                        if (!dr.IsNull("RB_TotalIncome"))
                            receipt.RB_TotalIncome = Convert.ToDecimal(dr["RB_TotalIncome"]);

                        if (!dr.IsNull("RB_TotalTaxes"))
                            receipt.RB_TotalTaxes = Convert.ToDecimal(dr["RB_TotalTaxes"]);

                        if (!dr.IsNull("RB_HoldingTaxValue"))
                            receipt.RB_HoldingTaxValue = Convert.ToDecimal(dr["RB_HoldingTaxValue"]);

                        if (!dr.IsNull("RB_TotalHoldingTaxes"))
                            receipt.RB_TotalHoldingTaxes = Convert.ToDecimal(dr["RB_TotalHoldingTaxes"]);

                        if (!dr.IsNull("Obs"))
							receipt.Obs = dr["Obs"].ToString();

						// The text form of the column is parsed, so Convert.ToBoolean accepts only
						// "True" or "False" here; a numeric value such as "0" throws and ends the
						// read.
						if (!dr.IsNull("Deleted"))
							receipt.Deleted = Convert.ToBoolean(dr["Deleted"].ToString());

						// Uses the CreationUserId read above. If that column was null, the lookup
						// runs with the property's default value.
						UserBE user = GlobalVars.GlobalListEmployee.FirstOrDefault(x => x.Id == receipt.CreationUserId);

						if (user != null)
						{
							receipt.UserName = user.Name;
						}

						// DocumentTypeId is matched against the configuration Id, the same column
						// the query joins on.
						XConfigDocumentsTypesBE type = GlobalVars.GlobalListXConfigDocumentsTypes.FirstOrDefault(x => x.Id == receipt.DocumentTypeId);

						if (type != null)
						{
							receipt.DocTypeHolder = type.KeyId;
						}

						DocumentCurrencyBE currecy = GlobalVars.GlobalCurrencyList.FirstOrDefault(x => x.Id == receipt.CurrencyId);

						if (currecy != null)
						{
							receipt.CurrencyKeyHolder = currecy.KeyId;
						}

						XConfigDocumentsSeriesBE serie = GlobalVars.GlobalListXConfigDocumentsSeries.FirstOrDefault(x => x.Id == receipt.SerieId);

						if (serie != null)
						{
							receipt.SerieHolder = serie.Description;
						}

                        // The body line's series is resolved separately because it can differ from
                        // the receipt's own series.
                        XConfigDocumentsSeriesBE rbSerie = GlobalVars.GlobalListXConfigDocumentsSeries.FirstOrDefault(x => x.Id == receipt.RB_SerieId);

                        if (rbSerie != null)
                        {
                            receipt.RB_SerieHolder = rbSerie.Description;
                        }

                        // The short name is built only when all three parts are usable. For
                        // example, a receipt with Number 0 or a SerieId of 0 gets no DocShotName.
                        if (receipt.DocumentTypeId != -1 && receipt.SerieId > 0 && receipt.Number > 0)
                        {
                            receipt.DocShotName = new DocumentIdentifier(receipt.DocumentTypeId, receipt.SerieId, receipt.Number).ToString();
                        }

                        // The same rule applies to the referenced document. A body line without a
                        // positive series and number gets no RBDocShotName.
                        if (receipt.RB_DocumentTypeId != -1 && receipt.RB_SerieId > 0 && receipt.RB_Number > 0)
                        {
                            receipt.RBDocShotName = new DocumentIdentifier(receipt.RB_DocumentTypeId, receipt.RB_SerieId, receipt.RB_Number).ToString();
                        }

						// The dictionary is checked before indexing because a receipt may refer to
						// an entity that isn't loaded. A row with a null EntityKeyId is not looked
						// up, because ContainsKey throws on a null key.
						if (receipt.EntityKeyId != null && GlobalVars.GlobalDictionaryEntities.ContainsKey(receipt.EntityKeyId))
						{
							Entity entity = GlobalVars.GlobalDictionaryEntities[receipt.EntityKeyId];

							receipt.EntityTypeHolder = entity.TypeHolder;
						}

						// Rows that fail none of the conversions are added in table order.
						orderedReceipts.Add(receipt);
					}
				}
			}
			catch (System.Exception)
			{
				throw;
			}

			return orderedReceipts;
		}

		/// <summary>
		/// Replaces the current rows with the given list. The argument must be a
		/// List&lt;DetailReceiptsReportData&gt;, otherwise the cast throws.
		/// </summary>
		public override void SetValues(IList values)
		{
			_values = (List<DetailReceiptsReportData>)values;
		}

		/// <summary>
		/// A constant identifier, the same for every instance of this report.
		/// </summary>
		public override string ReportGuid { get { return "29D97035-BD9C-4FA6-8F90-1BAF691E5FAC"; } }
	}
}
