/*
 * Lists audit records written for document headers within a date range. Each record shows the
 * document, terminal, user, operation, machine address and time. GetQuery joins every audit record
 * to both the live header table and the canceled-header table, so records for canceled documents
 * still resolve. It then appends optional document-type and operation-type filters to a base WHERE
 * clause. GetValuesFromDataTable keeps only rows whose document type was resolved and stores them
 * in the same field that Values returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports
{
	[ClassTranslation(45680)]
	public class ItemTransactionAuditData
	{
		[DisplayNameLocalized(35268)]
		[EntityLinkCellTemplate("DocumentKeyId", DocTypeField.KeyId, "SerieId", "Number")]
		public string DocumentIdentifier { get; set; }

		[DisplayNameLocalized(31643)]
		public string DocumentKeyId { get; set; }

		[DisplayNameLocalized(10449)]
		public int SerieId { get; set; }

		[DisplayNameLocalized(32026)]
		public int Number { get; set; }

		[DisplayNameLocalized(4035)]
		public int Terminal { get; set; }

		[DisplayNameLocalized(4034)]
		public string TerminalDescription { get; set; }

		[DisplayNameLocalized(35145)]
		[EntityLinkCellTemplate(typeof(UserBE))]
		public int UserId { get; set; }

		[DisplayNameLocalized(35146)]
		public string UserName { get; set; }

		[DisplayNameLocalized(45683)]
		public string OperationType { get; set; }

		[DisplayNameLocalized(45684)]
		public string LocalMacAddress { get; set; }

		[DisplayNameLocalized(45685)]
		public string LocalIPAddress { get; set; }

		[DateCellTemplate(timeVisibility: false)]
		[DisplayNameLocalized(36329)]
		public DateTime Timestamp { get; set; }
	}

	[ClassTranslation(45681)]
	[ReportDataType(typeof(ItemTransactionAuditData))]
	public class ItemTransactionAuditReport : ReportBase
	{
		/// <summary>
		/// Defaults to 1 January of the current year; _finalDate defaults to today, so the default
		/// range is the year so far.
		/// </summary>
		private RalnoRa.GC.Reports.Model.ReportParameter<Date> _initialDate;
		private RalnoRa.GC.Reports.Model.ReportParameter<Date> _finalDate;
		/// <summary>
		/// Unlike the other parameters, this one declares no ParamHolder, so GetQuery writes its
		/// integer value straight into the SQL text. Its -1 entry means every document type.
		/// </summary>
		private RalnoRa.GC.Reports.Model.ReportParameterList<int> _documentType;
		private RalnoRa.GC.Reports.Model.ReportParameterList<string> _operationType;
		private List<ItemTransactionAuditData> _values = new List<ItemTransactionAuditData>();

		public ItemTransactionAuditReport()
		{
			// initialDate 
			_initialDate = new RalnoRa.GC.Reports.Model.ReportParameter<RalnoRa.Framework.Date>()
			{
				Name = "InicialDate",
				Description = Language.Translate(32989),
				Caption = Language.Translate(32970),
				Value = new Date(DateTime.Now.Year, 1, 1),
				ParamHolder = "@p_initialDate",
				Dynamic = false,
				ShowOnWidget = true
			};

			// finalDate
			_finalDate = new RalnoRa.GC.Reports.Model.ReportParameter<RalnoRa.Framework.Date>()
			{
				Name = "FinalDate",
				Description = Language.Translate(32990),
				Caption = Language.Translate(32971),
				Value = RalnoRa.Framework.Date.Today,
				ParamHolder = "@p_finalDate",
				Dynamic = false,
				ShowOnWidget = true
			};

			//Document Type
			_documentType = new RalnoRa.GC.Reports.Model.ReportParameterList<int>()
			{
				Name = "DocumentType",
				Description = Language.Translate(30980),
				Caption = Language.Translate(30980),
				CaptionWidth = 115,
				Value = -1,
				ValueList = new List<KeyValuePair<int, string>>()
					{
						new KeyValuePair<int, string>(-1, Language.Translate(32862)),
						new KeyValuePair<int, string>((int)EDocumentType.SalesDocument, Language.Translate(13032)),
						new KeyValuePair<int, string>((int)EDocumentType.PurchaseDocument, Language.Translate(13033)),
						new KeyValuePair<int, string>((int)EDocumentType.StockDocument, Language.Translate(13035)),
					},
			};

			//Operation Type
			_operationType = new RalnoRa.GC.Reports.Model.ReportParameterList<string>()
			{
				Name = "OperationType",
				Description = Language.Translate(30980),
				Caption = Language.Translate(45686),
				CaptionWidth = 115,
				Value = "all",
				ParamHolder = "@p_operationType",
				ValueList = new List<KeyValuePair<string, string>>()
					{
						new KeyValuePair<string, string>("all", Language.Translate(4223)),
						new KeyValuePair<string, string>(RecordAuditManager.Operations.Insert.ToString(), Language.Translate(45687)),
						new KeyValuePair<string, string>(RecordAuditManager.Operations.Update.ToString(), Language.Translate(45688)),
						new KeyValuePair<string, string>(RecordAuditManager.Operations.Delete.ToString(), Language.Translate(45689)),
					},
			};


			ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
			{
				Parameters = new List<RalnoRa.GC.Reports.Model.ReportParameter>() {_initialDate, _finalDate }
			});

			ParameterGroups.Add(new ReportParameterGroup()
			{
				Parameters = new List<RalnoRa.GC.Reports.Model.ReportParameter>()
				{
					_documentType,
					_operationType
				}
			});

		}

		public override string Name
		{
			get { return Language.Translate(45681); }
		}

		public override IList Values
		{
			get
			{
				return _values;
			}
		}

		public override Type ValuesType
		{
			get
			{
				return typeof(ItemTransactionAuditData);
			}
		}

		public override ReportQuery GetQuery()
		{
			// IFNULL takes the live header's values first and falls back to the canceled header's;
			// when neither join matches, the document columns come back NULL. Separate joins to
			// xconfigdocumentsTypes give each header table its own type row for the document-type
			// filter. The WHERE_CLAUSE marker comes right after the joins, so WhereClause must
			// supply its own WHERE keyword.
			var query = new ReportQuery
			{
				Sql = @"SELECT 
                            IFNULL(dh.DocumentTypeId, dhc.DocumentTypeId) AS DocumentTypeId,
                            IFNULL(dh.SerieId, dhc.SerieId) AS SerieId,
                            IFNULL(dh.Number, dhc.Number) AS Number,
                            ra.terminalid,
                            xct.description,
                            ra.userid,
                            users.Name,
                            ra.OperationType,
                            ra.machineId,
                            ra.machineIp,
                            ra.Timestamp,
                            ra.objectId
                        FROM
                            recordAudit ra
                                LEFT JOIN
                            documentsHeaders dh ON ra.objectId = dh.guid
                                LEFT JOIN
                            DocHeadersCanceled dhc ON ra.objectId = dhc.guid
                                LEFT JOIN
                            xconfigdocumentsTypes xcdc ON dh.documentTypeId = xcdc.id
                                LEFT JOIN
                            xconfigdocumentsTypes xcdc2 ON dhc.documentTypeId = xcdc2.id
                                LEFT JOIN
                            users ON ra.userid = users.id
                                LEFT JOIN
                            xconfigTerminals xct ON ra.terminalId = xct.id
                        " + ReportQuery.WHERE_CLAUSE + @"
                        ORDER BY ra.timestamp;",
				WhereClause = @"WHERE
                                    ra.objectType = 'DocumentHeaderBE'
                                    AND DATE(ra.TimeStamp) BETWEEN @p_initialDate AND @p_finalDate"

			};

			// A chosen type passes a row when it matches the type of either the live or the
			// canceled header. This is needed because a record may be resolved through either
			// table.
			if (_documentType.Value != -1)
			{
				query.WhereClause += string.Format(" AND (xcdc.DocumentType={0} OR xcdc2.DocumentType={1})", _documentType.Value, _documentType.Value);
			}
			// "all" adds no condition, so every operation in the date range is listed.
			if (_operationType.Value != "all")
			{
				query.WhereClause += " AND ra.OperationType = @p_operationType";
			}

			return query;
		}

		public override IList GetValuesFromDataTable(DataTable data)
		{
			// This method replaces _values itself, so Values shows the new rows even before
			// SetValues runs. A null table yields an empty list.
			_values = new List<ItemTransactionAuditData>();

			if (data != null)
			{
				for (int i = 0; i < data.Rows.Count; i++)
				{
					var row = data.Rows[i];
					var itemAuditData = new ItemTransactionAuditData();
					int docType = 0;

					if (!row.IsNull("DocumentTypeId"))
					{
						docType = Convert.ToInt32(row["DocumentTypeId"]);
					}

					// docType stays 0 when DocumentTypeId is NULL, which means the audit record
					// matched a header in neither table; such rows are dropped. For example, a
					// record whose objectId matches no guid in either header table is skipped.
					if (docType != 0)
					{

						// SerieId and Number are read first because the DocumentIdentifier below
						// is built from them; a NULL column leaves 0 in its place.
						if (!row.IsNull("SerieId"))
						{
							itemAuditData.SerieId = Convert.ToInt32(row["SerieId"]);
						}

						if (!row.IsNull("Number"))
						{
							itemAuditData.Number = Convert.ToInt32(row["Number"]);
						}

						DocumentIdentifier docIdentifier = new DocumentIdentifier(docType, itemAuditData.SerieId, itemAuditData.Number);

						itemAuditData.DocumentIdentifier = docIdentifier.StringIdentifier;
						itemAuditData.DocumentKeyId = docIdentifier.TypeEntity.KeyId;

						// The column names follow the SELECT list: description comes from
						// xconfigTerminals, Name comes from users, and machineId and machineIp
						// fill the MAC and IP properties.
						if (!row.IsNull("terminalid"))
						{
							itemAuditData.Terminal = Convert.ToInt32(row["terminalid"]);
						}

						if (!row.IsNull("description"))
						{
							itemAuditData.TerminalDescription = row["description"].ToString();
						}

						if (!row.IsNull("userid"))
						{
							itemAuditData.UserId = Convert.ToInt32(row["userid"]);
						}

						if (!row.IsNull("Name"))
						{
							itemAuditData.UserName = row["Name"].ToString();
						}

						if (!row.IsNull("OperationType"))
						{
							itemAuditData.OperationType = row["OperationType"].ToString();
						}

						if (!row.IsNull("machineId"))
						{
							itemAuditData.LocalMacAddress = row["machineId"].ToString();
						}

						if (!row.IsNull("machineIp"))
						{
							itemAuditData.LocalIPAddress = row["machineIp"].ToString();
						}

						if (!row.IsNull("Timestamp"))
						{
							itemAuditData.Timestamp = Convert.ToDateTime(row["Timestamp"]);
						}

						_values.Add(itemAuditData);
					}
				}
			}

			return _values;
		}

		public override void SetValues(IList values)
		{
			// The cast requires a List<ItemTransactionAuditData>, which is the type
			// GetValuesFromDataTable produces.
			_values = (List<ItemTransactionAuditData>)values;
		}

		public override string ReportGuid
		{
			get
			{
				// A constant, so every instance reports the same identifier.
				return "FBAF6000-141B-44F2-913E-9527C9E0D244";
			}
		}
	}
}
