/*
 * Shows customer covenant agreements as a filterable report and lets the user activate or
 * inactivate the selected one. The constructor builds the columns, the day-name map and the filter
 * parameters. Refresh runs GetQuery, whose filter comes from GetWhere, then turns the rows into
 * _values through GetValuesFromDataTable. Setting SelectedItem drives CanExecute and the two
 * visibility properties. ActivateCovenantAgreement saves the new state through the provider, may
 * use GetNewNextDate to move NextDate first, and then raises RefreshDataRequest. _selectedItem and
 * _dailyTypes are the state these methods share.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.Linq;
using RalnoRa.Data;
using RalnoRa.Data.Providers;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.GC.Reports.Utils;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Reports
{
    /// <summary>
    /// Customer Covenants Agreement.
    /// </summary>
    [ClassTranslation(38343)]
    [ReportDataType(typeof(CovenantsAgreementReportData))]
    public class CovenantsAgreementReport : ReportBase
    {
        #region Members
        /// <summary>
        /// Grid columns built once in the constructor from CovenantsAgreementReportData, plus any
        /// extra-field columns; Columns returns this same collection.
        /// </summary>
        private ObservableCollection<Column> _columns;

        /// <summary>
        /// Next-date filter: 0 applies no filter and 1 to 5 select the ranges built in GetWhere.
        /// </summary>
        private ReportParameterList<int> _nextProcessDate;
        /// <summary>
        /// When true, GetValuesFromDataTable also loads extra fields into every mapped row; the
        /// user only sees this option when extra tables exist for CovenantsAgreement.
        /// </summary>
        private ReportParameter<bool> _includeExtraFields;

        /// <summary>
        /// Rows currently shown; Refresh and SetValues replace the whole list, while the menu
        /// commands change NextDate and Inactive on the selected row in place.
        /// </summary>
        List<CovenantsAgreementReportData> _values = new List<CovenantsAgreementReportData>();
        
        /// <summary>
        /// Menu buttons created by GetMenuOptions; both call ActivateCovenantAgreement and differ
        /// only by their command action.
        /// </summary>
        MenuButton _activate;
        MenuButton _inactivate;
        /// <summary>
        /// Row the menu commands act on; it is set through SelectedItem, which also refreshes the
        /// visibility bindings.
        /// </summary>
        CovenantsAgreementReportData _selectedItem;

        /// <summary>
        /// Maps each DailyType value to its display name, so a daily periodicity bit mask can be
        /// shown as day names.
        /// </summary>
        private Dictionary<int, string> _dailyTypes = new Dictionary<int, string>();
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public CovenantsAgreementReport()
        {
            //Estes valores tem que ser do mesmo package da classe
            EnumTypeConverter enumCnv = new EnumTypeConverter(typeof(DailyType));
            // Filled before any row is mapped, because GetValuesFromDataTable reads it to
            // translate the daily mask.
            foreach (var item in typeof(DailyType).GetEnumValues())
            {
                _dailyTypes.Add((int)item, enumCnv.GetDisplayName(item));
            }

            // Columns come from the data class's attributes; extra-field columns for the
            // CovenantsAgreement type are then appended to the same collection.
            _columns = typeof(CovenantsAgreementReportData).GetColumns();

            //Se existir campos extra apresentá-los na lista
            typeof(CovenantsAgreement).AppendExtendableObjectColumns(_columns, null);
            //Esta coluna está de forma diferente devido a poder retornar os documentos sem setie (serie=0)
            Column colData = _columns.FirstOrDefault(x => x.FieldName == "DocumentSerie");
            if (colData != null)
            {
                // The series list is a copy of the global series with one added entry of Id 0, so
                // a row whose series is 0 still has a matching entry with a description.
                colData.CellTemplateAttribute = new CustomListCellTemplateAttribute(new ListCellTemplateAttributeParameters<XConfigDocumentsSeriesBE>(new List<XConfigDocumentsSeriesBE>(GlobalVars.GlobalListXConfigDocumentsSeries) { new XConfigDocumentsSeriesBE() { Id = 0, Description = Language.Translate(32540) } }, false));
            }

            //Inicialização das variáveis do filtro
            _nextProcessDate = new ReportParameterList<int>() { Name = "NextProcessDateInterval", Caption = Language.Translate(33312), CaptionWidth = 135, ValueList = new List<KeyValuePair<int, string>>() { new KeyValuePair<int, string>(0, Language.Translate(38351)), new KeyValuePair<int, string>(1, Language.Translate(38352)), new KeyValuePair<int, string>(2, Language.Translate(38353)), new KeyValuePair<int, string>(3, Language.Translate(38354)), new KeyValuePair<int, string>(4, Language.Translate(38355)), new KeyValuePair<int, string>(5, Language.Translate(38356)) }, Value = 0, ValueWidth = 170, Dynamic = false };
            // Options 0 to 5 match the branches of GetWhere; the default of 0 applies no date
            // filter.
            ParameterGroups.Add(new ReportParameterGroup(string.Empty) { Parameters = new List<ReportParameter>() { _nextProcessDate } });

            // This parameter is always created, because GetValuesFromDataTable reads its Value. It
            // is only added to a parameter group when extra tables exist, so otherwise it keeps
            // its value of false.
            _includeExtraFields = new ReportParameter<bool>() { Name = "IncludeExtraFields", Caption = Language.Translate(39133), Value = false };

            //Regra para adicionar o campo só se existirem campos extra
            if (GlobalVars.GlobalDictionaryExtraTablesByType.ContainsKey(typeof(CovenantsAgreement).Name))
            {
                ParameterGroups.Add(new ReportParameterGroup(string.Empty) { Parameters = new List<ReportParameter>() { _includeExtraFields } });
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Generic menu wrapper.
        /// </summary>
        public override bool HasMenuOptions
        {
            get
            {
                // Always true, so GetMenuOptions is called to supply the activate and inactivate
                // group.
                return true;
            }
        }

        /// <summary>
        /// Generic menu wrapper.
        /// </summary>
        public override MenuGroup GetMenuOptions(string viewId)
        {
            MenuGroup options = new MenuGroup("CovenantsAgreementReportOptions", Language.Translate(35874));

            // Both buttons call the same handler. The action string "activate" or "inactivate"
            // picks the branch in ActivateCovenantAgreement and in CanExecute, so these strings
            // must match across all three places.
            _activate = options.AppendMenuButton(viewId, "activateCovenant", Language.Translate(38848), new CommandParameter("activate"), "16x16/invoice-calendar.png", "32x32/invoice-calendar.png", ActivateCovenantAgreement, null, CanExecute);
            // Visibility follows ShowActivateButton one way, so it only changes when a property
            // change for that name is raised.
            _activate.VisibleBinding = new BindingOperation(this, "ShowActivateButton", ModeOfBinding.OneWay);

            _inactivate = options.AppendMenuButton(viewId, "inactivateCovenant", Language.Translate(38849), new CommandParameter("inactivate"), "16x16/invoice-calendar.png", "32x32/invoice-calendar.png", ActivateCovenantAgreement, null, CanExecute);
            _inactivate.VisibleBinding = new BindingOperation(this, "ShowInactivateButton", ModeOfBinding.OneWay);
            // Starts hidden, which matches ShowInactivateButton when nothing is selected; later
            // property changes update it.
            _inactivate.Visible = false;

            return options;
        }

        /// <summary>
        /// Activar covernet agreement.
        /// </summary>
        private void ActivateCovenantAgreement(CommandParameter obj)
        {
            try
            {
                // Without a selected row the command does nothing.
                if(_selectedItem != null)
                {
                    CovenantsAgreementProvider covenantsAgreementProvider = new CovenantsAgreementProvider();
                    if(obj.Action == "activate")
                    {
                        List<MessageOption> messageOptions = new List<MessageOption>();
                        messageOptions.Add(new MessageOption(Language.Translate(38850)));
                        messageOptions.Add(new MessageOption(Language.Translate(38851)));
                        messageOptions.Add(new MessageOption(Language.Translate(38852)));
                        // Offers three choices, with the first also set as the default.
                        MessageOption option = MessageDispatcher.ShowOptionsMessage(true, Language.Translate(38848), Language.Translate(38853) + " \"" + _selectedItem.CovenantName + "\" ?", string.Empty, messageOptions, messageOptions[0]);
                        // The first choice, or a null result, recomputes NextDate from the
                        // periodicity. If no date can be computed, an error is shown and the
                        // agreement stays inactive.
                        if (option == null || option == messageOptions[0])
                        {
                            if (!GetNewNextDate())
                            {
                                MessageDispatcher.ViewMessage(ViewMessageImage.Error, Language.Translate(37797), Language.Translate(38854));
                                return;
                            }
                        }
                        else if (option == messageOptions[2])
                        {
                            // The third choice cancels without any change.
                            return;
                        }

                        // Reached by the first choice after a successful date update, or by the
                        // second choice, which keeps the stored NextDate. The database is updated
                        // before the in-memory row, so a throwing update leaves Inactive
                        // unchanged.
                        covenantsAgreementProvider.UpdateCovenantsAgreementInactive(_selectedItem.CovenantGuid, false, _selectedItem.NextDate);
                        _selectedItem.Inactive = false;
                    }
                    else if(MessageDispatcher.Show(Language.Translate(38855) + " \"" + _selectedItem.CovenantName + "\" ?", Language.Translate(38849), MessageButton.YesNo, MessageImage.Question, MessageResult.Yes) == MessageResult.Yes)
                    {
                        // Inactivation only happens on Yes, and the NextDate passed is the
                        // unchanged stored value.
                        covenantsAgreementProvider.UpdateCovenantsAgreementInactive(_selectedItem.CovenantGuid, true, _selectedItem.NextDate);
                        _selectedItem.Inactive = true;
                    }

                    // The refresh request and both visibility notifications are raised after
                    // either branch, including when the user declined.
                    if (RefreshDataRequest != null)
                    {
                        RefreshDataRequest(this, EventArgs.Empty);
                    }
                    RaisePropertyChanged("ShowActivateButton");
                    RaisePropertyChanged("ShowInactivateButton");
                }
            }
            catch (Exception ex)
            {
                // A failure in a dialog or in the provider is logged and shown as a message
                // instead of being passed to the caller.
                Log.Write(ex);
                MessageDispatcher.ViewMessage(ViewMessageImage.Error, Language.Translate(63), Language.Translate(38350) + ex.Message);
            }
        }

        /// <summary>
        /// Get new next date to covenant.
        /// </summary>
        public bool GetNewNextDate()
        {

            // Reads only _selectedItem, so a row must be selected before calling. On success it
            // writes NextDate on that row and returns true; otherwise it leaves the row as it was
            // and returns false. Every result is based on DateTime.Now and keeps its time of day.
            if (_selectedItem.PeriodicityType == (int)PeriodicityTypes.Daily)
            {
                List<int> daysOfWeek = new List<int>();
                foreach (DailyType item in (DailyType[])Enum.GetValues(typeof(DailyType)))
                {
                    // For daily periodicity, PeriodicityValueINT is a bit mask of DailyType flags;
                    // each flag whose bits are all set is collected.
                    if ((_selectedItem.PeriodicityValueINT & (int)item) == (int)item)
                    {
                        daysOfWeek.Add((int)item);
                    }
                }
                // An empty mask yields no day, so false is returned and the caller stops the
                // activation.
                if (daysOfWeek.Count > 0)
                {
                    int dayOfWeak = 0;
                    // Starts above the largest possible gap of 6, so the first day found replaces
                    // it.
                    int lowerDay = 10;
                    foreach (var item in daysOfWeek)
                    {
                        if (item == (int)DailyType.Sunday)
                        {
                            // Each branch counts the days from today to the next such weekday,
                            // from 0 to 6, using the DayOfWeek numbering of Sunday 0 to Saturday
                            // 6. The +7 keeps the value non-negative before the modulo.
                            dayOfWeak = (0 - (int)DateTime.Now.DayOfWeek + 7) % 7;
                        }
                        else if (item == (int)DailyType.Monday)
                        {
                            dayOfWeak = (1 - (int)DateTime.Now.DayOfWeek + 7) % 7;
                        }
                        else if (item == (int)DailyType.Thursday)
                        {
                            dayOfWeak = (4 - (int)DateTime.Now.DayOfWeek + 7) % 7;
                        }
                        else if (item == (int)DailyType.Wednesday)
                        {
                            dayOfWeak = (3 - (int)DateTime.Now.DayOfWeek + 7) % 7;
                        }
                        else if (item == (int)DailyType.Tuesday)
                        {
                            dayOfWeak = (2 - (int)DateTime.Now.DayOfWeek + 7) % 7;
                        }
                        else if (item == (int)DailyType.Friday)
                        {
                            dayOfWeak = (5 - (int)DateTime.Now.DayOfWeek + 7) % 7;
                        }
                        else if (item == (int)DailyType.Saturday)
                        {
                            dayOfWeak = (6 - (int)DateTime.Now.DayOfWeek + 7) % 7;
                        }
                        // Keeps the smallest gap. Example: on a Wednesday (3) with Monday and
                        // Friday set, Monday gives (1-3+7)%7 = 5 and Friday gives (5-3+7)%7 = 2,
                        // so NextDate lands two days later. If today is one of the set days, the
                        // gap is 0 and NextDate is now.
                        if (dayOfWeak <= lowerDay)
                        {
                            lowerDay = dayOfWeak;
                        }
                    }
                    _selectedItem.NextDate = DateTime.Now.AddDays(lowerDay);
                    return true;
                }
                return false;
            }
            else if (_selectedItem.PeriodicityType == (int)PeriodicityTypes.Weekly)
            {
                // A weekly value counts weeks, so a value of 2 moves NextDate 14 days from now.
                _selectedItem.NextDate = DateTime.Now.AddDays(_selectedItem.PeriodicityValueINT * 7);
                return true;
            }
            else if (_selectedItem.PeriodicityType == (int)PeriodicityTypes.Monthly)
            {
                // Monthly and annual values count calendar months and years; AddMonths clamps to
                // the last day of a shorter month, so adding one month to the 31st can land on the
                // 30th.
                _selectedItem.NextDate = DateTime.Now.AddMonths(_selectedItem.PeriodicityValueINT);
                return true;
            }
            else if (_selectedItem.PeriodicityType == (int)PeriodicityTypes.Annual)
            {
                _selectedItem.NextDate = DateTime.Now.AddYears(_selectedItem.PeriodicityValueINT);
                return true;
            }
            // Any other periodicity type cannot be scheduled, so it returns false.
            return false;
        }

        /// <summary>
        /// Return if it can execute commands.
        /// </summary>
        private bool CanExecute(CommandParameter arg)
        {
            // Enables a button only when a row is selected and the action fits its state: activate
            // for an inactive row, inactivate for an active one.
            if (_selectedItem == null)
            {
                return false;
            }
            else if (arg.Action == "activate" && _selectedItem.Inactive)
            {
                return true;
            }
            else if (arg.Action == "inactivate" && !_selectedItem.Inactive)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// With no selection the activate button stays visible but is disabled by CanExecute. With
        /// a selected row it shows only if that row is inactive, the reverse of
        /// ShowInactivateButton.
        /// </summary>
        public bool ShowActivateButton
        {
            get
            {
                if(_selectedItem == null)
                {
                    return true;
                }
                else if (_selectedItem.Inactive)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Visible only when the selected row is active.
        /// </summary>
        public bool ShowInactivateButton
        {
            get
            {
                if (_selectedItem == null)
                {
                    return false;
                }
                else if (!_selectedItem.Inactive)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Gets and sets the selected item.
        /// </summary>
        public override object SelectedItem
        {
            get { return _selectedItem; }
            set 
            {
                // A value of any other type becomes null, which disables both commands; the
                // notifications update the button bindings.
                _selectedItem = value as CovenantsAgreementReportData;
                RaisePropertyChanged("ShowActivateButton");
                RaisePropertyChanged("ShowInactivateButton");
            }
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public override string Name
        {
            get { return Language.Translate(38343); }
        }

        /// <summary>
        /// Gets list values of this report.
        /// </summary>
        public override IList Values
        {
            get { return _values; }
        }

        /// <summary>
        /// Values type of this report.
        /// </summary>
        public override Type ValuesType
        {
            get { return typeof(CovenantsAgreementReportData); }
        }

        /// <summary>
        /// Gets collection of columns.
        /// </summary>
        public override ObservableCollection<Column> Columns
        {
            get { return _columns; }
        }

        public override string ColumnGenerator
        {
            get
            {
                return "columnGeneratorStyleWithWidth";
            }
        }
        #endregion Properties

        #region Methods
        /// <summary>
        /// Refreshes the report.
        /// </summary>
        public override void Refresh()
        {
            // Runs the query from GetQuery with the current parameter groups; when the provider
            // returns null, the previous values are kept.
            DataTable data = ReportDataProvider.GetInstance().ExecuteQuery(GetQuery(), ParameterGroups);

            if (data != null)
            {
                // The mapped list replaces _values, and ReportRefreshed is raised even when no
                // data came back.
                _values = GetValuesFromDataTable(data) as List<CovenantsAgreementReportData>;
            }

            // refresh the view
            if (ReportRefreshed != null)
            {
                ReportRefreshed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Builds the query for the report.
        /// </summary>
        public override ReportQuery GetQuery()
        {
            // Joins each customer agreement row to its covenant definition. The total column sums
            // the covenant's items as quantity times the tax-included price when WithTax is set,
            // and quantity times the net price otherwise. The WHERE_CLAUSE token marks where the
            // filter belongs; GetWhere builds that filter with the CCA alias.
            return new ReportQuery()
            {
                Sql =
                    $@"SELECT CCA.Id, CCA.EntityKeyId as EntityKeyId, 
                               CCA.InicialDate as InicialDate, CCA.FinalDate as FinalDate,
                               CCA.NextDate as NextDate, CCA.LastProcessDate as LastProcessDate,
                               CCA.PaymentMode as PaymentMode, CA.Name as CovenantName,
                               CA.IsGlobal as IsGlobal, CA.PeriodicityType as PeriodicityType,
                               CA.PeriodicityValue as PeriodicityValue, CA.DocumentTypeToConvert as DocumentTypeToConvert,
                               CA.DocumentSerie as DocumentSerie, CA.DocumentType as DocumentType,
                               CA.PaymentMode as PaymentMode, CA.PriceType as PriceType, CA.WithTax as WithTax,
                               CCA.IgnoreCustomerDiscount as IgnoreCustomerDiscount,
                               CCA.Inactive as Inactive, CCA.ExtraReference,
                               (SELECT 
                                    SUM(CASE
                                            WHEN ca.WithTax THEN quantity * TaxIncludedPrice
                                            ELSE quantity * NetPrice
                                        END)
                                FROM
                                    covenantagreementitems
                                WHERE
                                    id = CCA.CovenantId
                                GROUP BY id) AS total
                        FROM CustomerCovenantAgreements AS CCA
                        INNER JOIN CovenantsAgreement AS CA 
                        ON CA.ID = CCA.CovenantId {ReportQuery.WHERE_CLAUSE}",
                WhereClause = GetWhere("CCA"),
                DataTableName = "CovenantsAgreementReport"
            };
        }

        /// <summary>
        /// Gets list from data table.
        /// </summary>
        public override IList GetValuesFromDataTable(DataTable data)
        {
            CovenantsAgreementReportData covenantsAgreement;
            List<CovenantsAgreementReportData> list = new List<CovenantsAgreementReportData>();

            // A null table gives an empty list.
            if (data != null)
            {
                try
                {
                    // Each column is copied only when it is not DBNull, so a missing value keeps
                    // the data object's default.
                    foreach (DataRow dataRow in data.Rows)
                    {
                        covenantsAgreement = new CovenantsAgreementReportData();
                        if(!dataRow.IsNull("Id"))
                        {
                            // Id is read as text and parsed into a Guid.
                            covenantsAgreement.CovenantGuid = new Guid(dataRow["Id"].ToString());
                        }
                        if (!dataRow.IsNull("CovenantName"))
                        {
                            covenantsAgreement.CovenantName = dataRow["CovenantName"].ToString();
                        }
                        if (!dataRow.IsNull("InicialDate"))
                        {
                            // Dates are converted from their string form, so parsing follows the
                            // current culture.
                            covenantsAgreement.InitialDate = Convert.ToDateTime(dataRow["InicialDate"].ToString());
                        }
                        if (!dataRow.IsNull("FinalDate"))
                        {
                            covenantsAgreement.FinalDate = Convert.ToDateTime(dataRow["FinalDate"].ToString());
                        }
                        if (!dataRow.IsNull("NextDate"))
                        {
                            covenantsAgreement.NextDate = Convert.ToDateTime(dataRow["NextDate"].ToString());
                        }
                        if (!dataRow.IsNull("LastProcessDate"))
                        {
                            covenantsAgreement.LastProcessDate = Convert.ToDateTime(dataRow["LastProcessDate"].ToString());
                        }
                        if (!dataRow.IsNull("IsGlobal"))
                        {
                            covenantsAgreement.IsGlobal = Convert.ToBoolean(dataRow["IsGlobal"]);
                        }
                        if (!dataRow.IsNull("PeriodicityType"))
                        {
                            covenantsAgreement.PeriodicityType = Convert.ToInt32(dataRow["PeriodicityType"].ToString());
                            // PeriodicityValue is only read when a type exists, because the text
                            // shown depends on that type.
                            if (!dataRow.IsNull("PeriodicityValue"))
                            {
                                covenantsAgreement.PeriodicityValueINT = Convert.ToInt32(dataRow["PeriodicityValue"].ToString());
                                if (covenantsAgreement.PeriodicityType == (int)PeriodicityTypes.Daily)
                                {
                                    // A daily value is shown as the display names of the days
                                    // whose bits are set, joined with ", "; for example, a mask
                                    // with the Monday and Friday bits shows both names. Other
                                    // types show the number itself.
                                    covenantsAgreement.PeriodicityValue = string.Join(", ", _dailyTypes.Where(x => (covenantsAgreement.PeriodicityValueINT & x.Key) == x.Key).Select(x => x.Value));
                                }
                                else
                                {
                                    covenantsAgreement.PeriodicityValue = covenantsAgreement.PeriodicityValueINT.ToString();
                                }
                            }
                        }
                        if (!dataRow.IsNull("DocumentType"))
                        {
                            covenantsAgreement.DocumentType = Convert.ToInt32(dataRow["DocumentType"].ToString());
                        }
                        if (!dataRow.IsNull("DocumentSerie"))
                        {
                            covenantsAgreement.DocumentSerie = Convert.ToInt32(dataRow["DocumentSerie"].ToString());
                        }
                        if (!dataRow.IsNull("PaymentMode"))
                        {
                            covenantsAgreement.PaymentMode = Convert.ToInt32(dataRow["PaymentMode"].ToString());
                        }
                        if (!dataRow.IsNull("PriceType"))
                        {
                            // PriceType is cast straight to the enum, so a number with no named
                            // member still produces a value.
                            covenantsAgreement.PriceType = (CovenantAgreementPrices)Convert.ToInt32(dataRow["PriceType"].ToString());
                        }
                        if (!dataRow.IsNull("WithTax"))
                        {
                            covenantsAgreement.WithTax = Convert.ToBoolean(dataRow["WithTax"]);
                        }
                        if (!dataRow.IsNull("IgnoreCustomerDiscount"))
                        {
                            covenantsAgreement.IgnoreCustomerDiscount = Convert.ToBoolean(dataRow["IgnoreCustomerDiscount"]);
                        }
                        if (!dataRow.IsNull("Inactive"))
                        {
                            covenantsAgreement.Inactive = Convert.ToBoolean(dataRow["Inactive"]);
                        }
                        if (!dataRow.IsNull("EntityKeyId"))
                        {
                            covenantsAgreement.EntityKeyId = dataRow["EntityKeyId"].ToString();

                            // The entity is looked up by key in the global list, with each entity
                            // cast to Account for the comparison. If none matches, the name and
                            // types stay empty.
                            Entity entity = GlobalVars.GlobalListEntity.FirstOrDefault(x => ((Account)x).KeyId == covenantsAgreement.EntityKeyId);

                            if (entity != null)
                            {
                                covenantsAgreement.EntityName = ((Account)entity).Name;

                                if (entity.Types != null && entity.Types.Count > 0)
                                {
                                    // The descriptions of all entity types are joined with ", ".
                                    covenantsAgreement.EntityTypes = string.Join(", ", entity.Types.Select(x => x.Value.Description));
                                }
                            }
                        }
                        if (!dataRow.IsNull("ExtraReference"))
                        {
                            covenantsAgreement.ExtraReference = dataRow["ExtraReference"].ToString();
                        }
                        if (!dataRow.IsNull("Total"))
                        {
                            // The query names this column total, and here it is read as Total.
                            covenantsAgreement.Total = StringUtils.StringToDecimal(dataRow["Total"]);
                        }
                        list.Add(covenantsAgreement);
                    }

                    // Extra fields are loaded for the whole list in one call. They use the same
                    // date filter, built against the unaliased table name.
                    if (_includeExtraFields.Value)
                    {
                        string where = GetWhere("CustomerCovenantAgreements");
                        if (GlobalVars.GlobalDictionaryExtraTablesByType.ContainsKey(typeof(CovenantsAgreement).Name))
                        {
                            ExtendableObjectDataProvider<CovenantsAgreement> provider = new ExtendableObjectDataProvider<CovenantsAgreement>();

                            provider.FillAll<CovenantsAgreementReportData>(list, where, null);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while mapping is logged, the partial list is dropped and null is
                    // returned.
                    Log.Write(ex);
                    return null;
                }
            }

            return list;
        }

        /// <summary>
        /// Set list values of this report.
        /// </summary>
        public override void SetValues(IList values)
        {
            // The cast requires a List<CovenantsAgreementReportData>; any other IList throws.
            _values = (List<CovenantsAgreementReportData>)values;
        }

        /// <summary>
        /// Get the where clause.
        /// </summary>
        private string GetWhere(string tableAlias)
        {
            // Stays empty, meaning no filter, for option 0 or any value outside 1 to 5.
            string where = string.Empty;

            if (_nextProcessDate.Value != 0)
            {
                DateTime nextWeek;
                string dateIni;
                string dateFim;
                const int dayCount = 7;

                //Se for semana atual
                if (_nextProcessDate.Value == 1)
                {
                    nextWeek = DateTime.Now;
                    // Current week: walks forward up to seven days until it reaches the culture's
                    // first day of week, then steps back to the last day of the current week.
                    // Example with Monday first: from a Wednesday the walk stops on Monday, so the
                    // range runs Wednesday to Sunday. On a Monday it runs to the following Sunday.
                    for (int i = 0; i < dayCount; i++)
                    {
                        nextWeek = nextWeek.AddDays(1);
                        if (nextWeek.DayOfWeek == CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek)
                        {
                            nextWeek = nextWeek.AddDays(-1);
                            break;
                        }
                    }

                    // Dates are written as yyyy-MM-dd and compared through DATE(), so the time
                    // part of NextDate is ignored.
                    dateIni = DateTime.Now.ToString("yyyy-MM-dd");
                    dateFim = nextWeek.ToString("yyyy-MM-dd");

                    where = $" where DATE({tableAlias}.NextDate) between DATE('" + dateIni + "') and DATE('" + dateFim + "')";
                }
                //Se for a próxima semana
                else if (_nextProcessDate.Value == 2)
                {
                    DateTime weekNow = DateTime.Now;
                    // Next week: finds the next first day of week after today, 1 to 7 days ahead.
                    // The range covers that day and the six days after it.
                    for (int i = 0; i <= dayCount; i++)
                    {
                        weekNow = weekNow.AddDays(1);
                        if(weekNow.DayOfWeek == CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek)
                        {
                            break;
                        }
                    }

                    //Tem que ser apenas uma semana, por isto é que -1
                    dateIni = weekNow.ToString("yyyy-MM-dd");
                    dateFim = weekNow.AddDays(dayCount-1).ToString("yyyy-MM-dd");

                    where = $" where DATE({tableAlias}.NextDate) between DATE('" + dateIni + "') and DATE('" + dateFim + "')";
                }
                //Se for o mês atual
                else if (_nextProcessDate.Value == 3)
                {
                    // e ate finalizar
                    dateIni = DateTime.Now.ToString("yyyy-MM-dd");
                    // The end of the month is the first of this month plus one month minus one
                    // day, which is the 30th in a 30-day month. The range starts today.
                    dateFim = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(1).AddDays(-1).ToString("yyyy-MM-dd");

                    where = $" where DATE({tableAlias}.NextDate) between DATE('" + dateIni + "') and DATE('" + dateFim + "')";
                }
                //Se for o proximo mês
                else if (_nextProcessDate.Value == 4)
                {
                    // e ate finalizar
                    dateIni = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(1).ToString("yyyy-MM-dd");
                    // Next month runs from the first of the following month to the day before the
                    // first of the month after that.
                    dateFim = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(2).AddDays(-1).ToString("yyyy-MM-dd");

                    where = $" where DATE({tableAlias}.NextDate) between DATE('" + dateIni + "') and DATE('" + dateFim + "')";
                }
                else if (_nextProcessDate.Value == 5)
                {
                    where = $" where DATE({tableAlias}.NextDate) < CURDATE() AND {tableAlias}.NextDate <= {tableAlias}.FinalDate";
                }
            }
            return string.Format(where, tableAlias);
        }
        #endregion

        public override string ReportGuid => "6DE48143-3A4C-46A2-B851-61CF836DF7F1";
    }
}
