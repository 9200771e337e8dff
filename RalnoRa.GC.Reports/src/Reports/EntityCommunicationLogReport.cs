/*
 * Lists the entity communication log entries whose send date falls in a chosen range, optionally
 * narrowed to one customer. The constructor builds two parameter groups: a date range that
 * defaults to the last seven days through today, and a customer lookup. The customer lookup is
 * kept in a field so GetQuery can check whether it was filled. GetQuery builds SQL whose
 * placeholders match each parameter's ParamHolder. GetValuesFromDataTable turns each returned row
 * into an EntityCommunicationLogData, and SetValues stores the result that Values exposes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using EntityCommunicationType = RalnoRa.Utils.EntityComunicationType;

namespace RalnoRa.GC.Reports.Reports
{
    [ClassTranslation(47198)]
    [ReportDataType(typeof(EntityCommunicationLogData))]
    public class EntityCommunicationLogReport : ReportBase
    {
        /// <summary>
        /// Kept as a field, unlike the date parameters, because GetQuery reads its Value to decide
        /// whether to add the customer filter.
        /// </summary>
        private readonly ReportParameterLookup<string, Entities.Entity> _customerParameter;

        public override string Name => Language.Translate(47198);

        public override IList Values => _values;

        public override Type ValuesType => typeof(EntityCommunicationLogData);

        /// <summary>
        /// Starts empty, so Values returns an empty list until SetValues replaces it.
        /// </summary>
        private List<EntityCommunicationLogData> _values = new List<EntityCommunicationLogData>();

        public EntityCommunicationLogReport()
        {
            // Value starts as "", so by default GetQuery adds no customer filter.
            _customerParameter = new ReportParameterLookup<string, Entities.Entity>
            {
                Name = "Customer",
                Caption = Language.Translate(33019),
                Value = "",
                ParamHolder = "@customerKeyId",
                Dynamic = false
            };

            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(32972))
            {
                Parameters = new List<ReportParameter>(2)
                {
                    new ReportParameter<Date>
                    {
                        Name = "InitialDate",
                        Description = Language.Translate(32989),
                        Caption = Language.Translate(32970),
                        CaptionWidth = 65,
                        Value = DateTime.Now.AddDays(-7).Date,
                        ParamHolder = "@initialDate",
                        Dynamic = false,
                        ShowOnWidget = true
                    },
                    new ReportParameter<Date>
                    {
                        Name = "EndDate",
                        Description = Language.Translate(32990),
                        Caption = Language.Translate(32971),
                        CaptionWidth = 65,
                        Value = DateTime.Now.Date,
                        ParamHolder = "@finalDate",
                        Dynamic = false,
                        ShowOnWidget = true
                    }
                }
            });

            ParameterGroups.Add(new ReportParameterGroup
            {
                Parameters = new List<ReportParameter>(1)
                {
                    _customerParameter
                }
            });
        }

        public override ReportQuery GetQuery()
        {
            var query = new ReportQuery
            {
                Sql = "SELECT * FROM EntityComunicationLog WHERE date(SendDate) BETWEEN @initialDate AND @finalDate"
                
            };

            // An empty or whitespace-only value counts as unset, so the filter is skipped and
            // entries for every customer are returned.
            if (!string.IsNullOrWhiteSpace(_customerParameter.Value))
            {
                // The placeholder matches the lookup's ParamHolder and only appears in the SQL
                // when a customer was chosen.
                query.Sql += " AND KeyId = @customerKeyId";
            }

            return query;
        }

        public override IList GetValuesFromDataTable(DataTable data)
        {
            var list = new List<EntityCommunicationLogData>();

            // One item per row, kept in the order the query returned them.
            foreach (DataRow row in data.Rows)
            {
                list.Add(new EntityCommunicationLogData
                {
                    KeyId = row.GetValueOrFallback<string>("KeyId"),
                    CommunicationDescriptor = ParseCommunicationDescription(row.GetValueOrFallback<string>("ComunicationDescriptor")),
                    SendDate = row.GetValueOrFallback("SendDate", DateTime.MinValue),
                    CommunicationType = (EntityCommunicationType)row.GetValueOrFallback("ComunicationType", 0),
                    Subject = row.GetValueOrFallback<string>("Subject"),
                    SentTo = row.GetValueOrFallback<string>("SendedTo")
                });
            }

            return list;
        }
        public override void SetValues(IList values)
        {
            // A list of the exact type is stored as given, so the caller and the report share the
            // same instance.
            if (values is List<EntityCommunicationLogData> logData)
            {
                _values = logData;
                return;
            }

            // A null argument leaves the previous values in place; any other list is copied
            // through Cast, which throws if an item is not an EntityCommunicationLogData.
            if (values != null)
            {
                _values = values.Cast<EntityCommunicationLogData>().ToList();
            }
        }

        private string ParseCommunicationDescription(string communicationDescriptor)
        {
            // Called with the column value, which is null when the column is null or missing; a
            // null descriptor is shown as it is.
            if (communicationDescriptor == null)
            {
                return null;
            }

            // Checked in order and matched by prefix, so any suffix after a known name still maps
            // to that name's fixed label.
            if (communicationDescriptor.StartsWith("CheckingAccountDocument"))
            {
                return "Documento Conta Corrente";
            }

            if (communicationDescriptor.StartsWith("SalesDocument"))
            {
                return "Documento Venda";
            }

            if (communicationDescriptor.StartsWith("AgentMonthResumeReport"))
            {
                return "Resumo Mensal de Parceiro";
            }

            if (communicationDescriptor.StartsWith("CommunityBlockWarningNotification"))
            {
                return "Aviso de Pre-Bloqueio";
            }

            if (communicationDescriptor.StartsWith("CommunityBlockNotification"))
            {
                return "Aviso de Bloqueio";
            }

            // Descriptors with no known prefix are shown unchanged.
            return communicationDescriptor;
        }
    }
}
