namespace RalnoRa.Data {
    
    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    [global::System.Serializable()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.ComponentModel.ToolboxItem(true)]
    [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedDataSetSchema")]
    [global::System.Xml.Serialization.XmlRootAttribute("UserTasksDataSet")]
    [global::System.ComponentModel.Design.HelpKeywordAttribute("vs.data.DataSet")]
    public class UserTasksDataSet : global::System.Data.DataSet {
        private ResourcesDataTable tableResources;
        
        private TaskDependenciesDataTable tableTaskDependencies;
        
        private TasksDataTable tableTasks;

        private TasksDataTable tableTasksReminders;

        private global::System.Data.SchemaSerializationMode _schemaSerializationMode = global::System.Data.SchemaSerializationMode.IncludeSchema;

        public UserTasksDataSet() {
            this.BeginInit();
            this.InitClass();
            global::System.ComponentModel.CollectionChangeEventHandler schemaChangedHandler1 = new global::System.ComponentModel.CollectionChangeEventHandler(this.SchemaChanged);
            base.Tables.CollectionChanged += schemaChangedHandler1;
            base.Relations.CollectionChanged += schemaChangedHandler1;
            this.EndInit();
        }
        
        protected UserTasksDataSet(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : 
                base(info, context, false) {
            if ((this.IsBinarySerialized(info, context) == true)) {
                this.InitVars(false);
                global::System.ComponentModel.CollectionChangeEventHandler schemaChangedHandler1 = new global::System.ComponentModel.CollectionChangeEventHandler(this.SchemaChanged);
                this.Tables.CollectionChanged += schemaChangedHandler1;
                this.Relations.CollectionChanged += schemaChangedHandler1;
                return;
            }
            string strSchema = ((string)(info.GetValue("XmlSchema", typeof(string))));
            if ((this.DetermineSchemaSerializationMode(info, context) == global::System.Data.SchemaSerializationMode.IncludeSchema)) {
                global::System.Data.DataSet ds = new global::System.Data.DataSet();
                ds.ReadXmlSchema(new global::System.Xml.XmlTextReader(new global::System.IO.StringReader(strSchema)));
                if ((ds.Tables["UserTaskResources"] != null)) {
                    base.Tables.Add(new ResourcesDataTable(ds.Tables["UserTaskResources"]));
                }
                if ((ds.Tables["UserTaskDependencies"] != null)) {
                    base.Tables.Add(new TaskDependenciesDataTable(ds.Tables["UserTaskDependencies"]));
                }
                if ((ds.Tables["UserTask"] != null)) {
                    base.Tables.Add(new TasksDataTable(ds.Tables["UserTask"]));
                }
                if ((ds.Tables["UserTaskReminders"] != null))
                {
                    base.Tables.Add(new TasksDataTable(ds.Tables["UserTaskReminders"]));
                }
                this.DataSetName = ds.DataSetName;
                this.Prefix = ds.Prefix;
                this.Namespace = ds.Namespace;
                this.Locale = ds.Locale;
                this.CaseSensitive = ds.CaseSensitive;
                this.EnforceConstraints = ds.EnforceConstraints;
                this.Merge(ds, false, global::System.Data.MissingSchemaAction.Add);
                this.InitVars();
            }
            else {
                this.ReadXmlSchema(new global::System.Xml.XmlTextReader(new global::System.IO.StringReader(strSchema)));
            }
            this.GetSerializationData(info, context);
            global::System.ComponentModel.CollectionChangeEventHandler schemaChangedHandler = new global::System.ComponentModel.CollectionChangeEventHandler(this.SchemaChanged);
            base.Tables.CollectionChanged += schemaChangedHandler;
            this.Relations.CollectionChanged += schemaChangedHandler;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public ResourcesDataTable Resources {
            get {
                return this.tableResources;
            }
            set {
                this.tableResources = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public TaskDependenciesDataTable TaskDependencies {
            get {
                return this.tableTaskDependencies;
            }
            set {
                this.tableTaskDependencies = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public TasksDataTable Tasks {
            get {
                return this.tableTasks;
            }
            set {
                this.tableTasks = value;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public TasksDataTable TasksReminders
        {
            get
            {
                return this.tableTasksReminders;
            }
            set
            {
                this.tableTasksReminders = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.ComponentModel.BrowsableAttribute(true)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Visible)]
        public override global::System.Data.SchemaSerializationMode SchemaSerializationMode {
            get {
                return this._schemaSerializationMode;
            }
            set {
                this._schemaSerializationMode = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public new global::System.Data.DataTableCollection Tables {
            get {
                return base.Tables;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public new global::System.Data.DataRelationCollection Relations {
            get {
                return base.Relations;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        protected override void InitializeDerivedDataSet() {
            this.BeginInit();
            this.InitClass();
            this.EndInit();
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        public override global::System.Data.DataSet Clone() {
            UserTasksDataSet cln = ((UserTasksDataSet)(base.Clone()));
            cln.InitVars();
            cln.SchemaSerializationMode = this.SchemaSerializationMode;
            return cln;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        protected override bool ShouldSerializeTables() {
            return false;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        protected override bool ShouldSerializeRelations() {
            return false;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        protected override void ReadXmlSerializable(global::System.Xml.XmlReader reader) {
            if ((this.DetermineSchemaSerializationMode(reader) == global::System.Data.SchemaSerializationMode.IncludeSchema)) {
                this.Reset();
                global::System.Data.DataSet ds = new global::System.Data.DataSet();
                ds.ReadXml(reader);
                if ((ds.Tables["UserTaskResources"] != null)) {
                    base.Tables.Add(new ResourcesDataTable(ds.Tables["UserTaskResources"]));
                }
                if ((ds.Tables["UserTaskDependencies"] != null)) {
                    base.Tables.Add(new TaskDependenciesDataTable(ds.Tables["UserTaskDependencies"]));
                }
                if ((ds.Tables["UserTask"] != null)) {
                    base.Tables.Add(new TasksDataTable(ds.Tables["UserTask"]));
                }
                if ((ds.Tables["UserTaskReminders"] != null))
                {
                    base.Tables.Add(new TasksDataTable(ds.Tables["UserTaskReminders"]));
                }
                this.DataSetName = ds.DataSetName;
                this.Prefix = ds.Prefix;
                this.Namespace = ds.Namespace;
                this.Locale = ds.Locale;
                this.CaseSensitive = ds.CaseSensitive;
                this.EnforceConstraints = ds.EnforceConstraints;
                this.Merge(ds, false, global::System.Data.MissingSchemaAction.Add);
                this.InitVars();
            }
            else {
                this.ReadXml(reader);
                this.InitVars();
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCode()]
        protected override global::System.Xml.Schema.XmlSchema GetSchemaSerializable() {
            global::System.IO.MemoryStream stream = new global::System.IO.MemoryStream();
            this.WriteXmlSchema(new global::System.Xml.XmlTextWriter(stream, null));
            stream.Position = 0;
            return global::System.Xml.Schema.XmlSchema.Read(new global::System.Xml.XmlTextReader(stream), null);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        internal void InitVars() {
            this.InitVars(true);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        internal void InitVars(bool initTable) {
            this.tableResources = ((ResourcesDataTable)(base.Tables["UserTaskResources"]));
            if ((initTable == true)) {
                if ((this.tableResources != null)) {
                    this.tableResources.InitVars();
                }
            }
            this.tableTaskDependencies = ((TaskDependenciesDataTable)(base.Tables["UserTaskDependencies"]));
            if ((initTable == true)) {
                if ((this.tableTaskDependencies != null)) {
                    this.tableTaskDependencies.InitVars();
                }
            }
            this.tableTasks = ((TasksDataTable)(base.Tables["UserTask"]));
            if ((initTable == true)) {
                if ((this.tableTasks != null)) {
                    this.tableTasks.InitVars();
                }
            }

            this.tableTasksReminders = ((TasksDataTable)(base.Tables["UserTaskReminders"]));
            if ((initTable == true))
            {
                if ((this.tableTasksReminders != null))
                {
                    this.tableTasksReminders.InitVars();
                }
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private void InitClass() {
            this.DataSetName = "TasksDataSet";
            this.Prefix = "";
            this.Namespace = "http://tempuri.org/TasksDataSet1.xsd";
            this.EnforceConstraints = true;
            this.SchemaSerializationMode = global::System.Data.SchemaSerializationMode.IncludeSchema;
            this.tableResources = new ResourcesDataTable();
            base.Tables.Add(this.tableResources);
            this.tableTaskDependencies = new TaskDependenciesDataTable();
            base.Tables.Add(this.tableTaskDependencies);
            this.tableTasks = new TasksDataTable();
            base.Tables.Add(this.tableTasks);

            this.tableTasksReminders = new TasksDataTable("UserTaskReminders");
            base.Tables.Add(this.tableTasksReminders);
        }

        [global::System.Diagnostics.DebuggerNonUserCode()]
        private bool ShouldSerializeResources() {
            return false;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private bool ShouldSerializeTaskDependencies() {
            return false;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private bool ShouldSerializeTasks() {
            return false;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private void SchemaChanged(object sender, global::System.ComponentModel.CollectionChangeEventArgs e) {
            if ((e.Action == global::System.ComponentModel.CollectionChangeAction.Remove)) {
                this.InitVars();
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        public static global::System.Xml.Schema.XmlSchemaComplexType GetTypedDataSetSchema(global::System.Xml.Schema.XmlSchemaSet xs) {
            UserTasksDataSet ds = new UserTasksDataSet();
            global::System.Xml.Schema.XmlSchemaComplexType type = new global::System.Xml.Schema.XmlSchemaComplexType();
            global::System.Xml.Schema.XmlSchemaSequence sequence = new global::System.Xml.Schema.XmlSchemaSequence();
            global::System.Xml.Schema.XmlSchemaAny any = new global::System.Xml.Schema.XmlSchemaAny();
            any.Namespace = ds.Namespace;
            sequence.Items.Add(any);
            type.Particle = sequence;
            global::System.Xml.Schema.XmlSchema dsSchema = ds.GetSchemaSerializable();
            if (xs.Contains(dsSchema.TargetNamespace)) {
                global::System.IO.MemoryStream s1 = new global::System.IO.MemoryStream();
                global::System.IO.MemoryStream s2 = new global::System.IO.MemoryStream();
                try {
                    global::System.Xml.Schema.XmlSchema schema = null;
                    dsSchema.Write(s1);
                    for (global::System.Collections.IEnumerator schemas = xs.Schemas(dsSchema.TargetNamespace).GetEnumerator(); schemas.MoveNext(); ) {
                        schema = ((global::System.Xml.Schema.XmlSchema)(schemas.Current));
                        s2.SetLength(0);
                        schema.Write(s2);
                        if ((s1.Length == s2.Length)) {
                            s1.Position = 0;
                            s2.Position = 0;
                            for (; ((s1.Position != s1.Length) 
                                        && (s1.ReadByte() == s2.ReadByte())); ) {
                                ;
                            }
                            if ((s1.Position == s1.Length)) {
                                return type;
                            }
                        }
                    }
                }
                finally {
                    if ((s1 != null)) {
                        s1.Close();
                    }
                    if ((s2 != null)) {
                        s2.Close();
                    }
                }
            }
            xs.Add(dsSchema);
            return type;
        }

        [global::System.CLSCompliantAttribute(false)]
        public delegate void ResourcesRowChangeEventHandler(object sender, ResourcesRowChangeEvent e);
        
        [global::System.CLSCompliantAttribute(false)]
        public delegate void TaskDependenciesRowChangeEventHandler(object sender, TaskDependenciesRowChangeEvent e);

        [global::System.CLSCompliantAttribute(false)]
        public delegate void TasksRowChangeEventHandler(object sender, TasksRowChangeEvent e);
        
        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        [global::System.Serializable()]
        [global::System.ComponentModel.DesignerCategoryAttribute("code")]
        [global::System.ComponentModel.ToolboxItem(true)]
        [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedTableSchema")]
        [global::System.CLSCompliantAttribute(false)]
        public class ResourcesDataTable : global::System.Data.TypedTableBase<ResourcesRow> {
            
            private global::System.Data.DataColumn columnId;
            
            private global::System.Data.DataColumn columnParentId;
            
            private global::System.Data.DataColumn columnDescription;
            
            private global::System.Data.DataColumn columnDaysPlanned;
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public ResourcesDataTable() {
                this.TableName = "UserTaskResources";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal ResourcesDataTable(global::System.Data.DataTable table) {
                this.TableName = table.TableName;
                if ((table.CaseSensitive != table.DataSet.CaseSensitive)) {
                    this.CaseSensitive = table.CaseSensitive;
                }
                if ((table.Locale.ToString() != table.DataSet.Locale.ToString())) {
                    this.Locale = table.Locale;
                }
                if ((table.Namespace != table.DataSet.Namespace)) {
                    this.Namespace = table.Namespace;
                }
                this.Prefix = table.Prefix;
                this.MinimumCapacity = table.MinimumCapacity;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected ResourcesDataTable(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : 
                    base(info, context) {
                this.InitVars();
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public global::System.Data.DataColumn IdColumn {
                get {
                    return this.columnId;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCode()]
            public global::System.Data.DataColumn ParentIdColumn {
                get {
                    return this.columnParentId;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public global::System.Data.DataColumn DescriptionColumn {
                get {
                    return this.columnDescription;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public global::System.Data.DataColumn DaysPlannedColumn {
                get {
                    return this.columnDaysPlanned;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            [global::System.ComponentModel.Browsable(false)]
            public int Count {
                get {
                    return this.Rows.Count;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public ResourcesRow this[int index] {
                get {
                    return ((ResourcesRow)(this.Rows[index]));
                }
            }
            
            [method: global::System.Diagnostics.DebuggerNonUserCode()]
            public event ResourcesRowChangeEventHandler ResourcesRowChanging;
            
            [method: global::System.Diagnostics.DebuggerNonUserCode()]
            public event ResourcesRowChangeEventHandler ResourcesRowChanged;
            
            [method: global::System.Diagnostics.DebuggerNonUserCode()]
            public event ResourcesRowChangeEventHandler ResourcesRowDeleting;
            
            [method: global::System.Diagnostics.DebuggerNonUserCode()]
            public event ResourcesRowChangeEventHandler ResourcesRowDeleted;
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public void AddResourcesRow(ResourcesRow row) {
                this.Rows.Add(row);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public ResourcesRow AddResourcesRow(int ParentId, string Description, int DaysPlanned) {
                ResourcesRow rowResourcesRow = ((ResourcesRow)(this.NewRow()));
                object[] columnValuesArray = new object[] {
                        null,
                        ParentId,
                        Description,
                        DaysPlanned};
                rowResourcesRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowResourcesRow);
                return rowResourcesRow;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public ResourcesRow FindById(int Id) {
                return ((ResourcesRow)(this.Rows.Find(new object[] {
                            Id})));
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public override global::System.Data.DataTable Clone() {
                ResourcesDataTable cln = ((ResourcesDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override global::System.Data.DataTable CreateInstance() {
                return new ResourcesDataTable();
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal void InitVars() {
                this.columnId = base.Columns["Id"];
                this.columnParentId = base.Columns["ParentId"];
                this.columnDescription = base.Columns["Description"];
                this.columnDaysPlanned = base.Columns["DaysPlanned"];
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            private void InitClass() {
                this.columnId = new global::System.Data.DataColumn("Id", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnId);
                this.columnParentId = new global::System.Data.DataColumn("ParentId", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnParentId);
                this.columnDescription = new global::System.Data.DataColumn("Description", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDescription);
                this.columnDaysPlanned = new global::System.Data.DataColumn("DaysPlanned", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDaysPlanned);
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {
                                this.columnId}, true));
                this.columnId.AutoIncrement = true;
                this.columnId.AutoIncrementSeed = -1;
                this.columnId.AutoIncrementStep = -1;
                this.columnId.AllowDBNull = false;
                this.columnId.Unique = true;
                this.columnDescription.MaxLength = 536870910;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public ResourcesRow NewResourcesRow() {
                return ((ResourcesRow)(this.NewRow()));
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new ResourcesRow(builder);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override global::System.Type GetRowType() {
                return typeof(ResourcesRow);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override void OnRowChanged(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanged(e);
                if ((this.ResourcesRowChanged != null)) {
                    this.ResourcesRowChanged(this, new ResourcesRowChangeEvent(((ResourcesRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override void OnRowChanging(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanging(e);
                if ((this.ResourcesRowChanging != null)) {
                    this.ResourcesRowChanging(this, new ResourcesRowChangeEvent(((ResourcesRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override void OnRowDeleted(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleted(e);
                if ((this.ResourcesRowDeleted != null)) {
                    this.ResourcesRowDeleted(this, new ResourcesRowChangeEvent(((ResourcesRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override void OnRowDeleting(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleting(e);
                if ((this.ResourcesRowDeleting != null)) {
                    this.ResourcesRowDeleting(this, new ResourcesRowChangeEvent(((ResourcesRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public void RemoveResourcesRow(ResourcesRow row) {
                this.Rows.Remove(row);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public static global::System.Xml.Schema.XmlSchemaComplexType GetTypedTableSchema(global::System.Xml.Schema.XmlSchemaSet xs) {
                global::System.Xml.Schema.XmlSchemaComplexType type = new global::System.Xml.Schema.XmlSchemaComplexType();
                global::System.Xml.Schema.XmlSchemaSequence sequence = new global::System.Xml.Schema.XmlSchemaSequence();
                UserTasksDataSet ds = new UserTasksDataSet();
                global::System.Xml.Schema.XmlSchemaAny any1 = new global::System.Xml.Schema.XmlSchemaAny();
                any1.Namespace = "http://www.w3.org/2001/XMLSchema";
                any1.MinOccurs = new decimal(0);
                any1.MaxOccurs = decimal.MaxValue;
                any1.ProcessContents = global::System.Xml.Schema.XmlSchemaContentProcessing.Lax;
                sequence.Items.Add(any1);
                global::System.Xml.Schema.XmlSchemaAny any2 = new global::System.Xml.Schema.XmlSchemaAny();
                any2.Namespace = "urn:schemas-microsoft-com:xml-diffgram-v1";
                any2.MinOccurs = new decimal(1);
                any2.ProcessContents = global::System.Xml.Schema.XmlSchemaContentProcessing.Lax;
                sequence.Items.Add(any2);
                global::System.Xml.Schema.XmlSchemaAttribute attribute1 = new global::System.Xml.Schema.XmlSchemaAttribute();
                attribute1.Name = "namespace";
                attribute1.FixedValue = ds.Namespace;
                type.Attributes.Add(attribute1);
                global::System.Xml.Schema.XmlSchemaAttribute attribute2 = new global::System.Xml.Schema.XmlSchemaAttribute();
                attribute2.Name = "tableTypeName";
                attribute2.FixedValue = "ResourcesDataTable";
                type.Attributes.Add(attribute2);
                type.Particle = sequence;
                global::System.Xml.Schema.XmlSchema dsSchema = ds.GetSchemaSerializable();
                if (xs.Contains(dsSchema.TargetNamespace)) {
                    global::System.IO.MemoryStream s1 = new global::System.IO.MemoryStream();
                    global::System.IO.MemoryStream s2 = new global::System.IO.MemoryStream();
                    try {
                        global::System.Xml.Schema.XmlSchema schema = null;
                        dsSchema.Write(s1);
                        for (global::System.Collections.IEnumerator schemas = xs.Schemas(dsSchema.TargetNamespace).GetEnumerator(); schemas.MoveNext(); ) {
                            schema = ((global::System.Xml.Schema.XmlSchema)(schemas.Current));
                            s2.SetLength(0);
                            schema.Write(s2);
                            if ((s1.Length == s2.Length)) {
                                s1.Position = 0;
                                s2.Position = 0;
                                for (; ((s1.Position != s1.Length) 
                                            && (s1.ReadByte() == s2.ReadByte())); ) {
                                    ;
                                }
                                if ((s1.Position == s1.Length)) {
                                    return type;
                                }
                            }
                        }
                    }
                    finally {
                        if ((s1 != null)) {
                            s1.Close();
                        }
                        if ((s2 != null)) {
                            s2.Close();
                        }
                    }
                }
                xs.Add(dsSchema);
                return type;
            }
        }
        
        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        [global::System.Serializable()]
        [global::System.ComponentModel.DesignerCategoryAttribute("code")]
        [global::System.ComponentModel.ToolboxItem(true)]
        [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedTableSchema")]
        [global::System.CLSCompliantAttribute(false)]
        public class TaskDependenciesDataTable : global::System.Data.TypedTableBase<TaskDependenciesRow> {
            
            private global::System.Data.DataColumn columnId;
            
            private global::System.Data.DataColumn columnParent;
            
            private global::System.Data.DataColumn columnDependent;
            
            private global::System.Data.DataColumn columnType;
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public TaskDependenciesDataTable() {
                this.TableName = "UserTaskDependencies";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal TaskDependenciesDataTable(global::System.Data.DataTable table) {
                this.TableName = table.TableName;
                if ((table.CaseSensitive != table.DataSet.CaseSensitive)) {
                    this.CaseSensitive = table.CaseSensitive;
                }
                if ((table.Locale.ToString() != table.DataSet.Locale.ToString())) {
                    this.Locale = table.Locale;
                }
                if ((table.Namespace != table.DataSet.Namespace)) {
                    this.Namespace = table.Namespace;
                }
                this.Prefix = table.Prefix;
                this.MinimumCapacity = table.MinimumCapacity;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected TaskDependenciesDataTable(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : 
                    base(info, context) {
                this.InitVars();
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public global::System.Data.DataColumn IdColumn {
                get {
                    return this.columnId;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public global::System.Data.DataColumn ParentColumn {
                get {
                    return this.columnParent;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public global::System.Data.DataColumn DependentColumn {
                get {
                    return this.columnDependent;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public global::System.Data.DataColumn TypeColumn {
                get {
                    return this.columnType;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            [global::System.ComponentModel.Browsable(false)]
            public int Count {
                get {
                    return this.Rows.Count;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public TaskDependenciesRow this[int index] {
                get {
                    return ((TaskDependenciesRow)(this.Rows[index]));
                }
            }
            
            [method: global::System.Diagnostics.DebuggerNonUserCode()]
            public event TaskDependenciesRowChangeEventHandler TaskDependenciesRowChanging;
            
            [method: global::System.Diagnostics.DebuggerNonUserCode()]
            public event TaskDependenciesRowChangeEventHandler TaskDependenciesRowChanged;
            
            [method: global::System.Diagnostics.DebuggerNonUserCode()]
            public event TaskDependenciesRowChangeEventHandler TaskDependenciesRowDeleting;
            
            [method: global::System.Diagnostics.DebuggerNonUserCode()]
            public event TaskDependenciesRowChangeEventHandler TaskDependenciesRowDeleted;
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public void AddTaskDependenciesRow(TaskDependenciesRow row) {
                this.Rows.Add(row);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public TaskDependenciesRow AddTaskDependenciesRow(int Parent, int Dependent, int Type) {
                TaskDependenciesRow rowTaskDependenciesRow = ((TaskDependenciesRow)(this.NewRow()));
                object[] columnValuesArray = new object[] {
                        null,
                        Parent,
                        Dependent,
                        Type};
                rowTaskDependenciesRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowTaskDependenciesRow);
                return rowTaskDependenciesRow;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public TaskDependenciesRow FindById(int Id) {
                return ((TaskDependenciesRow)(this.Rows.Find(new object[] {
                            Id})));
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public override global::System.Data.DataTable Clone() {
                TaskDependenciesDataTable cln = ((TaskDependenciesDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override global::System.Data.DataTable CreateInstance() {
                return new TaskDependenciesDataTable();
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal void InitVars() {
                this.columnId = base.Columns["Id"];
                this.columnParent = base.Columns["Parent"];
                this.columnDependent = base.Columns["Dependent"];
                this.columnType = base.Columns["Type"];
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            private void InitClass() {
                this.columnId = new global::System.Data.DataColumn("Id", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnId);
                this.columnParent = new global::System.Data.DataColumn("Parent", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnParent);
                this.columnDependent = new global::System.Data.DataColumn("Dependent", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDependent);
                this.columnType = new global::System.Data.DataColumn("Type", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnType);
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {
                                this.columnId}, true));
                this.columnId.AutoIncrement = true;
                this.columnId.AutoIncrementSeed = -1;
                this.columnId.AutoIncrementStep = -1;
                this.columnId.AllowDBNull = false;
                this.columnId.Unique = true;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public TaskDependenciesRow NewTaskDependenciesRow() {
                return ((TaskDependenciesRow)(this.NewRow()));
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new TaskDependenciesRow(builder);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override global::System.Type GetRowType() {
                return typeof(TaskDependenciesRow);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override void OnRowChanged(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanged(e);
                if ((this.TaskDependenciesRowChanged != null)) {
                    this.TaskDependenciesRowChanged(this, new TaskDependenciesRowChangeEvent(((TaskDependenciesRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override void OnRowChanging(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanging(e);
                if ((this.TaskDependenciesRowChanging != null)) {
                    this.TaskDependenciesRowChanging(this, new TaskDependenciesRowChangeEvent(((TaskDependenciesRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override void OnRowDeleted(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleted(e);
                if ((this.TaskDependenciesRowDeleted != null)) {
                    this.TaskDependenciesRowDeleted(this, new TaskDependenciesRowChangeEvent(((TaskDependenciesRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override void OnRowDeleting(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleting(e);
                if ((this.TaskDependenciesRowDeleting != null)) {
                    this.TaskDependenciesRowDeleting(this, new TaskDependenciesRowChangeEvent(((TaskDependenciesRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public void RemoveTaskDependenciesRow(TaskDependenciesRow row) {
                this.Rows.Remove(row);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public static global::System.Xml.Schema.XmlSchemaComplexType GetTypedTableSchema(global::System.Xml.Schema.XmlSchemaSet xs) {
                global::System.Xml.Schema.XmlSchemaComplexType type = new global::System.Xml.Schema.XmlSchemaComplexType();
                global::System.Xml.Schema.XmlSchemaSequence sequence = new global::System.Xml.Schema.XmlSchemaSequence();
                UserTasksDataSet ds = new UserTasksDataSet();
                global::System.Xml.Schema.XmlSchemaAny any1 = new global::System.Xml.Schema.XmlSchemaAny();
                any1.Namespace = "http://www.w3.org/2001/XMLSchema";
                any1.MinOccurs = new decimal(0);
                any1.MaxOccurs = decimal.MaxValue;
                any1.ProcessContents = global::System.Xml.Schema.XmlSchemaContentProcessing.Lax;
                sequence.Items.Add(any1);
                global::System.Xml.Schema.XmlSchemaAny any2 = new global::System.Xml.Schema.XmlSchemaAny();
                any2.Namespace = "urn:schemas-microsoft-com:xml-diffgram-v1";
                any2.MinOccurs = new decimal(1);
                any2.ProcessContents = global::System.Xml.Schema.XmlSchemaContentProcessing.Lax;
                sequence.Items.Add(any2);
                global::System.Xml.Schema.XmlSchemaAttribute attribute1 = new global::System.Xml.Schema.XmlSchemaAttribute();
                attribute1.Name = "namespace";
                attribute1.FixedValue = ds.Namespace;
                type.Attributes.Add(attribute1);
                global::System.Xml.Schema.XmlSchemaAttribute attribute2 = new global::System.Xml.Schema.XmlSchemaAttribute();
                attribute2.Name = "tableTypeName";
                attribute2.FixedValue = "TaskDependenciesDataTable";
                type.Attributes.Add(attribute2);
                type.Particle = sequence;
                global::System.Xml.Schema.XmlSchema dsSchema = ds.GetSchemaSerializable();
                if (xs.Contains(dsSchema.TargetNamespace)) {
                    global::System.IO.MemoryStream s1 = new global::System.IO.MemoryStream();
                    global::System.IO.MemoryStream s2 = new global::System.IO.MemoryStream();
                    try {
                        global::System.Xml.Schema.XmlSchema schema = null;
                        dsSchema.Write(s1);
                        for (global::System.Collections.IEnumerator schemas = xs.Schemas(dsSchema.TargetNamespace).GetEnumerator(); schemas.MoveNext(); ) {
                            schema = ((global::System.Xml.Schema.XmlSchema)(schemas.Current));
                            s2.SetLength(0);
                            schema.Write(s2);
                            if ((s1.Length == s2.Length)) {
                                s1.Position = 0;
                                s2.Position = 0;
                                for (; ((s1.Position != s1.Length) 
                                            && (s1.ReadByte() == s2.ReadByte())); ) {
                                    ;
                                }
                                if ((s1.Position == s1.Length)) {
                                    return type;
                                }
                            }
                        }
                    }
                    finally {
                        if ((s1 != null)) {
                            s1.Close();
                        }
                        if ((s2 != null)) {
                            s2.Close();
                        }
                    }
                }
                xs.Add(dsSchema);
                return type;
            }
        }
        
        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        [global::System.Serializable()]
        [global::System.ComponentModel.DesignerCategoryAttribute("code")]
        [global::System.ComponentModel.ToolboxItem(true)]
        [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedTableSchema")]
        [global::System.CLSCompliantAttribute(false)]
        public class TasksDataTable : global::System.Data.TypedTableBase<TasksRow> {
            
            private global::System.Data.DataColumn columnId;
            
            private global::System.Data.DataColumn columnResourceId;
            
            private global::System.Data.DataColumn columnSubject;
            
            private global::System.Data.DataColumn columnDescription;
            
            private global::System.Data.DataColumn columnStartTime;
            
            private global::System.Data.DataColumn columnEndTime;
            
            private global::System.Data.DataColumn columnAllDay;
            
            private global::System.Data.DataColumn columnLabel;
            
            private global::System.Data.DataColumn columnLocation;
            
            private global::System.Data.DataColumn columnPercentComplete;
            
            private global::System.Data.DataColumn columnRecurrenceInfo;
            
            private global::System.Data.DataColumn columnReminderInfo;
            
            private global::System.Data.DataColumn columnEventType;
            
            private global::System.Data.DataColumn columnAssignTo;
            
            private global::System.Data.DataColumn columnFollowUp;
            
            private global::System.Data.DataColumn columnPriority;
            
            private global::System.Data.DataColumn columnCreateUser;
            
            private global::System.Data.DataColumn columnCreateDate;
            
            private global::System.Data.DataColumn columnChangeUser;
            
            private global::System.Data.DataColumn columnSyncStamp;
            
            private global::System.Data.DataColumn columnHasFiles;

            private global::System.Data.DataColumn columnEstimatedDays;

            [global::System.Diagnostics.DebuggerNonUserCode()]
            public TasksDataTable(string tableName = null) {
                this.TableName = string.IsNullOrEmpty(tableName) ? "UserTask" : tableName;
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal TasksDataTable(global::System.Data.DataTable table) {
                this.TableName = table.TableName;
                if ((table.CaseSensitive != table.DataSet.CaseSensitive)) {
                    this.CaseSensitive = table.CaseSensitive;
                }
                if ((table.Locale.ToString() != table.DataSet.Locale.ToString())) {
                    this.Locale = table.Locale;
                }
                if ((table.Namespace != table.DataSet.Namespace)) {
                    this.Namespace = table.Namespace;
                }
                this.Prefix = table.Prefix;
                this.MinimumCapacity = table.MinimumCapacity;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected TasksDataTable(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : 
                    base(info, context) {
                this.InitVars();
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public global::System.Data.DataColumn IdColumn {
                get {
                    return this.columnId;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public global::System.Data.DataColumn ResourceIdColumn {
                get {
                    return this.columnResourceId;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public global::System.Data.DataColumn SubjectColumn {
                get {
                    return this.columnSubject;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public global::System.Data.DataColumn DescriptionColumn {
                get {
                    return this.columnDescription;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public global::System.Data.DataColumn StartTimeColumn {
                get {
                    return this.columnStartTime;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public global::System.Data.DataColumn EndTimeColumn {
                get {
                    return this.columnEndTime;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public global::System.Data.DataColumn AllDayColumn {
                get {
                    return this.columnAllDay;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public global::System.Data.DataColumn LabelColumn {
                get {
                    return this.columnLabel;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public global::System.Data.DataColumn LocationColumn {
                get {
                    return this.columnLocation;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public global::System.Data.DataColumn PercentCompleteColumn {
                get {
                    return this.columnPercentComplete;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public global::System.Data.DataColumn RecurrenceInfoColumn {
                get {
                    return this.columnRecurrenceInfo;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public global::System.Data.DataColumn ReminderInfoColumn {
                get {
                    return this.columnReminderInfo;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public global::System.Data.DataColumn EventTypeColumn {
                get {
                    return this.columnEventType;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public global::System.Data.DataColumn AssignToColumn {
                get {
                    return this.columnAssignTo;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public global::System.Data.DataColumn FollowUpColumn {
                get {
                    return this.columnFollowUp;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public global::System.Data.DataColumn PriorityColumn {
                get {
                    return this.columnPriority;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public global::System.Data.DataColumn CreateUserColumn {
                get {
                    return this.columnCreateUser;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public global::System.Data.DataColumn CreateDateColumn {
                get {
                    return this.columnCreateDate;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public global::System.Data.DataColumn ChangeUserColumn {
                get {
                    return this.columnChangeUser;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public global::System.Data.DataColumn SyncStampColumn {
                get {
                    return this.columnSyncStamp;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public global::System.Data.DataColumn HasFilesColumn {
                get {
                    return this.columnHasFiles;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCode()]
            public global::System.Data.DataColumn EstimatedDaysColumn {
                get {
                    return this.columnEstimatedDays;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCode()]
            [global::System.ComponentModel.Browsable(false)]
            public int Count {
                get {
                    return this.Rows.Count;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public TasksRow this[int index] {
                get {
                    return ((TasksRow)(this.Rows[index]));
                }
            }
            
            [method: global::System.Diagnostics.DebuggerNonUserCode()]
            public event TasksRowChangeEventHandler TasksRowChanging;
            
            [method: global::System.Diagnostics.DebuggerNonUserCode()]
            public event TasksRowChangeEventHandler TasksRowChanged;
            
            [method: global::System.Diagnostics.DebuggerNonUserCode()]
            public event TasksRowChangeEventHandler TasksRowDeleting;
            
            [method: global::System.Diagnostics.DebuggerNonUserCode()]
            public event TasksRowChangeEventHandler TasksRowDeleted;
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public void AddTasksRow(TasksRow row) {
                this.Rows.Add(row);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public TasksRow FindById(int Id) {
                return ((TasksRow)(this.Rows.Find(new object[] {
                            Id})));
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public override global::System.Data.DataTable Clone() {
                TasksDataTable cln = ((TasksDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override global::System.Data.DataTable CreateInstance() {
                return new TasksDataTable();
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal void InitVars() {
                this.columnId = base.Columns["Id"];
                this.columnResourceId = base.Columns["ResourceId"];
                this.columnSubject = base.Columns["Subject"];
                this.columnDescription = base.Columns["Description"];
                this.columnStartTime = base.Columns["StartTime"];
                this.columnEndTime = base.Columns["EndTime"];
                this.columnAllDay = base.Columns["AllDay"];
                this.columnLabel = base.Columns["Label"];
                this.columnLocation = base.Columns["Location"];
                this.columnPercentComplete = base.Columns["PercentComplete"];
                this.columnRecurrenceInfo = base.Columns["RecurrenceInfo"];
                this.columnReminderInfo = base.Columns["ReminderInfo"];
                this.columnEventType = base.Columns["EventType"];
                this.columnAssignTo = base.Columns["AssignTo"];
                this.columnFollowUp = base.Columns["FollowUp"];
                this.columnPriority = base.Columns["Priority"];
                this.columnCreateUser = base.Columns["CreateUser"];
                this.columnCreateDate = base.Columns["CreateDate"];
                this.columnChangeUser = base.Columns["ChangeUser"];
                this.columnSyncStamp = base.Columns["SyncStamp"];
                this.columnHasFiles = base.Columns["HasFiles"];
                this.columnEstimatedDays = base.Columns["EstimatedDays"];
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            private void InitClass() {
                this.columnId = new global::System.Data.DataColumn("Id", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnId);
                this.columnResourceId = new global::System.Data.DataColumn("ResourceId", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnResourceId);
                this.columnSubject = new global::System.Data.DataColumn("Subject", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSubject);
                this.columnDescription = new global::System.Data.DataColumn("Description", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDescription);
                this.columnStartTime = new global::System.Data.DataColumn("StartTime", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnStartTime);
                this.columnEndTime = new global::System.Data.DataColumn("EndTime", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnEndTime);
                this.columnAllDay = new global::System.Data.DataColumn("AllDay", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnAllDay);
                this.columnLabel = new global::System.Data.DataColumn("Label", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLabel);
                this.columnLocation = new global::System.Data.DataColumn("Location", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLocation);
                this.columnPercentComplete = new global::System.Data.DataColumn("PercentComplete", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnPercentComplete);
                this.columnRecurrenceInfo = new global::System.Data.DataColumn("RecurrenceInfo", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnRecurrenceInfo);
                this.columnReminderInfo = new global::System.Data.DataColumn("ReminderInfo", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnReminderInfo);
                this.columnEventType = new global::System.Data.DataColumn("EventType", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnEventType);
                this.columnAssignTo = new global::System.Data.DataColumn("AssignTo", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnAssignTo);
                this.columnFollowUp = new global::System.Data.DataColumn("FollowUp", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnFollowUp);
                this.columnPriority = new global::System.Data.DataColumn("Priority", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnPriority);
                this.columnCreateUser = new global::System.Data.DataColumn("CreateUser", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCreateUser);
                this.columnCreateDate = new global::System.Data.DataColumn("CreateDate", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCreateDate);
                this.columnChangeUser = new global::System.Data.DataColumn("ChangeUser", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnChangeUser);
                this.columnSyncStamp = new global::System.Data.DataColumn("SyncStamp", typeof(global::System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSyncStamp);
                this.columnHasFiles = new global::System.Data.DataColumn("HasFiles", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnHasFiles);
                this.columnEstimatedDays = new global::System.Data.DataColumn("EstimatedDays", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnEstimatedDays);
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {
                                this.columnId}, true));
                this.columnId.AutoIncrement = true;
                this.columnId.AutoIncrementSeed = -1;
                this.columnId.AutoIncrementStep = -1;
                this.columnId.AllowDBNull = false;
                this.columnId.Unique = true;
                this.columnSubject.MaxLength = 255;
                this.columnDescription.MaxLength = 536870910;
                this.columnLocation.MaxLength = 255;
                this.columnRecurrenceInfo.MaxLength = 536870910;
                this.columnReminderInfo.MaxLength = 536870910;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public TasksRow NewTasksRow() {
                return ((TasksRow)(this.NewRow()));
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new TasksRow(builder);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override global::System.Type GetRowType() {
                return typeof(TasksRow);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override void OnRowChanged(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanged(e);
                if ((this.TasksRowChanged != null)) {
                    this.TasksRowChanged(this, new TasksRowChangeEvent(((TasksRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override void OnRowChanging(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanging(e);
                if ((this.TasksRowChanging != null)) {
                    this.TasksRowChanging(this, new TasksRowChangeEvent(((TasksRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override void OnRowDeleted(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleted(e);
                if ((this.TasksRowDeleted != null)) {
                    this.TasksRowDeleted(this, new TasksRowChangeEvent(((TasksRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            protected override void OnRowDeleting(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleting(e);
                if ((this.TasksRowDeleting != null)) {
                    this.TasksRowDeleting(this, new TasksRowChangeEvent(((TasksRow)(e.Row)), e.Action));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public void RemoveTasksRow(TasksRow row) {
                this.Rows.Remove(row);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public static global::System.Xml.Schema.XmlSchemaComplexType GetTypedTableSchema(global::System.Xml.Schema.XmlSchemaSet xs) {
                global::System.Xml.Schema.XmlSchemaComplexType type = new global::System.Xml.Schema.XmlSchemaComplexType();
                global::System.Xml.Schema.XmlSchemaSequence sequence = new global::System.Xml.Schema.XmlSchemaSequence();
                UserTasksDataSet ds = new UserTasksDataSet();
                global::System.Xml.Schema.XmlSchemaAny any1 = new global::System.Xml.Schema.XmlSchemaAny();
                any1.Namespace = "http://www.w3.org/2001/XMLSchema";
                any1.MinOccurs = new decimal(0);
                any1.MaxOccurs = decimal.MaxValue;
                any1.ProcessContents = global::System.Xml.Schema.XmlSchemaContentProcessing.Lax;
                sequence.Items.Add(any1);
                global::System.Xml.Schema.XmlSchemaAny any2 = new global::System.Xml.Schema.XmlSchemaAny();
                any2.Namespace = "urn:schemas-microsoft-com:xml-diffgram-v1";
                any2.MinOccurs = new decimal(1);
                any2.ProcessContents = global::System.Xml.Schema.XmlSchemaContentProcessing.Lax;
                sequence.Items.Add(any2);
                global::System.Xml.Schema.XmlSchemaAttribute attribute1 = new global::System.Xml.Schema.XmlSchemaAttribute();
                attribute1.Name = "namespace";
                attribute1.FixedValue = ds.Namespace;
                type.Attributes.Add(attribute1);
                global::System.Xml.Schema.XmlSchemaAttribute attribute2 = new global::System.Xml.Schema.XmlSchemaAttribute();
                attribute2.Name = "tableTypeName";
                attribute2.FixedValue = "TasksDataTable";
                type.Attributes.Add(attribute2);
                type.Particle = sequence;
                global::System.Xml.Schema.XmlSchema dsSchema = ds.GetSchemaSerializable();
                if (xs.Contains(dsSchema.TargetNamespace)) {
                    global::System.IO.MemoryStream s1 = new global::System.IO.MemoryStream();
                    global::System.IO.MemoryStream s2 = new global::System.IO.MemoryStream();
                    try {
                        global::System.Xml.Schema.XmlSchema schema = null;
                        dsSchema.Write(s1);
                        for (global::System.Collections.IEnumerator schemas = xs.Schemas(dsSchema.TargetNamespace).GetEnumerator(); schemas.MoveNext(); ) {
                            schema = ((global::System.Xml.Schema.XmlSchema)(schemas.Current));
                            s2.SetLength(0);
                            schema.Write(s2);
                            if ((s1.Length == s2.Length)) {
                                s1.Position = 0;
                                s2.Position = 0;
                                for (; ((s1.Position != s1.Length) 
                                            && (s1.ReadByte() == s2.ReadByte())); ) {
                                    ;
                                }
                                if ((s1.Position == s1.Length)) {
                                    return type;
                                }
                            }
                        }
                    }
                    finally {
                        if ((s1 != null)) {
                            s1.Close();
                        }
                        if ((s2 != null)) {
                            s2.Close();
                        }
                    }
                }
                xs.Add(dsSchema);
                return type;
            }
        }
        
        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        public class ResourcesRow : global::System.Data.DataRow {
            
            private ResourcesDataTable tableResources;
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal ResourcesRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                this.tableResources = ((ResourcesDataTable)(this.Table));
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public int Id {
                get {
                    try {
                        return ((this[this.tableResources.IdColumn] != global::System.DBNull.Value) ? global::System.Convert.ToInt32(this[this.tableResources.IdColumn].ToString()) : 0);
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Invalid cast for column \'Id\' in table \'Resources\'.", e);
                    }
                }
                set {
                    this[this.tableResources.IdColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public int ParentId {
                get {
                    try {
                        return ((this[this.tableResources.ParentIdColumn] != global::System.DBNull.Value) ? global::System.Convert.ToInt32(this[this.tableResources.ParentIdColumn].ToString()) : 0);
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Invalid cast for column \'ParentId\' in table \'Resources\'.", e);
                    }
                }
                set {
                    this[this.tableResources.ParentIdColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public string Description {
                get {
                    try {
                        return ((this[this.tableResources.DescriptionColumn] != global::System.DBNull.Value) ? this[this.tableResources.DescriptionColumn].ToString() : null);
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Invalid cast for column \'Description\' in table \'Resources\'.", e);
                    }
                }
                set {
                    this[this.tableResources.DescriptionColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public int DaysPlanned {
                get {
                    try {
                        return ((this[this.tableResources.DaysPlannedColumn] != global::System.DBNull.Value) ? global::System.Convert.ToInt32(this[this.tableResources.DaysPlannedColumn].ToString()) : 0);
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Invalid cast for column \'DaysPlanned\' in table \'Resources\'.", e);
                    }
                }
                set {
                    this[this.tableResources.DaysPlannedColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public bool IsIdNull() {
                return this.IsNull(this.tableResources.IdColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCode()]
            public bool IsParentIdNull() {
                return this.IsNull(this.tableResources.ParentIdColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public void SetParentIdNull() {
                this[this.tableResources.ParentIdColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public bool IsDescriptionNull() {
                return this.IsNull(this.tableResources.DescriptionColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public void SetDescriptionNull() {
                this[this.tableResources.DescriptionColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public bool IsDaysPlannedNull() {
                return this.IsNull(this.tableResources.DaysPlannedColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public void SetDaysPlannedNull() {
                this[this.tableResources.DaysPlannedColumn] = global::System.Convert.DBNull;
            }
        }
        
        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        public class TaskDependenciesRow : global::System.Data.DataRow {
            
            private TaskDependenciesDataTable tableTaskDependencies;
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal TaskDependenciesRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                this.tableTaskDependencies = ((TaskDependenciesDataTable)(this.Table));
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public int Id {
                get {
                    try {
                        return ((this[this.tableTaskDependencies.IdColumn] != global::System.DBNull.Value) ? global::System.Convert.ToInt32(this[this.tableTaskDependencies.IdColumn].ToString()) : 0);
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Invalid cast for column \'Id\' in table \'TaskDependencies\'.", e);
                    }
                }
                set {
                    this[this.tableTaskDependencies.IdColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public int Parent {
                get {
                    try {
                        return ((this[this.tableTaskDependencies.ParentColumn] != global::System.DBNull.Value) ? global::System.Convert.ToInt32(this[this.tableTaskDependencies.ParentColumn].ToString()) : 0);
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Invalid cast for column \'Parent\' in table \'TaskDependencies\'.", e);
                    }
                }
                set {
                    this[this.tableTaskDependencies.ParentColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public int Dependent {
                get {
                    try {
                        return ((this[this.tableTaskDependencies.DependentColumn] != global::System.DBNull.Value) ? global::System.Convert.ToInt32(this[this.tableTaskDependencies.DependentColumn].ToString()) : 0);
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Invalid cast for column \'Dependent\' in table \'TaskDependencies\'.", e);
                    }
                }
                set {
                    this[this.tableTaskDependencies.DependentColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public int Type {
                get {
                    try {
                        return ((this[this.tableTaskDependencies.TypeColumn] != global::System.DBNull.Value) ? global::System.Convert.ToInt32(this[this.tableTaskDependencies.TypeColumn].ToString()) : 0);
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Invalid cast for column \'Type\' in table \'TaskDependencies\'.", e);
                    }
                }
                set {
                    this[this.tableTaskDependencies.TypeColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public bool IsIdNull() {
                return this.IsNull(this.tableTaskDependencies.IdColumn);
            }

            [global::System.Diagnostics.DebuggerNonUserCode()]
            public bool IsParentNull() {
                return this.IsNull(this.tableTaskDependencies.ParentColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public void SetParentNull() {
                this[this.tableTaskDependencies.ParentColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public bool IsDependentNull() {
                return this.IsNull(this.tableTaskDependencies.DependentColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public void SetDependentNull() {
                this[this.tableTaskDependencies.DependentColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public bool IsTypeNull() {
                return this.IsNull(this.tableTaskDependencies.TypeColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public void SetTypeNull() {
                this[this.tableTaskDependencies.TypeColumn] = global::System.Convert.DBNull;
            }
        }
        
        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        public class TasksRow : global::System.Data.DataRow {
            
            private TasksDataTable tableTasks;
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            internal TasksRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                this.tableTasks = ((TasksDataTable)(this.Table));
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public int Id {
                get {
                    try {
                        return ((this[this.tableTasks.IdColumn] != global::System.DBNull.Value) ? global::System.Convert.ToInt32(this[this.tableTasks.IdColumn].ToString()) : 0);
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Invalid cast for column \'Id\' in table \'UserTask\'.", e);
                    }
                }
                set {
                    this[this.tableTasks.IdColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public int ResourceId {
                get {
                    try {
                        return ((this[this.tableTasks.ResourceIdColumn] != global::System.DBNull.Value) ? global::System.Convert.ToInt32(this[this.tableTasks.ResourceIdColumn].ToString()) : 0);
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Invalid cast for column \'ResourceId\' in table \'UserTask\'.", e);
                    }
                }
                set {
                    this[this.tableTasks.ResourceIdColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public string Subject {
                get {
                    try {
                        return ((this[this.tableTasks.SubjectColumn] != global::System.DBNull.Value) ? this[this.tableTasks.SubjectColumn].ToString() : null);
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Invalid cast for column \'Subject\' in table \'UserTask\'.", e);
                    }
                }
                set {
                    this[this.tableTasks.SubjectColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public string Description {
                get {
                    try {
                        return ((this[this.tableTasks.DescriptionColumn] != global::System.DBNull.Value) ? this[this.tableTasks.DescriptionColumn].ToString() : null);
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Invalid cast for column \'Description\' in table \'UserTask\'.", e);
                    }
                }
                set {
                    this[this.tableTasks.DescriptionColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public System.DateTime StartTime {
                get {
                    try {
                        return ((this[this.tableTasks.StartTimeColumn] != global::System.DBNull.Value) ? global::System.Convert.ToDateTime(this[this.tableTasks.StartTimeColumn]) : global::System.DateTime.MinValue);
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Invalid cast for column \'StartTime\' in table \'UserTask\'.", e);
                    }
                }
                set {
                    this[this.tableTasks.StartTimeColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public System.DateTime EndTime {
                get {
                    try {
                        return ((this[this.tableTasks.EndTimeColumn] != global::System.DBNull.Value) ? global::System.Convert.ToDateTime(this[this.tableTasks.EndTimeColumn]) : global::System.DateTime.MinValue);
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Invalid cast for column \'EndTime\' in table \'UserTask\'.", e);
                    }
                }
                set {
                    this[this.tableTasks.EndTimeColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public bool AllDay {
                get {
                    try {
                        return ((this[this.tableTasks.AllDayColumn] != global::System.DBNull.Value) ? global::System.Convert.ToBoolean(this[this.tableTasks.AllDayColumn].ToString()) : false);
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Invalid cast for column \'AllDay\' in table \'UserTask\'.", e);
                    }
                }
                set {
                    this[this.tableTasks.AllDayColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public int Label {
                get {
                    try {
                        return ((this[this.tableTasks.LabelColumn] != global::System.DBNull.Value) ? global::System.Convert.ToInt32(this[this.tableTasks.LabelColumn].ToString()) : 0);
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Invalid cast for column \'Label\' in table \'UserTask\'.", e);
                    }
                }
                set {
                    this[this.tableTasks.LabelColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public string Location {
                get {
                    try {
                        return ((this[this.tableTasks.LocationColumn] != global::System.DBNull.Value) ? this[this.tableTasks.LocationColumn].ToString() : null);
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Invalid cast for column \'Location\' in table \'UserTask\'.", e);
                    }
                }
                set {
                    this[this.tableTasks.LocationColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public int PercentComplete {
                get {
                    try {
                        return ((this[this.tableTasks.PercentCompleteColumn] != global::System.DBNull.Value) ? global::System.Convert.ToInt32(this[this.tableTasks.PercentCompleteColumn].ToString()) : 0);
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Invalid cast for column \'PercentComplete\' in table \'UserTask\'.", e);
                    }
                }
                set {
                    this[this.tableTasks.PercentCompleteColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public string RecurrenceInfo {
                get {
                    try {
                        return ((this[this.tableTasks.RecurrenceInfoColumn] != global::System.DBNull.Value) ? this[this.tableTasks.RecurrenceInfoColumn].ToString() : null);
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Invalid cast for column \'RecurrenceInfo\' in table \'UserTask\'.", e);
                    }
                }
                set {
                    this[this.tableTasks.RecurrenceInfoColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCode()]
            public string ReminderInfo {
                get {
                    try {
                        return ((this[this.tableTasks.ReminderInfoColumn] != global::System.DBNull.Value) ? this[this.tableTasks.ReminderInfoColumn].ToString() : null);
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Invalid cast for column \'ReminderInfo\' in table \'UserTask\'.", e);
                    }
                }
                set {
                    this[this.tableTasks.ReminderInfoColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public int EventType {
                get {
                    try {
                        return ((this[this.tableTasks.EventTypeColumn] != global::System.DBNull.Value) ? global::System.Convert.ToInt32(this[this.tableTasks.EventTypeColumn].ToString()) : 0);
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Invalid cast for column \'EventType\' in table \'UserTask\'.", e);
                    }
                }
                set {
                    this[this.tableTasks.EventTypeColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public int AssignTo {
                get {
                    try {
                        return ((this[this.tableTasks.AssignToColumn] != global::System.DBNull.Value) ? global::System.Convert.ToInt32(this[this.tableTasks.AssignToColumn].ToString()) : 0);
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Invalid cast for column \'AssignTo\' in table \'UserTask\'.", e);
                    }
                }
                set {
                    this[this.tableTasks.AssignToColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public int FollowUp {
                get {
                    try {
                        return ((this[this.tableTasks.FollowUpColumn] != global::System.DBNull.Value) ? global::System.Convert.ToInt32(this[this.tableTasks.FollowUpColumn].ToString()) : 0);
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Invalid cast for column \'FollowUp\' in table \'UserTask\'.", e);
                    }
                }
                set {
                    this[this.tableTasks.FollowUpColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public int Priority {
                get {
                    try {
                        return ((this[this.tableTasks.PriorityColumn] != global::System.DBNull.Value) ? global::System.Convert.ToInt32(this[this.tableTasks.PriorityColumn].ToString()) : 0);
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Invalid cast for column \'Priority\' in table \'UserTask\'.", e);
                    }
                }
                set {
                    this[this.tableTasks.PriorityColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public int CreateUser {
                get {
                    try {
                        return ((this[this.tableTasks.CreateUserColumn] != global::System.DBNull.Value) ? global::System.Convert.ToInt32(this[this.tableTasks.CreateUserColumn].ToString()) : 0);
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Invalid cast for column \'CreateUser\' in table \'UserTask\'.", e);
                    }
                }
                set {
                    this[this.tableTasks.CreateUserColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public System.DateTime CreateDate {
                get {
                    try {
                        return ((this[this.tableTasks.CreateDateColumn] != global::System.DBNull.Value) ? global::System.Convert.ToDateTime(this[this.tableTasks.CreateDateColumn]) : global::System.DateTime.MinValue);
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Invalid cast for column \'CreateDate\' in table \'UserTask\'.", e);
                    }
                }
                set {
                    this[this.tableTasks.CreateDateColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public int ChangeUser {
                get {
                    try {
                        return ((this[this.tableTasks.ChangeUserColumn] != global::System.DBNull.Value) ? global::System.Convert.ToInt32(this[this.tableTasks.ChangeUserColumn].ToString()) : 0);
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Invalid cast for column \'ChangeUser\' in table \'UserTask\'.", e);
                    }
                }
                set {
                    this[this.tableTasks.ChangeUserColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public System.DateTime SyncStamp {
                get {
                    try {
                        return ((this[this.tableTasks.SyncStampColumn] != global::System.DBNull.Value) ? global::System.Convert.ToDateTime(this[this.tableTasks.SyncStampColumn]) : global::System.DateTime.MinValue);
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Invalid cast for column \'SyncStamp\' in table \'UserTask\'.", e);
                    }
                }
                set {
                    this[this.tableTasks.SyncStampColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public bool HasFiles {
                get {
                    try {
                        return ((this[this.tableTasks.HasFilesColumn] != global::System.DBNull.Value) ? global::System.Convert.ToBoolean(this[this.tableTasks.HasFilesColumn].ToString()) : false);
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("Invalid cast for column \'HasFiles\' in table \'UserTask\'.", e);
                    }
                }
                set {
                    this[this.tableTasks.HasFilesColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCode()]
            public int EstimatedDays
            {
                get
                {
                    try
                    {
                        return ((this[this.tableTasks.EstimatedDaysColumn] != global::System.DBNull.Value) ? global::System.Convert.ToInt32(this[this.tableTasks.EstimatedDaysColumn].ToString()) : 0);
                    }
                    catch (global::System.InvalidCastException e)
                    {
                        throw new global::System.Data.StrongTypingException("Invalid cast for column \'EstimatedDays\' in table \'UserTask\'.", e);
                    }
                }
                set
                {
                    this[this.tableTasks.EstimatedDaysColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCode()]
            public bool IsResourceIdNull() {
                return this.IsNull(this.tableTasks.ResourceIdColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public void SetResourceIdNull() {
                this[this.tableTasks.ResourceIdColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public bool IsSubjectNull() {
                return this.IsNull(this.tableTasks.SubjectColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public void SetSubjectNull() {
                this[this.tableTasks.SubjectColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCode()]
            public bool IsDescriptionNull() {
                return this.IsNull(this.tableTasks.DescriptionColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public void SetDescriptionNull() {
                this[this.tableTasks.DescriptionColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public bool IsStartTimeNull() {
                return this.IsNull(this.tableTasks.StartTimeColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public void SetStartTimeNull() {
                this[this.tableTasks.StartTimeColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public bool IsEndTimeNull() {
                return this.IsNull(this.tableTasks.EndTimeColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public void SetEndTimeNull() {
                this[this.tableTasks.EndTimeColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public bool IsAllDayNull() {
                return this.IsNull(this.tableTasks.AllDayColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public void SetAllDayNull() {
                this[this.tableTasks.AllDayColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public bool IsLabelNull() {
                return this.IsNull(this.tableTasks.LabelColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public void SetLabelNull() {
                this[this.tableTasks.LabelColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public bool IsLocationNull() {
                return this.IsNull(this.tableTasks.LocationColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public void SetLocationNull() {
                this[this.tableTasks.LocationColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public bool IsPercentCompleteNull() {
                return this.IsNull(this.tableTasks.PercentCompleteColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public void SetPercentCompleteNull() {
                this[this.tableTasks.PercentCompleteColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCode()]
            public bool IsRecurrenceInfoNull() {
                return this.IsNull(this.tableTasks.RecurrenceInfoColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public void SetRecurrenceInfoNull() {
                this[this.tableTasks.RecurrenceInfoColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCode()]
            public bool IsReminderInfoNull() {
                return this.IsNull(this.tableTasks.ReminderInfoColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public void SetReminderInfoNull() {
                this[this.tableTasks.ReminderInfoColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public bool IsEventTypeNull() {
                return this.IsNull(this.tableTasks.EventTypeColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public void SetEventTypeNull() {
                this[this.tableTasks.EventTypeColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public bool IsAssignToNull() {
                return this.IsNull(this.tableTasks.AssignToColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public void SetAssignToNull() {
                this[this.tableTasks.AssignToColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public bool IsFollowUpNull() {
                return this.IsNull(this.tableTasks.FollowUpColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public void SetFollowUpNull() {
                this[this.tableTasks.FollowUpColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public bool IsPriorityNull() {
                return this.IsNull(this.tableTasks.PriorityColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public void SetPriorityNull() {
                this[this.tableTasks.PriorityColumn] = global::System.Convert.DBNull;
            }
        }
        
        /// <summary>
        ///Row event argument class
        ///</summary>
        [global::System.CLSCompliantAttribute(false)]
        public class ResourcesRowChangeEvent : global::System.EventArgs {
            
            private ResourcesRow eventRow;
            
            private global::System.Data.DataRowAction eventAction;
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public ResourcesRowChangeEvent(ResourcesRow row, global::System.Data.DataRowAction action) {
                this.eventRow = row;
                this.eventAction = action;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public ResourcesRow Row {
                get {
                    return this.eventRow;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public global::System.Data.DataRowAction Action {
                get {
                    return this.eventAction;
                }
            }
        }
        
        /// <summary>
        ///Row event argument class
        ///</summary>
        [global::System.CLSCompliantAttribute(false)]
        public class TaskDependenciesRowChangeEvent : global::System.EventArgs {
            
            private TaskDependenciesRow eventRow;
            
            private global::System.Data.DataRowAction eventAction;
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public TaskDependenciesRowChangeEvent(TaskDependenciesRow row, global::System.Data.DataRowAction action) {
                this.eventRow = row;
                this.eventAction = action;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public TaskDependenciesRow Row {
                get {
                    return this.eventRow;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public global::System.Data.DataRowAction Action {
                get {
                    return this.eventAction;
                }
            }
        }
        
        /// <summary>
        ///Row event argument class
        ///</summary>
        [global::System.CLSCompliantAttribute(false)]
        public class TasksRowChangeEvent : global::System.EventArgs {
            
            private TasksRow eventRow;
            
            private global::System.Data.DataRowAction eventAction;
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public TasksRowChangeEvent(TasksRow row, global::System.Data.DataRowAction action) {
                this.eventRow = row;
                this.eventAction = action;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public TasksRow Row {
                get {
                    return this.eventRow;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCode()]
            public global::System.Data.DataRowAction Action {
                get {
                    return this.eventAction;
                }
            }
        }
    }
}

#pragma warning restore 1591
