/*
 * Builds a tree-shaped report of sales document lines grouped by item group. The constructor
 * creates the filter parameters: close-date and due-date ranges, item group, terminal, payment
 * status, document type and a tax option. Refresh calls GetQuery, which turns the current
 * parameter values into SQL filter fragments, runs the query through ReportDataProvider, and hands
 * the table to GetValuesFromDataTable. That method emits one node per line and one aggregated node
 * per item group, all linked through ItemGroupId and ItemGroupIdParent with 0 as the root.
 * GetQuery fills _childs and GetValuesFromDataTable reads it, so the query must be built before
 * rows are converted whenever an item group is selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Collections.ObjectModel;
using System.Data;
using RalnoRa.Entities;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Framework;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

// ReSharper disable once CheckNamespace
namespace RalnoRa.GC.Reports.Model
{
    /// <summary>
    /// Implements ITreeView so the grid derives a parent-child tree from the ItemGroupId and
    /// ItemGroupIdParent values that GetValuesFromDataTable writes into every item of Values.
    /// </summary>
    [ClassTranslation(39385)]
    [ReportDataType(typeof(DetailSalesTreeData))]
    public class DetailSalesTreeReport: ReportBase, ITreeView
    {
        /// <summary>
        /// Holds the DetailSalesTreeData columns, followed by the extendable-object columns of
        /// SalesDocumentDetail that the constructor appends to the same collection.
        /// </summary>
        ObservableCollection<Column> _columns;

        private ReportParameter<Date> _initialDate;
        private ReportParameter<Date> _finalDate;
        private ReportParameter<Date> _initialDueDate;
        private ReportParameter<Date> _finalDueDate;

        private ReportParameterLookup<int, ItemGroupBE> _itemGroup;
        private ReportParameter<bool> _withTaxes;
        private ReportParameterList<int> _terminal;
        private ReportParameterList<int> _pendingMode;
        private ReportParameterList<int> _docs;
        private ReportParameter<bool> _useActualItemGroup;
        /// <summary>
        /// Holds the selected item group id followed by all its descendant ids. GetQuery sets it
        /// only when a group is chosen. It feeds both the SQL IN list and the in-memory filter used
        /// when useActualItemGroup is on.
        /// </summary>
        private List<int> _childs;

        /// <summary>
        /// The value -1 (used by the parameterless constructor) means no document-type restriction.
        /// Every configured document type is offered and no doctype.DocumentType filter is added.
        /// </summary>
        private readonly EDocumentType _docType;

        /// <summary>
        /// Refresh replaces this list only when the query returns a table; otherwise the previous
        /// rows stay.
        /// </summary>
        private List<DetailSalesTreeData> _values = new List<DetailSalesTreeData>();

        public override string ColumnGenerator
        {
            get { return "columnGeneratorStyleWithWidth"; }
        }

        public DetailSalesTreeReport(EDocumentType docType)
        {
            _docType = docType;

            // SetupParams reads _docType to build the document list, so _docType must be assigned
            // before this call.
            SetupParams();
            _columns = typeof(DetailSalesTreeData).GetColumns();


            typeof(SalesDocumentDetail).AppendExtendableObjectColumns(_columns, null, false);

            _name = Language.Translate(39376);

            // Only these three document types get a suffix; any other value, including -1, keeps
            // the base name.
            if (_docType == EDocumentType.DocSaleInvoice)
                _name += " - " + Language.Translate(38903);
            else if (_docType == EDocumentType.DocPurchaseInvoice)
                _name += " - " + Language.Translate(38904);
            else if (_docType == EDocumentType.DocMovementStock)
                _name += " - " + Language.Translate(38905);
        }

        /// <summary>
        /// -1 is not a named document type here. Through the checks on (int)_docType == -1, it
        /// makes the report cover all document types.
        /// </summary>
        public DetailSalesTreeReport()
            : this((EDocumentType)(-1))
        {
        }

        /// <summary>
        /// Adds the parameter groups in display order. The last group is added empty and filled at
        /// the end through ParameterGroups[Count - 1], so no group may be added after it.
        /// </summary>
        void SetupParams()
        {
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

            var datesGroup = new ReportParameterGroup(Language.Translate(32972));

            datesGroup.Parameters = new List<ReportParameter>(2)
                {
                    _initialDate,
                    _finalDate
                };

            ParameterGroups.Add(datesGroup);

            _initialDueDate = new ReportParameter<Date>()
            {
                Name = "InitialDueDate",
                Description = Language.Translate(39495),
                Caption = Language.Translate(39496),
                ParamHolder = "@initialDueDate",
                Value = Date.Today,
                Dynamic = false
            };

            _finalDueDate = new ReportParameter<Date>()
            {
                Name = "FinalDueDate",
                Description = Language.Translate(39497),
                Caption = Language.Translate(39498),
                ParamHolder = "@finalDueDate",
                Value = Date.Today.AddMonths(1),
                Dynamic = false
            };

            var dueDatesGroup = new ReportParameterGroup(Language.Translate(39499));

            dueDatesGroup.Parameters = new List<ReportParameter>(2)
                {
                    _initialDueDate,
                    _finalDueDate
                };

            ParameterGroups.Add(dueDatesGroup);

            _itemGroup = new ReportParameterLookup<int, ItemGroupBE>
            {
                Name = "ItemGroup",
                Caption = $"{Language.Translate(39377)} ",
                Value = 0,
                ParamHolder = "@itemGroup",
                Dynamic = false
            };

            // When true, GetQuery adds no item-group SQL filter. GetValuesFromDataTable then takes
            // each line's group from the item's current group in GlobalDictionaryItems and drops
            // lines outside _childs.
            _useActualItemGroup = new ReportParameter<bool>
            {
                Name = "useActualItemGroup",
                Description = Language.Translate(40072),
                Caption = Language.Translate(40072),
                ParamHolder = "@useActualItemGroup",
                CaptionWidth = 200,
                Value = false,
                Dynamic = false
            };

            var itemGroupGroup = new ReportParameterGroup(Language.Translate(39386));

            itemGroupGroup.Parameters = new List<ReportParameter>(2)
            {
                _itemGroup,
                _useActualItemGroup
            };

            ParameterGroups.Add(itemGroupGroup);

            _terminal = new ReportParameterList<int>()
            {
                Name = "terminals",
                Description = "",
                Caption = Language.Translate(32998),
                ParamHolder = "@terminals",
                Value = 0,
                Dynamic = false,
                ValueList = populateTerminal()
            };

            var paymentStatusGroup = new ReportParameterGroup("paymentStatus");
            // Key 0 adds no filter, 1 keeps only documents whose header dueValue is nonzero, and 2
            // keeps only those whose dueValue is zero.
            _pendingMode = new ReportParameterList<int>
            {
                Name = "pendingMode",
                Caption = Language.Translate(39500),
                Value = 0,
                ValueList = new List<KeyValuePair<int, string>>
                    {
                        new KeyValuePair<int, string>(0, Language.Translate(32862)),
                        new KeyValuePair<int, string>(1, Language.Translate(39501)),
                        new KeyValuePair<int, string>(2, Language.Translate(39502))
                    }
            };

            paymentStatusGroup.Parameters = new List<ReportParameter>(2)
            {
                _terminal,
                _pendingMode
            };

            ParameterGroups.Add(paymentStatusGroup);

            // This group gets its parameters at the end of SetupParams, once the document list is
            // complete.
            ParameterGroups.Add(new ReportParameterGroup(Language.Translate(33070)));

            var reportParameterList2 = new List<ReportParameter>(1);

            _docs = new ReportParameterList<int>();

            _docs.Caption = Language.Translate(33071);
            // Key 0 means any document type. Key -1, added only for sale and purchase invoices,
            // makes GetQuery filter by invoice-type codes. The remaining keys are configured
            // document type ids, which GetQuery matches exactly.
            _docs.ValueList.Add(new KeyValuePair<int, string>(0, Language.Translate(33070)));
            _docs.ParamHolder = "@docType";

            if (_docType == EDocumentType.DocSaleInvoice || _docType == EDocumentType.DocPurchaseInvoice)
            {
                _docs.ValueList.Add(new KeyValuePair<int, string>(-1, Language.Translate(37812)));
            }

            foreach (XConfigDocumentsTypesBE item in GlobalVars.GlobalListXConfigDocumentsTypes)
            {
                // A configured type is listed when its DocumentType equals this report's type, or
                // always when the report type is -1.
                if (item.DocumentType == (int) _docType || (int) _docType == -1)
                {
                    _docs.ValueList.Add(new KeyValuePair<int, string>(item.Id, item.Description));
                }
            }

            _docs.Value = 0;
            reportParameterList2.Add(_docs);

            _withTaxes = new ReportParameter<bool>()
            {
                Name = "withTaxesOption",
                Description = Language.Translate(39378),
                Caption = Language.Translate(39378),
                ParamHolder = "@withTaxes",
                CaptionWidth = 200,
                Value = false,
                Dynamic = false,
            };

            reportParameterList2.Add(_withTaxes);
            ParameterGroups[ParameterGroups.Count - 1].Parameters = reportParameterList2;
        }

        /// <summary>
        /// Builds the terminal choices: key 0 first, then one entry per known terminal labelled as
        /// id and description. For example, terminal 3 described as Bar shows as "3 [Bar]".
        /// </summary>
        public List<KeyValuePair<int, string>> populateTerminal()
        {
            List<KeyValuePair<int, string>> terminalList = new List<KeyValuePair<int, string>>();
            terminalList.Add(new KeyValuePair<int, string>(0, Language.Translate(39379)));
            foreach (TerminalIdentification terminal in GlobalVars.GlobalListTerminals)
            {
                terminalList.Add(new KeyValuePair<int, string>(terminal.Id, terminal.Id.ToString() + " [" + terminal.Description + "]"));
            }
            return terminalList;
        }

        private string _name = String.Empty;
        public override string Name
        {
            get { return _name; }
        }

        public override IList Values
        {
            get { return _values; }
        }

        /// <summary>
        /// Only the close-date parameters get an explicit yyyy-MM-dd ParamValue here. The
        /// ReportRefreshed event fires whether or not the query returned a table.
        /// </summary>
        public override void Refresh()
        {
            _initialDate.ParamValue = _initialDate.Value.ToString("yyyy-MM-dd");
            _finalDate.ParamValue = _finalDate.Value.ToString("yyyy-MM-dd");

            // GetQuery runs before GetValuesFromDataTable, which this order needs because GetQuery
            // sets _childs.
            var dataTable = ReportDataProvider.GetInstance().ExecuteQuery(this.GetQuery(), this.ParameterGroups);

            if (dataTable != null)
            {
                _values = (List<DetailSalesTreeData>)GetValuesFromDataTable(dataTable);
            }

            if (ReportRefreshed != null)
                ReportRefreshed(this, EventArgs.Empty);
        }

        public override Type ValuesType => typeof(DetailSalesTreeData);

        public override ReportQuery GetQuery()
        {
            string documentTypeFilter = "";
            string itemGroupFilter = "";
            string terminalFilter = "";
            string cashierFlow = string.Empty;
            // With the defaults, rows whose CashierFlow is 2 get a leading minus and all other
            // rows keep their sign. For purchase invoices this swaps, so the other rows are
            // negated instead.
            string cashierFlowExpression = "-";
            string resaleFilter = string.Empty;
            string pendingFilter = string.Empty;

            // Selecting -1 restricts to the sale or purchase invoice-type codes. For other report
            // types no filter is added, because -1 is not offered then. Selecting 0 adds no
            // filter, and any other value binds DocumentTypeId to @docType.
            if (_docs.Value == -1)
            {
                if (_docType == EDocumentType.DocSaleInvoice)
                {
                    documentTypeFilter = " and doctype.InvoiceType IN ('FT','FS','VD','FR','NC','ND')";
                }
                else if (_docType == EDocumentType.DocPurchaseInvoice)
                {
                    documentTypeFilter = " and doctype.InvoiceType IN ('FTF','FSF','VDF','FRF','NCF','NDF')";
                }
            }
            else if (_docs.Value != 0)
            {
                documentTypeFilter = " and DocBody.DocumentTypeId = " + _docs.ParamHolder + " ";
            }
            if (!_itemGroup.ParamValue.Equals("0"))
            {
                // _childs always holds at least the selected id, so the IN list below always gets
                // its closing parenthesis.
                _childs = GetChildsFamiliesIds(_itemGroup.Value);

                if (!_useActualItemGroup.Value)
                {
                    // Example: group 5 has children 7 and 9, and 7 has child 8. _childs is then
                    // [5, 7, 8, 9] and the fragment becomes " and DocBody.ItemGroupId
                    // IN(5,7,8,9)".
                    itemGroupFilter = " and DocBody.ItemGroupId IN(";
                    for (int i = 0; i < _childs.Count; i++)
                    {
                        int id = _childs[i];
                        if (i == _childs.Count - 1)
                        {
                            itemGroupFilter += id.ToString() + ")";
                        }
                        else
                        {
                            itemGroupFilter += id.ToString() + ",";
                        }
                    }
                }
            }

            if (!_terminal.ParamValue.Equals("0"))
            {
                terminalFilter = " and DocBody.Terminal = " + _terminal.ParamHolder + " ";
            }

            if (_pendingMode.Value == 1)
            {
                pendingFilter = " and header.dueValue<>0 ";
            }
            else if (_pendingMode.Value == 2)
            {
                pendingFilter = " and header.dueValue=0 ";
            }

            if ((int)_docType != -1)
            {
                // A concrete report type limits rows to documents of that type. The sign handling
                // for purchase invoices is described at cashierFlowExpression.
                resaleFilter = " and doctype.DocumentType = " + (int)_docType + " ";

                if (_docType == EDocumentType.DocPurchaseInvoice)
                {
                    cashierFlow = "-";
                    cashierFlowExpression = "";
                }
            }

            var query = new ReportQuery();

            // The inner joins drop lines whose item, header or document type row is missing. The
            // left join keeps lines whose item group has no ItemsGroups row, with a null parent
            // and description.
            query.Sql = @"select
                    	    DocBody.DocumentGuid as DocumentGuid,
                    	    DocBody.Guid,
                    	    Doctype.KeyId as DocumentTypeKeyId,
                    	    DocType.Description as DocumentTypeDescription,
                    	    DocBody.SerieId,
                    	    DocBody.Number,
                    	    DocBody.Terminal,
                    	    DocBody.SaleZoneAreaObjectId,
                    	    DocBody.CloseDate,
                            Header.DueDate,
                    	    DocBody.ItemKeyId,
                    	    Items.Description as ItemDescription,
                    	    DocBody.ItemGroupId,
                            ItemsGroups.IdParent as ItemGroupIdParent,
                    	    ItemsGroups.Description as ItemGroupDescription,
                    	    CASE
                    	    	WHEN Doctype.CashierFlow = 2 THEN " + cashierFlowExpression + @"round(DocBody.Quantity, 3)
                    	    	ELSE " + cashierFlow + @"round(DocBody.Quantity, 3)
                    	    END as Quantity,
                    	    CASE
                    	        WHEN doctype.CashierFlow = 2 THEN " + cashierFlowExpression + @"DocBody.TotalNetAmount
                    	        ELSE " + cashierFlow + @"DocBody.TotalNetAmount
                    	    END as TotalNetAmount,
                    	    CASE
                    	        WHEN doctype.CashierFlow = 2 THEN " + cashierFlowExpression + @"DocBody.TotalAmount
                    	        ELSE " + cashierFlow + @"DocBody.TotalAmount
                    	    END as TotalAmount,
                    	    DocBody.DocumentTypeId,
                            Header.DueValue
                        from 
                        	 documentsbodys as DocBody 
                                inner join 
                             items on DocBody.ItemKeyId = items.KeyId
                                inner join
                             documentsHeaders as Header on DocBody.DocumentGuid=Header.Guid
                        		inner join
                        	xconfigdocumentstypes as Doctype on Doctype.Id = DocBody.DocumentTypeId
                        		left join
                        	ItemsGroups on ItemsGroups.Id = DocBody.ItemGroupId
                        " + ReportQuery.WHERE_CLAUSE + @"
					    order by DocBody.CloseDate desc;";

            // The lower close-date bound compares the raw CloseDate, while the upper bound
            // compares date(CloseDate), so every line of the final day is included. The due-date
            // bounds work the same way. Lines of item type 12 are always excluded.
            query.WhereClause = "where\r\n                        \t " +
                                "       DocBody.CloseDate >= date(" + _initialDate.ParamHolder +
                                ") and date(DocBody.CloseDate) <= date(" + _finalDate.ParamHolder +
                                ") and Header.DueDate >= date(" + _initialDueDate.ParamHolder +
                                ") and date(Header.DueDate) <= date(" + _finalDueDate.ParamHolder + ") "
                                + terminalFilter + itemGroupFilter + documentTypeFilter + resaleFilter + pendingFilter +
                                " and DocBody.ItemType <> 12 ";

            query.DataTableName = "DetailSalesReport";

            return query;
        }

        /// <summary>
        /// Recurses through GlobalListItemGroups by IdParent. It returns the given id first, then
        /// each child's subtree in list order.
        /// </summary>
        private List<int> GetChildsFamiliesIds(int id)
        {
            List<int> lstIdsFamilies = new List<int>() { id };
            foreach (ItemGroupBE itemGroup in GlobalVars.GlobalListItemGroups.Where(x => x.IdParent == id))
            {
                lstIdsFamilies.AddRange(GetChildsFamiliesIds(itemGroup.Id));
            }
            return lstIdsFamilies;
        }

        public override ObservableCollection<Column> Columns
        {
            get { return _columns; }
        }

        /// <summary>
        /// Turns each row into a line node and builds aggregated item-group nodes in dicFamilies.
        /// Each line is then re-keyed under its group, group nodes are appended after all lines,
        /// and percentages are computed. An exception ends the loop early and returns whatever has
        /// been collected so far.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable data)
        {
            // Multiplier that turns a negative unit price positive for lines with negative
            // quantity.
            int reverseId = -1;

            List<DetailSalesTreeData> salesDocuments = new List<DetailSalesTreeData>();

            Dictionary<int, DetailSalesTreeData> dicFamilies = new Dictionary<int, DetailSalesTreeData>();

            try
            {
                DetailSalesTreeData document;
                // Gives each line a unique negative key (-1, -2, -3, and so on) to use as its
                // ItemGroupId in the tree.
                int idSubg = -1;
                for (int i = 0; i < data.Rows.Count; i++)
                {
                    int salesDocumentType = -1;

                    if (data == null)
                        continue;

                    var row = data.Rows[i];

                    document = new DetailSalesTreeData();

                    if (!row.IsNull("DocumentGuid"))
                        document.DocumentGuid = row.Field<string>("DocumentGuid");

                    if (!row.IsNull("Guid"))
                        document.Guid = row.Field<string>("Guid");

                    if (!row.IsNull("DocumentTypeKeyId"))
                        document.TypeKeyId = row["DocumentTypeKeyId"].ToString();

                    if (!row.IsNull("SerieId"))
                        document.Series = Convert.ToInt32(row["SerieId"]);

                    if (!row.IsNull("Number"))
                        document.Number = Convert.ToInt32(row["Number"]);

                    if (!row.IsNull("Terminal"))
                        document.Terminal = Convert.ToInt32(row["Terminal"]);

                    if (!row.IsNull("CloseDate"))
                        document.CloseDate = Convert.ToDateTime(row["CloseDate"]);

                    if (!row.IsNull("DueDate"))
                        document.DueDate = Convert.ToDateTime(row["DueDate"]);

                    if (!row.IsNull("ItemKeyId"))
                        document.ItemKeyId = row["ItemKeyId"].ToString();

                    if (!row.IsNull("ItemDescription"))
                        document.ItemDescription = row["ItemDescription"].ToString();
                    // Takes the group from the item's current definition instead of the group
                    // stored on the document line. A group was selected but not applied in SQL, so
                    // lines outside _childs are skipped here.
                    if (_useActualItemGroup.Value &&
                        !String.IsNullOrEmpty(document.ItemKeyId) &&
                        GlobalVars.GlobalDictionaryItems.ContainsKey(document.ItemKeyId))
                    {
                        document.ItemGroupId = GlobalVars.GlobalDictionaryItems[document.ItemKeyId].ItemGroup.Id;
                        document.ItemGroupIdParent = GlobalVars.GlobalDictionaryItems[document.ItemKeyId].ItemGroup.IdParent;
                        document.ItemGroupDescription = GlobalVars.GlobalDictionaryItems[document.ItemKeyId].ItemGroup.Description;

                        if (!_itemGroup.ParamValue.Equals("0") && _childs.IndexOf(document.ItemGroupId) == -1)
                            continue;
                    }
                    else
                    {
                        if (!row.IsNull("ItemGroupId"))
                            document.ItemGroupId = Convert.ToInt32(row["ItemGroupId"]);

                        if (!row.IsNull("ItemGroupIdParent"))
                            document.ItemGroupIdParent = Convert.ToInt32(row["ItemGroupIdParent"]);

                        if (!row.IsNull("ItemGroupDescription"))
                            document.ItemGroupDescription = row["ItemGroupDescription"].ToString();
                    }


                    if (!row.IsNull("Quantity"))
                        document.Quantity = Convert.ToDecimal(row["Quantity"]);

                    // With the tax option on, the tax-inclusive TotalAmount is used; otherwise
                    // TotalNetAmount. Either way the value lands in TotalAmount, which all
                    // aggregates and percentages use.
                    if (_withTaxes.Value)
                    {
                        if (!row.IsNull("TotalAmount"))
                            document.TotalAmount = Convert.ToDecimal(row["TotalAmount"]);
                    }
                    else
                    {
                        if (!row.IsNull("TotalNetAmount"))
                            document.TotalAmount = Convert.ToDecimal(row["TotalNetAmount"]);
                    }

                    // For a positive quantity the unit price is total divided by quantity. For a
                    // negative quantity it uses the absolute quantity and flips a negative result.
                    // For example, quantity -2 and total -10 give -10 / 2 = -5, which becomes 5. A
                    // zero quantity leaves UnitPrice unset.
                    if (document.Quantity > 0)
                    {
                        document.UnitPrice = document.TotalAmount / document.Quantity;
                    }
                    else if (document.Quantity < 0)
                    {
                        decimal quantity = document.Quantity * -1;
                        document.UnitPrice = document.TotalAmount / quantity;
                        if (document.UnitPrice < 0)
                            document.UnitPrice = document.UnitPrice * reverseId;
                    }

                    if (!row.IsNull("DocumentTypeId"))
                        salesDocumentType = row.Field<int>("DocumentTypeId");

                    // A short document name is built only when the type, series and number are all
                    // present and positive.
                    if (salesDocumentType != -1 && document.Series > 0 && document.Number > 0)
                        document.DocShortName = new DocumentIdentifier(salesDocumentType, document.Series, document.Number).ToString();

                    if (!row.IsNull("DueValue"))
                    {
                        decimal dueValue = row.Field<decimal>("DueValue");
                        // A line counts as pending when its header still has a nonzero DueValue.
                        document.IsPending = (dueValue != 0);
                    }

                    ItemGroupBE auxItemGroup = null;
                    DetailSalesTreeData family = new DetailSalesTreeData();
                    // On the first line of a group, a node is created for that group with the
                    // line's amounts. Then, if the line's parent group has no node yet, the loop
                    // walks upward creating ancestor nodes seeded with the same amounts. It stops
                    // at a node whose ItemGroupIdParent is 0.
                    if (!dicFamilies.ContainsKey(document.ItemGroupId))
                    {
                        auxItemGroup = GlobalVars.GlobalListItemGroups.FirstOrDefault(x => x.Id == document.ItemGroupId);
                        if (auxItemGroup != null && !dicFamilies.ContainsKey(auxItemGroup.Id))
                        {
                            family.IsFamily = true;
                            family.ItemGroupId = auxItemGroup.Id;
                            family.ItemGroupIdParent = auxItemGroup.IdParent;
                            family.ItemGroupDescription = auxItemGroup.Description;
                            family.Quantity = document.Quantity;
                            family.TotalAmount = document.TotalAmount;
                            dicFamilies.Add(family.ItemGroupId, family);
                        }
                        if (!dicFamilies.ContainsKey(document.ItemGroupIdParent))
                        {
                            do
                            {
                                // The first lookup uses the parent of the node just created. If no
                                // node was created, family is blank and its parent is 0.
                                auxItemGroup = GlobalVars.GlobalListItemGroups.FirstOrDefault(x => x.Id == family.ItemGroupIdParent);
                                family = new DetailSalesTreeData();
                                if (auxItemGroup != null && !dicFamilies.ContainsKey(auxItemGroup.Id))
                                {
                                    family.IsFamily = true;
                                    family.ItemGroupId = auxItemGroup.Id;
                                    family.ItemGroupIdParent = auxItemGroup.IdParent;
                                    family.ItemGroupDescription = auxItemGroup.Description;
                                    family.Quantity = document.Quantity;
                                    family.TotalAmount = document.TotalAmount;
                                    dicFamilies.Add(family.ItemGroupId, family);
                                }
                                else if (!dicFamilies.ContainsKey(document.ItemGroupIdParent) && document.ItemGroupIdParent != 0)
                                {
                                    family.IsFamily = true;
                                    family.ItemGroupId = document.ItemGroupIdParent;
                                    family.ItemGroupIdParent = 0;
                                    family.ItemGroupDescription = Language.Translate(39380);
                                    family.Quantity = document.Quantity;
                                    family.TotalAmount = document.TotalAmount;
                                    dicFamilies.Add(family.ItemGroupId, family);
                                }
                                else if (auxItemGroup != null)
                                {
                                    dicFamilies[auxItemGroup.Id].Quantity += document.Quantity;
                                    dicFamilies[auxItemGroup.Id].TotalAmount += document.TotalAmount;
                                }
                            }
                            while (family.ItemGroupIdParent != 0);
                        }
                        else
                        {
                            // The parent group already has a node, so the amounts are pushed up
                            // through the existing chain.
                            CalcParentsItemGroup(dicFamilies, document);
                        }
                    }
                    else
                    {
                        // The group node exists, so the amounts are added to it and then to every
                        // ancestor node reachable through dicFamilies.
                        dicFamilies[document.ItemGroupId].Quantity += document.Quantity;
                        dicFamilies[document.ItemGroupId].TotalAmount += document.TotalAmount;
                        CalcParentsItemGroup(dicFamilies, document);
                    }

                    // Re-keys the line as a tree leaf: its parent becomes its item group node and
                    // its own key the unique negative id. The description is cleared.
                    document.ItemGroupIdParent = document.ItemGroupId;
                    document.ItemGroupId = idSubg;
                    document.ItemGroupDescription = "";
                    idSubg--;
                    salesDocuments.Add(document);
                }

                // Group nodes are appended after all lines. Each node with a nonzero parent gets
                // its share of the parent's TotalAmount: a line of 20 under a group of 80 gets 25.
                // Root nodes share the sum of all roots: roots of 300 and 100 get 75 and 25. A
                // single root gets 100.
                if (dicFamilies.Count > 0)
                {
                    List<DetailSalesTreeData> lstFamilies = dicFamilies.Select(kvp => kvp.Value).ToList();
                    if (lstFamilies != null && lstFamilies.Count > 0)
                        salesDocuments.AddRange(lstFamilies);

                    decimal total = 0;
                    List<DetailSalesTreeData> lstFatherFamilies = new List<DetailSalesTreeData>();
                    foreach (DetailSalesTreeData doc in salesDocuments)
                    {
                        if (doc.ItemGroupIdParent != 0)
                            doc.Percentage = doc.TotalAmount / dicFamilies[doc.ItemGroupIdParent].TotalAmount * 100;
                        else if (doc.ItemGroupIdParent == 0)
                        {
                            total += doc.TotalAmount;
                            lstFatherFamilies.Add(doc);
                        }
                    }
                    if (lstFatherFamilies.Count > 1)
                    {
                        foreach (DetailSalesTreeData doc in lstFatherFamilies)
                        {
                            doc.Percentage = doc.TotalAmount / total * 100;
                        }
                    }
                    else if (lstFatherFamilies.Count == 1)
                    {
                        lstFatherFamilies[0].Percentage = 100;
                    }

                }
            }
            catch (Exception)
            { }

            return salesDocuments;
        }

        /// <summary>
        /// Starts at the node of the line's group and climbs through ItemGroupIdParent. It adds the
        /// line's quantity and amount to each ancestor found in dicFamilies. The starting node
        /// itself is not changed, and the climb stops at parent 0 or at the first ancestor without
        /// a node.
        /// </summary>
        void CalcParentsItemGroup(Dictionary<int, DetailSalesTreeData> dicFamilies, DetailSalesTreeData document)
        {
            bool firstLoop = true;
            DetailSalesTreeData itemGroup = dicFamilies[document.ItemGroupId];
            do
            {
                if (dicFamilies.ContainsKey(itemGroup.ItemGroupIdParent) && itemGroup.ItemGroupIdParent != 0)
                {
                    itemGroup = dicFamilies[itemGroup.ItemGroupIdParent];
                    itemGroup.Quantity += document.Quantity;
                    itemGroup.TotalAmount += document.TotalAmount;
                }
                else
                {
                    firstLoop = false;
                }
            }
            while (firstLoop);
        }

        /// <summary>
        /// The cast requires the list to be a List&lt;DetailSalesTreeData&gt;, the same type
        /// GetValuesFromDataTable returns.
        /// </summary>
        public override void SetValues(IList values)
        {
            _values = (List<DetailSalesTreeData>)values;
        }

        /// <summary>
        /// The enum name keeps each document-type variant distinct. The -1 variant yields "-1",
        /// because the value has no named member.
        /// </summary>
        public override string Id
        {
            get { return _docType.ToString(); }
        }

        public override string ReportGuid
        {
            get
            {
                return "8D5D5A24-D81C-4120-9E63-DA45C274113E";
            }
        }

        public bool AllowTreeViewSearch => true;
        /// <summary>
        /// These names match the re-keying in GetValuesFromDataTable: lines carry negative keys
        /// under their group, and groups chain to their parents up to 0.
        /// </summary>
        public string KeyFieldName => "ItemGroupId";
        public string ParentFieldName => "ItemGroupIdParent";
        public TreeDerivationMode DerivationMode => TreeDerivationMode.ParentChild;
    }
}
