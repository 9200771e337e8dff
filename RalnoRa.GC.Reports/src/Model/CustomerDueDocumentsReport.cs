using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using RalnoRa.Data;
using RalnoRa.Data.Providers;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Utils;
using RalnoRa.License;
using RalnoRa.Plugins;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
    /// <summary>
    /// Representa uma listagem de documentos pendentes por cliente
    /// </summary>
    [ClassTranslation(31211)]
    [ReportDataType(typeof(DueDocumentsData))]
    public class CustomerDueDocumentsReport : ReportBase
    {
        #region Variables

        private ReportParameterLookup<string, Entity> _initialCustomer;
        private ReportParameterLookup<string, Entity> _finalCustomer;
        private ObservableCollection<Column> _columns;
        private ReportParameter<Date> _initialDate;
        private ReportParameter<Date> _finalDate;
        private ReportParameter<int> _dueDayNumber;
        private ReportParameterList<int> _entityType;
        private bool _generateMBReference = false;
        private ObservableCollection<DetailDescriptor> _bindingDetailDescriptor;
        #endregion

        #region Parameters

        [Browsable(false)]
        public ReportParameter<Date> InitialDate
        {
            get
            {
                return _initialDate;
            }
            set
            {
                _initialDate = value;
            }
        }

        [Browsable(false)]
        public ReportParameter<Date> FinalDate
        {
            get
            {
                return _finalDate;
            }
            set
            {
                _finalDate = value;
            }
        }

        [Browsable(false)]
        public ReportParameterLookup<string, Entity> InitialCustomer
        {
            get
            {
                return _initialCustomer;
            }
            set
            {
                _initialCustomer = value;
            }
        }

        [Browsable(false)]
        public ReportParameterLookup<string, Entity> FinalCustomer
        {
            get
            {
                return _finalCustomer;
            }
            set
            {
                _finalCustomer = value;
            }
        }

        [Browsable(false)]
        public ReportParameter<int> DueDayNumber
        {
            get
            {
                return _dueDayNumber;
            }
            set
            {
                _dueDayNumber = value;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Permite a utilizacao do tipo de layout lista nesta listagem
        /// </summary>
        public override bool AllowLayoutListTypeInMailing
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Indica se a lisgatem tem opcoes de menu (o menu pode estar no entanto vazio se nopçaoes de menu de acordo com permissoes, etc, nao validas
        /// </summary>
        public override bool HasMenuOptions
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Indica se deve ser gerada a referencia a cada vez que é carregado os dados, eventualmente repetindo refenrecias já utilizadas caso esta mesma opção
        /// nao esteja selecionada aquando a validacao da mesma.
        /// </summary>
        public bool AllowMBReferenceGenerationOnRefresh
        {
            get
            {
                return _generateMBReference;
            }
            set
            {
                _generateMBReference = value;
            }
        }

        /// <summary>
        /// Devolve as options de menu
        /// </summary>
        /// <returns>Lista de Opcoes de Menu</returns>
        public override MenuGroup GetMenuOptions(string viewId)
        {
            MenuGroup menuGroup = null;
            if (XDLicence.IsModuleActive(LicenseModules.MBReference))
            {
                menuGroup = new MenuGroup("CustomerDueDocumentsData", Language.Translate(4185));
                menuGroup.AppendMenuButton(viewId, "MBReference", Language.Translate(40137), new CommandParameter(""), "16x16/MB.png", "32x32/MB.png", IssueMBReference);
            }
            return menuGroup;
        }

        #endregion

        #region Constructors
        public CustomerDueDocumentsReport() : this(false) { }

        List<CustomerDueDocumentsData> _values = new List<CustomerDueDocumentsData>();
        /// <summary>
        /// Inicia uma nova instancia da classe CustomerDueDocumentsReport
        /// </summary>
        public CustomerDueDocumentsReport(bool generateMBReference)
        {
            _generateMBReference = generateMBReference;
            SetupParams();
            if (_generateMBReference)
            {
                // When generating payment references, the report starts limited to customer
                // documents, because references are issued only for customer-side types.
                _entityType.Value = 1;
            }
            _columns = typeof(CustomerDueDocumentsData).GetColumns();
            // This assumes the column set contains a "Customer.KeyId" column. Otherwise
            // FirstOrDefault returns null and the assignment throws.
            _columns.FirstOrDefault(x => x.FieldName == "Customer.KeyId").CellTemplateAttribute = new EntityLinkCellTemplateAttribute(typeof(Entity));
			_bindingDetailDescriptor = new ObservableCollection<DetailDescriptor>
                                      {
                                          new GridDetailDescriptor("DueDocuments",
                                                                   typeof(DueDocumentsData).GetColumns(),
                                                                   Language.Translate(33042))
                                                       {
                                                           ModelType = typeof(DueDocumentsData),
                                                           UseGeneratorStyleWithWidth = true
                                                       },
                                      };
        }

        private void SetupParams()
        {
            try
            {
                _initialCustomer = new ReportParameterLookup<string, Entity>
                {
                    Name = "InitialCustomer",
                    Caption = Language.Translate(33019),
                    Value = "",
                    ParamHolder = "@initialCustomer",
                    Dynamic = false
                };

                _finalCustomer = new ReportParameterLookup<string, Entity>
                {
                    Name = "FinalCustomer",
                    Caption = Language.Translate(33020),
                    Value = new string('Z',25),
                    ParamHolder = "@finalCustomer",
                    Dynamic = false
                };

                _initialDate = new ReportParameter<Date>
                {
                    Name = "InicialDate",
                    Description = Language.Translate(32989),
                    Caption = Language.Translate(32970),
                    Value = Date.Today.AddMonths(-1),
                    ParamHolder = "@initialDate",
                    Dynamic = false
                };

                _finalDate = new ReportParameter<Date>
                {
                    Name = "FinalDate",
                    Description = Language.Translate(32990),
                    Caption = Language.Translate(32971),
                    Value = Date.Today,
                    ParamHolder = "@finalDate",
                    Dynamic = false
                };

                _dueDayNumber = new ReportParameter<int>
                {
                    Name = "dueDayNumber",
                    Caption = Language.Translate(33043),
                    Value = 0,
                    ParamHolder = "@dueDayNumber",
                    Dynamic = false,
                    Description = Language.Translate(33044)
                };

                _entityType = new ReportParameterList<int>
                {
                    Name = "EntityType",
                    Caption = Language.Translate(33023),
                    ValueList = new List<KeyValuePair<int, string>>
                                {
                                    new KeyValuePair<int, string>(0, Language.Translate(33022)),
                                    new KeyValuePair<int, string>(1,     Language.Translate(1057)),
                                    new KeyValuePair<int, string>(2,     Language.Translate(1058))
                                },
                    ParamHolder = "@p_entityType",
                    Value = 0,
                    Dynamic = false
                };

                var partner = new ReportParameterGroup(Language.Translate(33021));
                partner.Parameters = new List<ReportParameter>();
                partner.Parameters.Add(_initialCustomer);
                partner.Parameters.Add(_finalCustomer);
                ParameterGroups.Add(partner);

                var date = new ReportParameterGroup(Language.Translate(32972));
                date.Parameters = new List<ReportParameter>();
                date.Parameters.Add(_initialDate);
                date.Parameters.Add(_finalDate);
                ParameterGroups.Add(date);

                var other = new ReportParameterGroup(Language.Translate(33045));
                other.Parameters = new List<ReportParameter>();
                other.Parameters.Add(_dueDayNumber);
                other.Parameters.Add(_entityType);
                ParameterGroups.Add(other);
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc);
            }
        }

        #endregion


        /// <summary>
        /// Obtém ou define os descritores de detalhe do relatório
        /// </summary>
        public override ObservableCollection<DetailDescriptor> BindingDetailDescriptor
        {
            get
            {
                return _bindingDetailDescriptor;
            }
            set
            {
                _bindingDetailDescriptor = value;
                RaisePropertyChanged("BindingDetailDescriptor");
            }
        }

        /// <summary>
        /// Obtém o nome do relatório
        /// </summary>		
        public override string Name
        {
            get
            {
                return Language.Translate(31211);
            }
        }

        /// <summary>
        /// Retorna os valores obtidos pelo relatório.
        /// </summary>
        public override IList Values
        {
            get { return _values; }
        }

        /// <summary>
        /// Carrega os dados do relatório
        /// </summary>
        public override void Refresh()
        {
            // Dates are passed as yyyy-MM-dd text for the SQL DATE function.
            _initialDate.ParamValue = _initialDate.Value.ToString("yyyy-MM-dd");
            _finalDate.ParamValue = _finalDate.Value.ToString("yyyy-MM-dd");
            _initialCustomer.ParamValue = _initialCustomer.Value;
            _finalCustomer.ParamValue = _finalCustomer.Value;
            _dueDayNumber.ParamValue = _dueDayNumber.Value.ToString();
            DataTable dataTable = ReportDataProvider.GetInstance()
                                                    .ExecuteQuery(GetQuery(), ParameterGroups);
            
            if (dataTable != null)
            {
                // When the query returns no table, the previous values are kept.
                _values = (List<CustomerDueDocumentsData>)GetValuesFromDataTable(dataTable);
            }
            if (ReportRefreshed != null)
            {
                ReportRefreshed.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Indica o tipo da origem de dados do relatorio
        /// </summary>
        public override Type ValuesType
        {
            get { return typeof (CustomerDueDocumentsData); }
        }

        /// <summary>
        /// Nome do Gerador de Colunas a ser Utilizado
        /// </summary>
        public override string ColumnGenerator
        {
            get { return "columnGeneratorStyleWithWidth"; }
        }

        /// <summary>
        /// Obtém a Query
        /// </summary>
        /// <returns></returns>
        public override ReportQuery GetQuery()
        {
            var query = new ReportQuery
            {
                Sql = @"SELECT 
                	Documents.EntityKeyId,
                	Documents.EntityDescription, 
                	CONCAT(Documents.DocumentKeyId, ' ', Documents.SerieId,'/', Documents.Number) as DocumentIdentifier, 
                	DATE(Documents.CreationDate) as DocumentDate, 
                	DATE(Documents.DueDate) as DocumentDueDate, 
                	DATEDIFF(DATE(" + _finalDate.ParamHolder + @"), Documents.DueDate) as Delay,
                	ROUND(CASE 
                		WHEN Documents.CheckingAccountFlow = 1 THEN Round(Total,2)  
                		WHEN Documents.CheckingAccountFlow = 2 THEN (Round(Total,2) * - 1)
                		ELSE 0.000000
                	END,2) as DocumentValue,
                	ROUND(CASE
                		WHEN Documents.CheckingAccountFlow = 1 THEN Round(DueValue,2)  
                		WHEN Documents.CheckingAccountFlow = 2 THEN (Round(DueValue,2) * - 1) 
                		ELSE 0.000000  
                	END,2) as DueValue,
                    Documents.ExtraDocReference,
                    Documents.Guid,
                    Documents.DocumentKeyId
                FROM DocumentsHeaders as Documents 
                     INNER JOIN xconfigdocumentsTypes as xcdt on Documents.documenttypeid = xcdt.id
                " + ReportQuery.WHERE_CLAUSE + @" ORDER BY Delay DESC, " + DbUtil.GetSQLOrderBy("EntityKeyId") + ";",
                WhereClause = "WHERE (DueValue > 0.01 )\tAND DATE(DueDate) <= DATE(" + _finalDate.ParamHolder + ") " + (_dueDayNumber.Value > 0 ? "   AND DATEDIFF(DATE(" + _finalDate.ParamHolder + "), DueDate) >= " + _dueDayNumber.ParamHolder + " " : " ") +
                              "\tAND LPAD(EntityKeyId,25,'#') >= LPAD(" + _initialCustomer.ParamHolder + ",25,'#')" +
                              "\tAND LPAD(EntityKeyId,25,'#') <= LPAD(" + _finalCustomer.ParamHolder + ",25,'#') ",
                DataTableName = "CustomerDueDocumentsReport"
            };
            // Entity type 0 covers both customer and supplier invoice types, 1 covers customers
            // only, and 2 covers suppliers only. For type 1 or 2, checking-account documents are
            // split by their default entity type.
            if (_entityType.Value == 0)
            {
                query.WhereClause += @" AND xcdt.invoiceType IN ('FT', 'NC','ND','FS','VD','FR','FTF','FSF','VDF','NCF','NDF','FRF','RE','CC') ";
            }
            else if (_entityType.Value == 1)
            {
                query.WhereClause += @" AND (xcdt.invoiceType IN ('FT','NC','ND','FS','VD','FR','RE') OR (xcdt.invoicetype='CC' AND xcdt.defaultentitytype=0)) ";
            }
            else if (_entityType.Value == 2)
            {
                query.WhereClause += @" AND (xcdt.invoiceType IN ('FTF','FSF','VDF','NCF','NDF','FRF') OR (xcdt.invoicetype='CC' AND xcdt.defaultentitytype=1)) ";
            }
            
            return query;
        }

        /// <summary>
        /// Obtém as colunas do relatório
        /// </summary>
        public override ObservableCollection<Column> Columns
        {
            get
            {
                return _columns;
            }
        }

        /// <summary>
        /// Obtém a lista de valores a partir do datatable
        /// </summary>
        /// <param name="dataTable"></param>
        /// <returns></returns>
        public override IList GetValuesFromDataTable(DataTable dataTable)
        {
            var customerColasContas = new Dictionary<string, CustomerDueDocumentsData>();
            var toR = new List<CustomerDueDocumentsData>();
            try
            {
                if (dataTable == null) return new List<CustomerDueDocumentsData>();
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    DataRow dataRow = dataTable.Rows[i];
                    if (dataRow.IsNull("EntityKeyId")) continue;
                    var key = (string)dataRow["EntityKeyId"];
                    Entity customer;
                    // Rows whose entity is not in the global entity dictionary are dropped
                    // entirely.
                    if (!GlobalVars.GlobalDictionaryEntities.TryGetValue(key, out customer))
                    {
                        continue;
                    }
                    DueDocumentsData documentData = Fill(dataRow);
                    // Documents with nothing left due after rounding are skipped, so a customer
                    // appears only when they have at least one nonzero document.
                    if (documentData.DocumentDueValue == decimal.Zero) {
                        continue;
                    }

                    CustomerDueDocumentsData obj;

                    // Documents are grouped by entity key. The query orders rows by delay, not by
                    // customer, so the dictionary is required for the grouping.
                    if (customerColasContas.ContainsKey(dataRow["EntityKeyId"].ToString()))
                    {
                        obj = customerColasContas[dataRow["EntityKeyId"].ToString()];
                    }
                    else
                    {
                        obj = new CustomerDueDocumentsData
                        {
                            Customer = customer,
                            DueDocuments = new List<DueDocumentsData>()
                        };
                        customerColasContas.Add(obj.Customer.KeyId, obj);
                    }

                    // The parameter values are copied onto every customer line for display or
                    // printing. They are rewritten on each row with the same values.
                    obj.InitialCustomer = _initialCustomer.Value;
                    obj.FinalCustomer = _finalCustomer.Value;
                    obj.InitialDate = (DateTime)_initialDate.Value;
                    obj.FinalDate = (DateTime)_finalDate.Value;
                    obj.DueDayNumber = _dueDayNumber.Value;
                    obj.EntityType = _entityType.ValueHolder;

                    obj.DueDocuments.Add(documentData);
                    
                }
                // Transferir valores anteriores a data inicial para linha única
                toR = new List<CustomerDueDocumentsData>(customerColasContas.Count);
                foreach (var item in customerColasContas.Select(x => x.Value))
                {
                    DueDocumentsData previousTotal = null;
                    for (int i = 0; i < item.DueDocuments.Count; i++)
                    {
                        DateTime due = item.DueDocuments[i].DocumentDueDate;
                        due = due.Date;
                        // Documents whose due date falls before the initial date are merged into a
                        // single line per customer. The first such document becomes the
                        // accumulator and is modified in place. Example: documents due 10 and 20
                        // days before the start, each with 50 due, become one line with 100 due,
                        // the larger delay and the earlier due date.
                        if (due.CompareTo((DateTime)_initialDate.Value) < 0)
                        {
                            if (previousTotal == null)
                            {
                                previousTotal = item.DueDocuments[i];
                            }
                            else
                            {
                                previousTotal.DocumentDueValue += item.DueDocuments[i].DocumentDueValue;
                                previousTotal.DocumentTotalAmount += item.DueDocuments[i].DocumentTotalAmount;
                                previousTotal.Delay = Math.Max(previousTotal.Delay, item.DueDocuments[i].Delay);
                                previousTotal.DocumentDueDate = DateTimeExtensions.MinDate(previousTotal.DocumentDueDate, item.DueDocuments[i].DocumentDueDate);
                            }

                            // The merged line no longer refers to one document. Its identifier
                            // becomes the translated label that later code compares against to
                            // recognise it, and its Guid is cleared.
                            previousTotal.ExtraDocReference = null;
                            previousTotal.DocumentIdentifier = Language.Translate(34302);
                            previousTotal.DocumentGuid = Guid.Empty;
                            // Removing the current item shifts the list left, so the index is
                            // decremented to avoid skipping the next document.
                            item.DueDocuments.Remove(item.DueDocuments[i]);
                            i--;
                        }
                    }

                    if (previousTotal != null)
                    {
                        // The merged line is placed first so it appears before the documents
                        // inside the date range.
                        item.DueDocuments.Insert(0, previousTotal);
                    }
                    
                    // Totals are computed after the merge, so the merged line counts once with its
                    // summed due value.
                    item.TotalAmount = item.DueDocuments.Sum(x => x.DocumentDueValue);
                    // The split is on the delay computed against the final date, and a delay of
                    // exactly 30 counts as not more than 30. Example: delays of 31 and 30 with 10
                    // due each give 10 in each bucket.
                    item.MoreThen30Amount = item.DueDocuments.Where(x => x.Delay > 30).Sum(x => x.DocumentDueValue);
                    item.LessThen30Amount = item.DueDocuments.Where(x => x.Delay <= 30).Sum(x => x.DocumentDueValue);

                    if (_generateMBReference)
                    {
                        string error;
                        item.MBReference = GenerateMbReference(item.DueDocuments, out error);
                        if (!string.IsNullOrWhiteSpace(error))
                        {
                            Log.Write("Erro de Referencia MB: "+error);
                        }
                    }

                    toR.Add(item);
                }
            }
            catch (Exception exc)
            {
                Log.Write(exc);
            }
            return toR;
        }

        private DueDocumentsData Fill(DataRow dr)
        {
            var dueDocumentsData = new DueDocumentsData();
            if (dr != null)
            {
                if (!dr.IsNull("DocumentIdentifier"))
                {
                    dueDocumentsData.DocumentIdentifier = dr["DocumentIdentifier"].ToString();
                }
                if (!dr.IsNull("DocumentDate"))
                {
                    dueDocumentsData.DocumentDate = Convert.ToDateTime(dr["DocumentDate"]);
                }
                if (!dr.IsNull("DocumentDueDate"))
                {
                    dueDocumentsData.DocumentDueDate = Convert.ToDateTime(dr["DocumentDueDate"]);
                }
                if (!dr.IsNull("Delay"))
                {
                    dueDocumentsData.Delay = Convert.ToInt32(dr["Delay"]);
                }
                if (!dr.IsNull("DocumentValue"))
                {
                    dueDocumentsData.DocumentTotalAmount = Convert.ToDecimal(dr["DocumentValue"]);
                }
                if (!dr.IsNull("DueValue"))
                {
                    dueDocumentsData.DocumentDueValue = Convert.ToDecimal(dr["DueValue"]);                    
                }
                if (!dr.IsNull("ExtraDocReference"))
                {
                    dueDocumentsData.ExtraDocReference = dr["ExtraDocReference"].ToString();
                }
                if (!dr.IsNull("Guid"))
                {
                    dueDocumentsData.DocumentGuid = Guid.Parse(dr["Guid"].ToString());
                }
                if (!dr.IsNull("DocumentKeyId"))
                {
                    dueDocumentsData.TypeKeyId = dr["DocumentKeyId"].ToString();
                }
            }
            return dueDocumentsData;
        }

        /// <summary>
        /// Define os valores do relatório
        /// </summary>
        /// <param name="values">Valores</param>
        public override void SetValues(IList values)
        {
            _values = (List<CustomerDueDocumentsData>) values;
        }

        /// <summary>
        /// Guid do Relatório
        /// </summary>
        public override string ReportGuid => "CB905B63-16C2-4331-88E4-B4C53A4EEBEC";

        
        private void IssueMBReference(CommandParameter obj)
        {
            // The visible data is applied first, so that references are issued for what the user
            // currently sees.
            UpdateValuesWithVisibleData();

            IMBReferenceService mbService = GlobalVars.MBReferenceService;
            if (mbService == null)
            {
                MessageDispatcher.ViewMessage(ViewMessageImage.Error, Language.Translate(42949), Language.Translate(42952));
                return;
            }
            if (!mbService.IsValid)
            {
                MessageDispatcher.ViewMessage(ViewMessageImage.Error, Language.Translate(42949), Language.Translate(42956));
                return;
            }
            if (_values.Count == 0)
            {
                return;
            }
            bool includedOtherDocuments = false;
            foreach (var item in _values)
            {
                foreach (var x in item.DueDocuments)
                {
                    // This scan uses the same translated label check as the reference generation
                    // to find merged lines.
                    if (x.DocumentIdentifier == Language.Translate(34302))
                    {
                        includedOtherDocuments = true;
                        break;
                    }
                }
                if (includedOtherDocuments)
                {
                    break;
                }
            }

            // If the merged line of older debts is present, the user is asked to confirm, because
            // that line is left out of any reference.
            if (includedOtherDocuments && MessageDispatcher.Show(Language.Translate(42961), Language.Translate(32275), MessageButton.YesNo) == MessageResult.No)
            {
                return;
            }

            var cancel = MessageDispatcher.ShowWaitingDialog(Language.Translate(42969));
            var error = new HashSet<string>();
            try
            {
                foreach (CustomerDueDocumentsData d in _values)
                {
                    // Customers with a zero or credit balance get no reference.
                    if (d.TotalAmount <= decimal.Zero)
                    {
                        continue;
                    }
                    string e;
                    d.MBReference = GenerateMbReference(d.DueDocuments, out e);
                    // Each distinct error message is shown once, after all customers have been
                    // processed.
                    if (d.MBReference == null && !string.IsNullOrEmpty(e) && !error.Contains(e))
                    {
                        error.Add(e);
                    }
                }
                cancel.Cancel();

            }
            catch (Exception exc)
            {
                cancel.Cancel();
                MessageDispatcher.ViewMessage(ViewMessageImage.Error, Language.Translate(42972), Language.Translate(42974, exc.Message));
            }

            if (error.Count > 0)
            {
                MessageDispatcher.ViewMessage(ViewMessageImage.Error, Language.Translate(42972), Language.Translate(42978, string.Join("\n", error)));
            }
            if (ReportRefreshed != null)
            {
                ReportRefreshed.Invoke(this, EventArgs.Empty);
            }
        }

        public static MBReference GenerateMbReference(List<DueDocumentsData> dueDocuments, out string error)
        {
            error = null;
            decimal amount = default(decimal);
            var documents = new List<DueDocumentsData>();
            if (dueDocuments != null)
            {
                foreach (DueDocumentsData item in dueDocuments)
                {
                    // The merged line of older debts is recognised only by its translated label
                    // and is never part of a reference.
                    if (item.DocumentIdentifier == Language.Translate(34302))
                    {
                        continue;
                    }
                    var documentIdentifier = new DocumentIdentifier(item.DocumentIdentifier);
                    // Only customer-side invoice types, or a checking-account document whose
                    // default entity type is 0, may be referenced. The first other type sets the
                    // error and stops the loop, so no reference is issued for the whole list.
                    if ((documentIdentifier.TypeEntity.InvoiceType != "FT" && documentIdentifier.TypeEntity.InvoiceType != "NC" && documentIdentifier.TypeEntity.InvoiceType != "ND" && documentIdentifier.TypeEntity.InvoiceType != "FS" && documentIdentifier.TypeEntity.InvoiceType != "VD" && documentIdentifier.TypeEntity.InvoiceType != "FR" && documentIdentifier.TypeEntity.InvoiceType != "RE") && (documentIdentifier.TypeEntity.InvoiceType != "CC" || documentIdentifier.TypeEntity.DefaultEntityType != 0))
                    {
                        error = Language.Translate(42982);
                        break;
                    }
                    amount += item.DocumentDueValue;
                    documents.Add(item);
                }
            }
            
            // A reference is issued only when there is no error, at least one document, and a
            // positive sum. Credit notes carry negative due values and can bring the sum to zero
            // or below.
            if (error == null && documents.Count > 0 && amount > decimal.Zero)
            {
                IMBReferenceService service = GlobalVars.MBReferenceService;
                if (service == null || !service.IsValid)
                {
                    return null;
                }

                // The service entity is expected to be numeric text. If it is not, int.Parse
                // throws here, outside the inner try block.
                var reference = new MBReference(int.Parse(service.Entity), 0, amount);

                // A single document with nothing paid yet is linked directly. Otherwise the
                // reference points to its own Guid and carries the list of document Guids.
                if (documents.Count == 1 && documents[0].DocumentTotalAmount == documents[0].DocumentDueValue)
                {
                    reference.RelatedGuid = documents[0].DocumentGuid;
                    reference.RelationType = MBDocReferenceRelationType.ByDocument;
                }
                else
                {
                    reference.RelatedGuid = reference.Guid;
                    reference.RelationType = MBDocReferenceRelationType.ByGuidList;
                    reference.DocumentGuids = documents.Select(x => x.DocumentGuid).ToList();
                }

                // The hash is computed after the relation data is set.
                reference.GenerateHashCode();

                try
                {
                    bool alreadyExists = false;
                    if (service.ServiceGeneratesReferences)
                    {
                        // When the service creates the reference itself, it is filled with an
                        // expiry one month ahead and then checked for an existing match.
                        service.FillReferenceData(reference, DateTime.Now.AddMonths(1));
                        alreadyExists = MBReferenceGenerator.Exists(ref reference);
                    }
                    else
                    {
                        MBReferenceGenerator.FillGeneratedReference(ref reference, service.SubEntity, true, out alreadyExists);
                    }
                    
                    // A reference is saved only when it is new and has a non-zero number. Any
                    // exception is logged and yields a null reference.
                    if (!alreadyExists && reference.Reference != 0)
                    {
                        new MBReferenceProvider().Save(reference, true);
                    }
                }
                catch (Exception exc)
                {
                    Log.Write(exc);
                    reference = null;
                }
                return reference;
            }
            return null;
        }
    }
}
