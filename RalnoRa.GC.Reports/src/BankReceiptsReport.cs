/*
 * Builds a bank-receipt report. The constructor sets up three parameter groups: an entity key
 * range, a due-date range and a status choice. GetQuery uses those parameters to build SQL that
 * joins receipts to document headers, remittances, direct debits and MB references.
 * GetValuesFromDataTable turns each returned row into a BankReceipt through GetFromDataRow,
 * looking up currencies, document types and entities in in-memory global lists. GetFromDataRow
 * reads columns by the aliases the SELECT defines, so the query and the mapping must change
 * together. The mapped list lives in _values, which Values exposes and SetValues replaces.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using RalnoRa.Utils.Printing;

namespace RalnoRa.GC.Reports
{

    [ReportDataType(typeof(BankReceipt))]
    [ClassTranslation(36354)]
    public class BankReceiptsReport : ReportBase
    {

        /// <summary>
        /// Holds the rows from the last GetValuesFromDataTable call or the list given to SetValues;
        /// it is null until one of them runs.
        /// </summary>
        private List<BankReceipt> _values;

        /// <summary>
        /// Lower bound of the entity key range; it compares as a string against
        /// DocumentsHeaders.EntityKeyId.
        /// </summary>
        private ReportParameterLookup<string, Entity> _initialEntity;
        private ReportParameterLookup<string, Entity> _finalEntity;

        /// <summary>
        /// Start of the due-date range; it is compared by date only, so any time part is ignored.
        /// </summary>
        private ReportParameter<Date> _initialDate;

        private ReportParameter<Date> _finalDate;

        /// <summary>
        /// -1 means all statuses; any other value is an int cast of a BankReceiptStatus member.
        /// </summary>
        private ReportParameterList<int> _status;
        
        public BankReceiptsReport()
            : base()
        {            

            // An empty string is the lowest string value, so by default no entity key is cut off
            // at the bottom of the range.
            _initialEntity = new ReportParameterLookup<string, Entity>()
            {
                Name = "InitialEntity",
                Caption = Language.Translate(33019),
                Value = string.Empty,
                ParamHolder = "@p_initialEntity",
                Dynamic = false
            };

            // The default upper bound matches how keys sort: nines when keys are sorted as
            // numbers, Z's otherwise, so most keys fall at or below it.
            _finalEntity = new ReportParameterLookup<string, Entity>()
            {
                Name = "FinalEntity",
                Caption = Language.Translate(33020),
                Value = GlobalVars.GlobalXConfigBE.SortConfiguration.SortCustomerKeyIdAsNumber ? "999999999" : "ZZZZZZZZZ",
                ParamHolder = "@p_finalEntity",
                Dynamic = false
            };

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33021))
            {
                Parameters = new List<ReportParameter>()
                {
                    _initialEntity,
                    _finalEntity
                }
            });
            
            // Defaults cover the last month: if today is the 15th, the range starts on the 15th of
            // the previous month and ends today.
            _initialDate = new ReportParameter<Date>()
            {
                Name = "InitialDate",
                Description = Language.Translate(32989),
                Caption = Language.Translate(32970),
                Value = DateTime.Today.AddMonths(-1),
                ParamHolder = "@p_initialDate",
                Dynamic = false
            };

            _finalDate = new ReportParameter<Date>()
            {
                Name = "FinalDate",
                Description = Language.Translate(32990),
                Caption = Language.Translate(32971),
                Value = Date.Today,
                ParamHolder = "@p_finalDate",
                Dynamic = false
            };

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
            {
                Parameters = new List<ReportParameter>()
                {
                    _initialDate,
                    _finalDate
                }
            });

            // This parameter has no ParamHolder, because GetQuery writes its value straight into
            // the SQL text instead of binding it.
            _status = new ReportParameterList<int>()
            {
                Value = -1,
                ValueList = new List<KeyValuePair<int, string>>()
                {
                    new KeyValuePair<int, string>(-1, Language.Translate(32354)),
                    new KeyValuePair<int, string>((int)BankReceiptStatus.Ignored, Language.Translate(33890)),
                    new KeyValuePair<int, string>((int)BankReceiptStatus.Pending, Language.Translate(33891)),
                    new KeyValuePair<int, string>((int)BankReceiptStatus.Included, Language.Translate(33892)),
                    new KeyValuePair<int, string>((int)BankReceiptStatus.Expired, Language.Translate(33893)),
                    new KeyValuePair<int, string>((int)BankReceiptStatus.Paid, Language.Translate(33894)),
                    new KeyValuePair<int, string>((int)BankReceiptStatus.Waiting, Language.Translate(38607)),
                    new KeyValuePair<int, string>((int)BankReceiptStatus.Cancelled, Language.Translate(38856))
                },
                Description = Language.Translate(30546),
                Caption = Language.Translate(30546) + ":"
            };

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(30546))
            {
                Parameters = new List<ReportParameter>()
                {
                    _status
                }
            });

        }

        public override string Name => Language.Translate(36354);

        public override IList Values => _values;

        public override Type ValuesType => typeof(BankReceipt);

        /// <summary>
        /// Returns a fixed, comma-separated list of quoted GUID literals, placed inside the NOT IN
        /// (...) of the where clause; those document headers never appear in the report.
        /// </summary>
        private string NotIn()
        {
            return @"'5dff8154-e53b-48d1-b26d-6edb4eede351',
'08c87202-1896-4fe4-a8ca-0c4cd62fbaaf',
'cd21a8f8-d5c9-4447-8be2-e39d74b478c9',
'88ccd024-4ec9-4716-b2dd-d0a3652796b5',
'ee234f8d-af4c-46b2-9415-3493dd0500be',
'9a5572fb-938e-42ce-8517-dc02ec8ced2c',
'a7a01b61-723f-4c65-ada7-379976c8293e',
'5020cc08-7ce4-440e-a7ac-f798438adab1',
'fc1b6cd3-0e72-4a71-b566-94a5d32e4e8a',
'17d42f09-84d2-4887-b276-9c5d67c81a01',
'52a17bf7-e24b-4637-a657-10a5d19dd590',
'421cf293-a717-47cb-a3bb-e518e88a697b',
'900bef99-dfa0-4fee-9b8a-11e71e781576',
'13d50455-c575-4bba-a3f2-646d293f7cd0',
'bb10df1d-eed7-45cd-bc6d-f6b34a1e4532',
'129faed0-ee04-4023-904b-bd1e9ee82bbb',
'98c73f75-0d2c-409e-a72a-197c0e75c3a5',
'9b528f2d-d81f-4ce3-aff1-3b414b671c65',
'b552c763-3afa-4896-ab61-c0c571c02fb1',
'e0a627bb-c4fc-4ed6-a35d-a6a61bce7fc2',
'66572545-3626-417a-905c-21421ab9b02b',
'b6b74a64-7da2-4802-806e-b85f9bf0c245',
'6a2df24d-3a23-4919-a240-ca5cb777e79f',
'700c4b67-2acd-4a19-8b81-4d922af6070c',
'eed38145-2951-4bdf-a7da-fc6b3131a868',
'd5fc7efc-b22b-40b7-a9d7-9f0ad766df15',
'024a4000-8e79-4d71-bb59-3b33511cac45',
'46e39169-dd73-4fa3-b683-eba139d6797d',
'c584d458-19e8-4044-9373-ba42f8325f42',
'1dcc0836-0051-4770-ba6c-330e38e99086',
'af7b0c20-4078-42ae-a55a-c2b56e9f0512',
'2b5db170-5319-416f-88b4-52aa322f0406',
'ec427d8a-9cb4-4fa9-bbfd-a9e91856ce75',
'8ad5288b-dacb-49be-87ad-67558203bd51',
'63cdfbe6-71e9-44b1-a4b5-0ec5446978c2',
'80a5f082-3f5d-4c40-b1fe-08d8b2f8cc21',
'8b5b3679-e177-4289-ad1e-9022d5322f9a',
'a7e1bc3f-5551-48bb-ad0c-db543291606f',
'501e7fa1-4db1-48a4-b7ed-29ee7d36cae7',
'e743b8e8-933e-4a86-af1c-61815bcc6edb'";
        }

        /// <summary>
        /// Builds the report SQL: the SELECT and joins, a where clause that filters on entity, due
        /// date and status, and a fixed ordering.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            ReportQuery query = new ReportQuery();

            // The INNER JOIN to xconfigDocumentsTypes drops any receipt whose header is missing,
            // because a null DocumentTypeId matches no type. The LEFT JOIN to MbReferences returns
            // one row per matching reference, so a document with several references appears
            // several times.
            query.Sql = $@"SELECT 
                    BankReceipt.Document AS DocumentId, 
                    BankReceipt.Remittance AS Remittance,
                    BankReceipt.Status AS Status, 
                    BankReceipt.BankAccount AS BankAccount, 
                    BankReceipt.EntityBankAccount AS EntityBankAccount,
                    BankReceipt.DirectDebitId AS DirectDebitId, 
                    DocumentsHeaders.SerieId AS SerieId, 
                    DocumentsHeaders.Number AS Number, 
                    DocumentsHeaders.Total AS Total, 
                    DocumentsHeaders.EntityKeyId AS EntityKeyId, 
                    DocumentsHeaders.CurrencyId AS CurrencyId, 
                    DocumentsHeaders.CreationDate AS CreationDate, 
                    DocumentsHeaders.DueDate AS DueDate, 
                    DocumentsHeaders.CurrencyId, 
                    DocumentsHeaders.CurrencyRate, 
                    DocumentsHeaders.DocumentTypeId AS DocumentTypeId, 
                    DocumentsHeaders.ExtraDocReference AS ExtraDocReference,
                    bankremittance.Type as brType,
                    bankremittance.Serie as brSerie,
                    bankremittance.Number as brNumber,
                    CustomerDirectDebit.EndToEndId as ddEndToEndId,
                    CustomerDirectDebit.Description as ddDescription,
                    CustomerDirectDebit.MandateId as ddMandateId,
                    CustomerDirectDebit.ExtraReference as ddExtraReference,
                    CustomerDirectDebit.DateOfSignature as ddDateOfSignature,
                    CustomerDirectDebit.EntityKeyId as ddEntityKeyId,
                    CustomerDirectDebit.BusinessAccountId as ddBusinessAccountId,
	                CustomerDirectDebit.EntityBankAccountId as ddEntityBankAccountId,
                    CustomerDirectDebit.Status as ddStatus,
	                CustomerDirectDebit.FRSTStatus as ddFRSTStatus,
                    MbReferences.Guid AS mbGuid,
                    MbReferences.Entity AS mbEntity,
                    MbReferences.Reference AS mbReference,
                    MbReferences.Amount AS mbAmount,
                    MbReferences.CreateDate AS mbCreateDate
                FROM 
                    BankReceipt AS BankReceipt 
                        LEFT JOIN 
                    DocumentsHeaders ON BankReceipt.Document = DocumentsHeaders.Guid 
                        INNER JOIN
                    xconfigDocumentsTypes AS DocumentsTypes ON DocumentsHeaders.DocumentTypeId = DocumentsTypes.Id
                        LEFT JOIN
                    bankremittance ON bankremittance.Guid = BankReceipt.Remittance
                        LEFT JOIN
                    CustomerDirectDebit ON BankReceipt.DirectDebitId = CustomerDirectDebit.EndToEndId
                        LEFT JOIN
                    MbReferences ON BankReceipt.Document = MbReferences.RelatedGuid {ReportQuery.WHERE_CLAUSE} {ReportQuery.OTHER_CLAUSES}";


            // Entity bounds and dates are bound through parameter placeholders. The status is
            // added as a literal only when it is not -1; for example, a status of 2 appends "AND
            // BankReceipt.Status = 2", while -1 adds nothing and so keeps all statuses.
            query.WhereClause = $@" Where 
                   (DocumentsHeaders.EntityKeyId >= {_initialEntity.ParamHolder}) AND DocumentsHeaders.guid not in ({NotIn()}) AND
                   (DocumentsHeaders.EntityKeyId <= {_finalEntity.ParamHolder}) AND 
                   Date(DocumentsHeaders.DueDate) >= Date({_initialDate.ParamHolder}) AND 
                   Date(DocumentsHeaders.DueDate) <= Date({_finalDate.ParamHolder}) {(_status.Value == -1 ? string.Empty : "AND BankReceipt.Status = " + _status.Value.ToString())}";

            // The sort uses the column aliases from the SELECT, giving output ordered by creation
            // date, then document type, series and number.
            query.OtherClauses = "Order by CreationDate, DocumentTypeId, SerieId, Number;";


            return query;
        }

        /// <summary>
        /// Replaces _values with a fresh list holding one BankReceipt per row, in row order, and
        /// returns that same list instance. An empty table gives an empty list.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable data)
        {
            _values = new List<BankReceipt>();

            foreach (DataRow dr in data.Rows)
            {
                _values.Add(GetFromDataRow(dr));
            }

            return _values;
        }

        public override List<Layout> GetLayouts()
        {
            // Layouts are looked up under the fixed path "BankReceipt.BankReceipt"; the boolean
            // flags are passed through to LayoutProvider unchanged.
            return new LayoutProvider().GetLayoutsForPath("BankReceipt.BankReceipt", false, true, true, true, true);
        }

        /// <summary>
        /// Maps one query row to a BankReceipt. Null columns leave the receipt's defaults in place,
        /// except where a local fallback value is used. A non-numeric value in a numeric column
        /// throws from Convert.
        /// </summary>
        private BankReceipt GetFromDataRow(DataRow dr)
        {
            BankReceipt bankReceipt = new BankReceipt();

            // -1 and an empty string act as "not read" markers that the entity and bank-account
            // lookups below check for.
            int entityBankAccountId = -1;
            string entityKeyID = "";

            // If the row has no CurrencyId, the currency falls back to the current global
            // currency.
            int currencyId = GlobalVars.GlobalActualCurrency.Id;

            if (!dr.IsNull("DocumentId"))
            {
                bankReceipt.Document.Guid = new Guid(dr["DocumentId"].ToString());
            }

            if (!dr.IsNull("Remittance"))
            {
                bankReceipt.Remittance = new Guid(dr["Remittance"].ToString());
            }

            // A status code outside the enum leaves the default status instead of storing an
            // undefined enum value.
            if (!dr.IsNull("Status") && Enum.IsDefined(typeof(BankReceiptStatus), Convert.ToInt32(dr["Status"].ToString())))
            {
                bankReceipt.Status = (BankReceiptStatus)Convert.ToInt32(dr["Status"].ToString());
            }

            if (!dr.IsNull("BankAccount"))
            {
                bankReceipt.BankAccount = Convert.ToInt32(dr["BankAccount"].ToString());
            }

            if (!dr.IsNull("EntityBankAccount"))
            {
                entityBankAccountId = Convert.ToInt32(dr["EntityBankAccount"].ToString());
            }

            if (!dr.IsNull("SerieId"))
            {
                bankReceipt.Document.Series = Convert.ToInt32(dr["SerieId"].ToString());
            }

            if (!dr.IsNull("Number"))
            {
                bankReceipt.Document.Number = Convert.ToInt32(dr["Number"].ToString());
            }

            if (!dr.IsNull("Total"))
            {
                bankReceipt.Document.TotalAmount = Convert.ToDecimal(dr["Total"].ToString());
            }

            if (!dr.IsNull("EntityKeyId"))
            {
                entityKeyID = dr["EntityKeyId"].ToString();
            }

            if (!dr.IsNull("CurrencyId"))
            {
                bankReceipt.Document.Currency = GlobalVars.GlobalCurrencyList.Find(delegate (DocumentCurrencyBE x) { return x.Id == Convert.ToInt32(dr["CurrencyId"].ToString()); });
            }

            if (!dr.IsNull("CreationDate"))
            {
                bankReceipt.Document.CreateDate = Convert.ToDateTime(dr["CreationDate"].ToString());
            }

            if (!dr.IsNull("DueDate"))
            {
                bankReceipt.Document.DueDate = Convert.ToDateTime(dr["DueDate"].ToString());
            }

            if (!dr.IsNull("DocumentTypeId"))
            {
                bankReceipt.Document.Type = Convert.ToInt32(dr["DocumentTypeId"].ToString());
            }

            if (!dr.IsNull("DirectDebitId"))
            {
                bankReceipt.DirectDebitId = dr["DirectDebitId"].ToString();
            }

            if (!dr.IsNull("CurrencyId"))
            {
                currencyId = Convert.ToInt32(dr["CurrencyId"].ToString());
            }

            if (!dr.IsNullOrNotExists("ExtraDocReference"))
            {
                bankReceipt.Document.ExtraDocReference = dr["ExtraDocReference"].ToString();
            }

            // SingleOrDefault throws if the global list holds two currencies with the same Id. If
            // none matches, a bare currency object with only the Id set is used below, so the
            // receipt never has a null currency.
            bankReceipt.Document.Currency = GlobalVars.GlobalCurrencyList.SingleOrDefault(x => x.Id == currencyId);
            if (bankReceipt.Document.Currency == null)
            {
                bankReceipt.Document.Currency = new DocumentCurrencyBE();
                bankReceipt.Document.Currency.Id = currencyId;
            }

            // The rate is written onto a copy of the Currency object assigned just above, so the
            // shared instance in the global list and other receipts keep their own rate.
            if (!dr.IsNull("CurrencyRate"))
            {
                bankReceipt.Document.Currency = bankReceipt.Document.Currency.Clone();
                bankReceipt.Document.Currency.EuroConvertionRate = Convert.ToDecimal(dr["CurrencyRate"].ToString());
            }

            // -1 marks a remittance field that is null, i.e. the receipt has no joined remittance.
            int brType = -1;
            int brSerie = -1;
            int brNumber = -1;
            if (!dr.IsNull("brType"))
            {
                brType = Convert.ToInt32(dr["brType"].ToString());
            }

            if (!dr.IsNull("brSerie"))
            {
                brSerie = Convert.ToInt32(dr["brSerie"].ToString());
            }

            if (!dr.IsNull("brNumber"))
            {
                brNumber = Convert.ToInt32(dr["brNumber"].ToString());
            }

            // All three remittance fields are needed to build the identifier. For example, type 5,
            // series 2 and a null number gives "NA". If the type is not in the global list, the
            // identifier is left unset rather than set to "NA".
            if (brType != -1 && brSerie != -1 && brNumber != -1)
            {
                XConfigDocumentsTypesBE remittanceDocumentType = GlobalVars.GlobalListXConfigDocumentsTypes.FirstOrDefault(x => x.Id == brType);

                if (remittanceDocumentType != null)
                {
                    bankReceipt.RemittanceDocumentIdentidier = DocumentIdentifier.GetIdentifier(remittanceDocumentType, brSerie, brNumber);
                }
            }
            else
            {
                bankReceipt.RemittanceDocumentIdentidier = "NA";
            }

            // Every mapped receipt starts out checked.
            bankReceipt.IsChecked = true;

            bankReceipt.Document.TypeEntity = GlobalVars.GlobalListXConfigDocumentsTypes.FirstOrDefault(X => X.Id == bankReceipt.Document.Type);

            // Entity and Account are set only when the key is in the global dictionary. A missing
            // or empty key leaves both unset, and that also skips the bank-account lookup below.
            if (GlobalVars.GlobalDictionaryEntities.ContainsKey(entityKeyID))
            {
                bankReceipt.Document.Entity = GlobalVars.GlobalDictionaryEntities[entityKeyID];
                bankReceipt.Document.Account = (Account)bankReceipt.Document.Entity;
            }

            // The bank account is chosen from the cached entity's AccountList by the Id read from
            // EntityBankAccount. If no Id matches, FirstOrDefault leaves EntityBankAccount null.
            if (entityBankAccountId != -1 && bankReceipt.Document.Entity != null && GlobalVars.GlobalDictionaryEntities.ContainsKey(((Account)bankReceipt.Document.Entity).KeyId))
            {
                bankReceipt.EntityBankAccount = ((Account)GlobalVars.GlobalDictionaryEntities[((Account)bankReceipt.Document.Entity).KeyId]).AccountList.FirstOrDefault(x => x.Id == entityBankAccountId);
            }

            bankReceipt.DirectDebit = GetDirectDebit(dr);

            bankReceipt.Document.MBReference = GetMBReference(dr);

            // An existing MB reference is regenerated only for Expired or Cancelled receipts. A
            // failure is logged with the document identifier and the exception message, and the
            // receipt is still returned.
            if (bankReceipt.Document.MBReference != null)
            {
                if (bankReceipt.Status == BankReceiptStatus.Expired || bankReceipt.Status == BankReceiptStatus.Cancelled)
                {
                    try
                    {
                        bankReceipt.Document.GenerateMBReference();
                    }
                    catch (Exception ex)
                    {
                        RalnoRa.Utils.Log.Write($"{bankReceipt.DocumentIdentifierHolder} - {ex.Message}");
                    }
                }
            }


            return bankReceipt;

        }

        /// <summary>
        /// Always returns a CustomerDirectDebit object, even when the row joined no direct debit;
        /// in that case its fields stay at their defaults.
        /// </summary>
        private CustomerDirectDebit GetDirectDebit(DataRow dr)
        {
            CustomerDirectDebit dd = new CustomerDirectDebit();
            if (!dr.IsNull("ddEndToEndId"))
            {
                dd.EndToEndId = dr["ddEndToEndId"].ToString();
            }

            if (!dr.IsNull("ddDescription"))
            {
                dd.Description = dr["ddDescription"].ToString();
            }

            if (!dr.IsNull("ddMandateId"))
            {
                dd.MandateId = dr["ddMandateId"].ToString();
            }

            if (!dr.IsNull("ddExtraReference"))
            {
                dd.ExtraReference = dr["ddExtraReference"].ToString();
            }

            if (!dr.IsNull("ddDateOfSignature"))
            {
                dd.DateOfSignature = Convert.ToDateTime(dr["ddDateOfSignature"].ToString());
            }
            else
            {
                // DateTime.MinValue stands for "no signature date".
                dd.DateOfSignature = DateTime.MinValue;
            }

            if (!dr.IsNull("ddEntityKeyId"))
            {
                dd.EntityKeyId = dr["ddEntityKeyId"].ToString();
            }

            if (!dr.IsNull("ddBusinessAccountId"))
            {
                dd.BusinessAccountId = Convert.ToInt32(dr["ddBusinessAccountId"].ToString());
            }

            if (!dr.IsNull("ddEntityBankAccountId"))
            {
                dd.EntityBankAccountId = Convert.ToInt32(dr["ddEntityBankAccountId"].ToString());
            }

            if (!dr.IsNull("ddStatus"))
            {
                // Unlike the receipt status, this value is cast to the enum without checking that
                // it is defined.
                dd.Status = (DirectDebitStatus)Convert.ToInt32(dr["ddStatus"].ToString());
            }

            if (!dr.IsNull("ddFRSTStatus"))
            {
                // The FRST flag is read through DbUtil with the current database type, so the raw
                // column value is interpreted according to that database.
                dd.FrstStatus = DbUtil.GetBoolean(Db.CurrentDatabase.DbType, dr["ddFRSTStatus"]);
            }

            return dd;
        }

        /// <summary>
        /// Returns null unless all five MB reference columns are present, so a half-filled join row
        /// never produces a reference.
        /// </summary>
        private MBReference GetMBReference(DataRow dr)
        {
            MBReference reference = null;

            if (dr != null && !dr.IsNull("mbGuid") && !dr.IsNull("mbEntity") && !dr.IsNull("mbReference") && !dr.IsNull("mbAmount") && !dr.IsNull("mbCreateDate"))
            {
                reference = new MBReference(new Guid(dr["mbGuid"].ToString()), Convert.ToInt32(dr["mbEntity"]), Convert.ToInt32(dr["mbReference"]), Convert.ToDecimal(dr["mbAmount"]), Convert.ToDateTime(dr["mbCreateDate"]));
            }

            return reference;
        }

        /// <summary>
        /// Replaces the report rows with the given list; anything that is not a
        /// List&lt;BankReceipt&gt; throws InvalidCastException on the cast.
        /// </summary>
        public override void SetValues(IList values)
        {
            _values = (List<BankReceipt>)values;
        }

    }

}
