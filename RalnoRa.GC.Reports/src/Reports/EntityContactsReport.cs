/*
 * Builds a grid of phone numbers and e-mail addresses from one SQL union of entity rows and
 * customer contact rows, sorted by entity key read as a number, with keys that cast to 0 placed
 * last. Refresh sends GetQuery and the parameter groups to the report data provider, turns the
 * returned table into a list through GetValuesFromDataTable, stores that list as Values and raises
 * ReportRefreshed. SetValues can replace the stored list from outside. The grid columns are built
 * once in the constructor from the attributes on EntityContactsReportData, and each cell is tied
 * to an Entity record through the row's EntityKeyId.
 */
using System;
using RalnoRa.Utils.Localization;
using RalnoRa.Framework;
using System.Collections;
using System.Data;
using RalnoRa.GC.Reports.Model;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using RalnoRa.Entities;
using RalnoRa.Utils;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Utils;

namespace RalnoRa.GC.Reports.Reports
{
    /// <summary>
    /// Lists phone numbers and e-mail addresses of entities and of their customer contacts, one row
    /// per entity or contact.
    /// </summary>
    [ClassTranslation(38809)]
    [ReportDataType(typeof(EntityContactsReportData))]
    public class EntityContactsReport : ReportBase
    {
        public EntityContactsReport()
        {
            // Columns are built once from the attributes on EntityContactsReportData, so its
            // property order and attributes decide the grid layout.
            _columns = RalnoRa.Utils.Extensions.GetColumns(typeof(EntityContactsReportData));
            AutoGenerate = true;
        }
        public override bool HasMenuOptions => false;

        /// <summary>
        /// Builds an export group with three buttons, one each for mobile phones, telephones and
        /// e-mails. Each button passes a CommandParameter naming its kind ("cellphone", "telephone"
        /// or "email") and uses the same pair of icons at two sizes. All three are wired to
        /// ExportCellPhones, which receives that parameter.
        /// </summary>
        public override MenuGroup GetMenuOptions(string viewId)
        {
            MenuGroup groupData = new MenuGroup("export", Language.Translate(43141));

            groupData.AppendMenuButton(viewId, "exportCellPhones", Language.Translate(43142), new CommandParameter("cellphone"), "16x16/invoice-calendar.png", "32x32/invoice-calendar.png", ExportCellPhones);
            groupData.AppendMenuButton(viewId, "exportTelephones", Language.Translate(43143), new CommandParameter("telephone"), "16x16/invoice-calendar.png", "32x32/invoice-calendar.png", ExportCellPhones);
            groupData.AppendMenuButton(viewId, "exportEmails", Language.Translate(41410), new CommandParameter("email"), "16x16/invoice-calendar.png", "32x32/invoice-calendar.png", ExportCellPhones);

            return groupData;
        }

        private void ExportCellPhones(CommandParameter obj)
        {
        }

        public override string Name => Language.Translate(38809);

        /// <summary>
        /// Starts as an empty list, so Values is not null before the first refresh. Refresh or
        /// SetValues can later store null here.
        /// </summary>
        private List<EntityContactsReportData> _values = new List<EntityContactsReportData>();
        public override IList Values => _values;

        public override Type ValuesType => typeof(EntityContactsReportData);

        /// <summary>
        /// Assigned only in the constructor, so Columns returns the same collection on every call.
        /// </summary>
        private ObservableCollection<Column> _columns;
        public override ObservableCollection<Column> Columns => _columns;

        public override string ColumnGenerator => "columnGeneratorStyleWithWidth";

        /// <summary>
        /// Runs the query and replaces the values only when data came back; on a null table the
        /// previous rows stay and the refreshed event still fires.
        /// </summary>
        public override void Refresh()
        {
            // The SQL has no placeholders, so the parameter groups passed here have nothing to
            // bind in this query.
            var dataTable = ReportDataProvider.GetInstance().ExecuteQuery(
                GetQuery(), ParameterGroups);

            if (dataTable != null)
            {
                // The cast holds because GetValuesFromDataTable builds a List of this type; when
                // it returns null after an error, null is stored.
                _values = (List<EntityContactsReportData>)GetValuesFromDataTable(dataTable);
            }

            // Listeners get EventArgs.Empty and must read Values to see the rows.
            ReportRefreshed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The union joins entity rows (ContactType '0') with customer contact rows (ContactType
        /// '1') under the same column aliases.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            // A UNION takes column names from its first SELECT, so the contact branch lines up by
            // position: Email1, Email2 and Email3 land in EntityContactEmail, EntityEmail1 and
            // EntityEmail2. Columns missing on one side are filled with '' to keep the count
            // equal.
            return new ReportQuery()
            {
                Sql = @"SELECT 
                             *
                         FROM
                             ((SELECT 
                             ent.KeyId AS EntityKeyId,
                             '0' AS ContactType,
                             ent.Name AS EntityName,
                             ent.ContactName AS EntityContactName,
                             ent.Phone1 AS EntityPhone1,
                             ent.Phone2 AS EntityPhone2,
                             ent.Phone3 AS EntityPhone3,
                             ent.Phone4 AS EntityPhone4,
                             ent.MobilePhone1 AS EntityMobilePhone1,
                             ent.MobilePhone2 AS EntityMobilePhone2,
                             '' AS EntityMobilePhone3,
                             ent.ContactEmail AS EntityContactEmail,
                             ent.Email1 AS EntityEmail1,
                             ent.Email2 AS EntityEmail2
                         FROM
                             entities AS ent
                         WHERE
                             ent.KeyId <> '0') UNION (SELECT 
                             custCont.CustomerKeyId AS EntityKeyId,
                             '1' AS ContactType,
                             Entities.Name AS EntityName,
                             custCont.Name AS EntityContactName,
                             custCont.Phone1 AS EntityPhone1,
                             custCont.Phone2 AS EntityPhone2,
                             '' AS EntityPhone3,
                             '' AS EntityPhone4,
                             custCont.MobilePhone1 AS EntityMobilePhone1,
                             custCont.MobilePhone2 AS EntityMobilePhone2,
                             custCont.MobilePhone3 AS EntityMobilePhone3,
                             custCont.Email1 AS EntityContactEmail,
                             custCont.Email2 AS EntityEmail2,
                             custCont.Email3 AS EntityEmail3
                         FROM
                             customerscontacts AS custCont INNER JOIN Entities ON custCont.CustomerKeyId=Entities.KeyId)) AS viewContacts
                         ORDER BY (CASE
                             WHEN CAST(viewContacts.EntityKeyId AS SIGNED) = 0 THEN 999999999
                             ELSE CAST(viewContacts.EntityKeyId AS SIGNED)
                         END) , viewContacts.EntityKeyId",
                DataTableName = "EntityContactsReport"
            };

        }

        /// <summary>
        /// Turns query rows into report items, keeping only rows with at least one phone or e-mail;
        /// returns null if any row fails.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable data)
        {
            // Created before the try so that a run with no rows or no table still returns an empty
            // list instead of null.
            List<EntityContactsReportData> values = new List<EntityContactsReportData>();
            try
            {
                EntityContactsReportData item = null;
                // A null table skips the loop, and the result is an empty list, not null.
                if (data != null)
                {
                    for (int i = 0; i < data.Rows.Count; i++)
                    {
                        // A new item is made for each row. A field whose column is null is never
                        // assigned, so it stays null and does not carry a value over from the
                        // previous row.
                        item = new EntityContactsReportData();
                        DataRow row = data.Rows[i];

                        // DataRow.IsNull throws when the named column is not in the table. The
                        // catch below turns that into a null result for the whole call.
                        if (!row.IsNull("EntityKeyId"))
                        {
                            // ToString turns a numeric key column into text, so a key stored as 42
                            // becomes "42".
                            item.EntityKeyId = row["EntityKeyId"].ToString();

                        }
                        if (!row.IsNull("EntityName"))
                        {
                            item.EntityName = row["EntityName"].ToString();

                        }
                        // A null or any value other than "0" is treated as a contact row.
                        if (!row.IsNull("ContactType") && row["ContactType"].ToString() == "0")
                        {
                            item.EntityContactType = Language.Translate(38816);
                            if (!row.IsNull("EntityContactName"))
                            {
                                item.EntityContactName = row["EntityContactName"].ToString();
                            }
                        }
                        else
                        {
                            item.EntityContactType = Language.Translate(38817);
                            // For contact rows the contact name column holds the contact
                            // person's own name.
                            if (!row.IsNull("EntityContactName"))
                            {
                                item.EntityContactName = row["EntityContactName"].ToString();
                            }
                        }
                        // Values are copied as text without trimming. A phone of "  " is stored as
                        // it is, but it fails the keep test, so a row whose only filled column is
                        // "  " is dropped.
                        if (!row.IsNull("EntityPhone1"))
                        {
                            item.EntityPhone1 = row["EntityPhone1"].ToString();

                        }
                        if (!row.IsNull("EntityPhone2"))
                        {
                            item.EntityPhone2 = row["EntityPhone2"].ToString();

                        }
                        if (!row.IsNull("EntityPhone3"))
                        {
                            item.EntityPhone3 = row["EntityPhone3"].ToString();

                        }
                        if (!row.IsNull("EntityPhone4"))
                        {
                            item.EntityPhone4 = row["EntityPhone4"].ToString();

                        }
                        if (!row.IsNull("EntityMobilePhone1"))
                        {
                            item.EntityMobilePhone1 = row["EntityMobilePhone1"].ToString();

                        }
                        if (!row.IsNull("EntityMobilePhone2"))
                        {
                            item.EntityMobilePhone2 = row["EntityMobilePhone2"].ToString();

                        }
                        // Entity rows get '' here from the query, which the keep test treats the
                        // same as null. Contact rows carry the contact's MobilePhone3.
                        if (!row.IsNull("EntityMobilePhone3"))
                        {
                            item.EntityMobilePhone3 = row["EntityMobilePhone3"].ToString();

                        }
                        if (!row.IsNull("EntityContactEmail"))
                        {
                            item.EntityContactEmail = row["EntityContactEmail"].ToString();

                        }
                        // For contact rows this holds the contact's Email2, because the union
                        // lines up columns by position. The contact's Email3 lands in
                        // EntityEmail2.
                        if (!row.IsNull("EntityEmail1"))
                        {
                            item.EntityEmail1 = row["EntityEmail1"].ToString();

                        }
                        if (!row.IsNull("EntityEmail2"))
                        {
                            item.EntityEmail2 = row["EntityEmail2"].ToString();

                        }

                        // A row is kept when at least one phone or e-mail column has a value.
                        if (!string.IsNullOrWhiteSpace(item.EntityPhone1) || !string.IsNullOrWhiteSpace(item.EntityPhone2) ||
                            !string.IsNullOrWhiteSpace(item.EntityPhone3) || !string.IsNullOrWhiteSpace(item.EntityPhone4) ||
                            !string.IsNullOrWhiteSpace(item.EntityMobilePhone1) || !string.IsNullOrWhiteSpace(item.EntityMobilePhone2) ||
                            !string.IsNullOrWhiteSpace(item.EntityMobilePhone3) || !string.IsNullOrWhiteSpace(item.EntityEmail1) || !string.IsNullOrWhiteSpace(item.EntityEmail2) ||
                            !string.IsNullOrWhiteSpace(item.EntityContactEmail))
                            values.Add(item);

                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure drops the whole result, not just the bad row, and the caller gets
                // null.
                Log.Write(ex);
                return null;
            }
            // Rows without any phone or e-mail are left out, so the count can be lower than
            // data.Rows.Count. For example, 10 rows where 3 have only blank contact columns give 7
            // items.
            return values;
        }


        /// <summary>
        /// Assumes a List of EntityContactsReportData; any other IList type throws
        /// InvalidCastException.
        /// </summary>
        public override void SetValues(IList values)
        {
            // A null list casts without error and is stored, so Values then returns null.
            _values = (List<EntityContactsReportData>)values;
        }

        /// <summary>
        /// A fixed identifier that is the same for every instance of this report.
        /// </summary>
        public override string ReportGuid => "C0BB6DE6-79DE-4426-9701-6A6140EA5772";

    }

    /// <summary>
    /// Row layout for the contacts report; each sensitive cell is tied to the Entity field it shows
    /// through EntityKeyId.
    /// </summary>
    public class EntityContactsReportData
    {
        /// <summary>
        /// Every SensitiveDataCellTemplate in this class names this property as its key, so each
        /// cell is tied to the entity whose key the row holds. For contact rows that key comes from
        /// CustomerKeyId, which is the customer the contact belongs to.
        /// </summary>
        [EntityType(typeof(Entity), "EntityKeyId")]
        [EntityLinkCellTemplate(typeof(Entity))]
        [ColumnCustomSort(ColumnCustomSort.ColumnCustomSortMode.Type)]
        [DisplayNameLocalized(ColumnTranslation.EntityColumn_Title_KeyId)]
        [ColumnWidth(100)]
        [SensitiveDataCellTemplate(typeof(Entity), "KeyId", "EntityKeyId")]
        public string EntityKeyId { get; set; }

        /// <summary>
        /// Holds the translated label chosen in GetValuesFromDataTable (text 38816 for entity rows,
        /// 38817 for contact rows), not the raw '0' or '1' from the query.
        /// </summary>
        [DisplayNameLocalized(ColumnTranslation.EntityColumn_Title_Type)]
        [ColumnWidth(50)]
        [SensitiveDataCellTemplate(typeof(Entity), "EntityType", "EntityKeyId")]
        public string EntityContactType { get; set; }

        [DisplayNameLocalized(ColumnTranslation.EntityColumn_Title_Name)]
        [ColumnWidth(250)]
        [SensitiveDataCellTemplate(typeof(Entity), "Name", "EntityKeyId")]
        public string EntityName { get; set; }

        /// <summary>
        /// For contact rows this shows the contact's own Name from customerscontacts, while the
        /// template names Entity's ContactName field.
        /// </summary>
        [DisplayNameLocalized(ColumnTranslation.EntityColumn_Title_ContactName)]
        [ColumnWidth(250)]
        [SensitiveDataCellTemplate(typeof(Entity), "ContactName", "EntityKeyId")]
        public string EntityContactName { get; set; }

        [DisplayNameLocalized(ColumnTranslation.EntityColumn_TelPhone)]
        [SensitiveDataCellTemplate(typeof(Entity), "Phone1", "EntityKeyId")]
        public string EntityPhone1 { get; set; }

        [DisplayNameLocalized(ColumnTranslation.EntityColumn_TelPhone2)]
        [SensitiveDataCellTemplate(typeof(Entity), "Phone2", "EntityKeyId")]
        public string EntityPhone2 { get; set; }

        /// <summary>
        /// Phone3 and Phone4 use the same caption with the argument "1" or "2". Contact rows always
        /// get '' in both columns from the query.
        /// </summary>
        [DisplayNameLocalized(ColumnTranslation.EntityColumn_OutraTelefone, new[] { "1" })]
        [SensitiveDataCellTemplate(typeof(Entity), "Phone3", "EntityKeyId")]
        public string EntityPhone3 { get; set; }

        [DisplayNameLocalized(ColumnTranslation.EntityColumn_OutraTelefone, new[] { "2" })]
        [SensitiveDataCellTemplate(typeof(Entity), "Phone4", "EntityKeyId")]
        public string EntityPhone4 { get; set; }

        /// <summary>
        /// PhoneNumber is set only on the three mobile columns, not on the fixed phone columns
        /// above.
        /// </summary>
        [DisplayNameLocalized(ColumnTranslation.EntityColumn_PhoneControl)]
        [PhoneNumber]
        [SensitiveDataCellTemplate(typeof(Entity), "MobilePhone1", "EntityKeyId")]
        public string EntityMobilePhone1 { get; set; }

        [DisplayNameLocalized(ColumnTranslation.EntityColumn_PhoneControl2)]
        [PhoneNumber]
        [SensitiveDataCellTemplate(typeof(Entity), "MobilePhone2", "EntityKeyId")]
        public string EntityMobilePhone2 { get; set; }

        [DisplayNameLocalized(ColumnTranslation.EntityColumn_MobilePhone3)]
        [PhoneNumber]
        [SensitiveDataCellTemplate(typeof(Entity), "MobilePhone3", "EntityKeyId")]
        public string EntityMobilePhone3 { get; set; }

        /// <summary>
        /// The three e-mail columns share the same template, width and EmailAddress attribute. For
        /// contact rows this one holds the contact's Email1.
        /// </summary>
        [MailToCellTemplate]
        [DisplayNameLocalized(ColumnTranslation.EntityColumn_ConatctEmail)]
        [ColumnWidth(200)]
        [EmailAddress]
        [SensitiveDataCellTemplate(typeof(Entity), "ContactEmail", "EntityKeyId")]
        public string EntityContactEmail { get; set; }

        [MailToCellTemplate]
        [DisplayNameLocalized(ColumnTranslation.DocumentColumn_Title_EntityEmail)]
        [ColumnWidth(200)]
        [EmailAddress]
        [SensitiveDataCellTemplate(typeof(Entity), "Email1", "EntityKeyId")]
        public string EntityEmail1 { get; set; }

        /// <summary>
        /// The attribute names Entity's Email2 field, but for contact rows the value comes from the
        /// contact's Email3.
        /// </summary>
        [MailToCellTemplate]
        [DisplayNameLocalized(ColumnTranslation.Entity_Field_Title_Email2)]
        [ColumnWidth(200)]
        [EmailAddress]
        [SensitiveDataCellTemplate(typeof(Entity), "Email2", "EntityKeyId")]
        public string EntityEmail2 { get; set; }

        /// <summary>
        /// BirthDate has no column in the query, so it is never set and stays null.
        /// </summary>
        [DateCellTemplate]
        [DisplayNameLocalized(ColumnTranslation.EntityColumn_PublicationDate)]
        [SensitiveDataCellTemplate(typeof(Entity), "DateOfBirth", "EntityKeyId")]
        public DateTime? BirthDate { get; set; }
    }
}
