/*
 * Reads inbox messages for one receiver, and brings a MySQL database up to the structure and data
 * the program expects. InitializeDatabase checks the server settings and creates the schema when
 * it is missing. It then records this terminal in the updatecheck table, so a second terminal
 * trying the same update is refused. It runs version-filtered initializer objects (commands,
 * column additions, post commands), then indexes, foreign keys and views, then run-always
 * commands, seed data, update scripts and series replacement. State shared across the steps
 * includes _connection, _demoData, and IniFile settings (timeouts, CheckDatabase, VerifyDatabase,
 * UsePreconfig) that are changed and saved along the way.
 */
using MySqlConnector;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using RalnoRa.Entities;
using RalnoRa.Exceptions;
using RalnoRa.License;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.Data
{
/// <summary>
/// Implementação de IDataAccess Universal
/// Interface para aceder a base de dados SQL
/// </summary>
public partial class MySqlDA : ISqlDA
{
    /// <summary>
    /// Builds one InboxBE per row, in the order Priority then CreationDate. It returns an empty
    /// list when GetDataTable gives null or no rows. Any nullable column that is null leaves its
    /// property at the InboxBE default. Errors are logged and thrown again to the caller.
    /// </summary>
    public List<InboxBE> InboxSelectMessages(string receiver, Entities.InboxBE.InboxMessageType messageType)
    {
        List<InboxBE> inboxMessages = new List<InboxBE>();
        MySqlParameter[] parameters = new MySqlParameter[2];
        string query = "select Id, Sender, UserId, Receiver, CreationDate, Priority, MessageStatus, MessageType, Message from Inbox where Receiver = @p_receiver and MessageType = @p_messageType  order by Priority, CreationDate";
        parameters[0] = new MySqlParameter("@p_receiver", receiver);
        parameters[1] = new MySqlParameter("@p_messageType", messageType);
        try
        {
            System.Data.DataTable dt = this.GetDataTable(query, parameters);
            if (dt != null)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    System.Data.DataRow currentRow = dt.Rows[i];
                    InboxBE currentInbox = new InboxBE();

                    // Id has no null check, so a null Id becomes an empty string, and
                    // Convert.ToInt32 throws a FormatException on that row.
                    currentInbox.Id = Convert.ToInt32(currentRow["Id"].ToString());

                    if (!currentRow.IsNull("Sender"))
                        currentInbox.Sender = Convert.ToInt32(currentRow["Sender"].ToString());

                    if (!currentRow.IsNull("UserId"))
                        currentInbox.UserId = Convert.ToInt32(currentRow["UserId"].ToString());

                    if (!currentRow.IsNull("Receiver"))
                        currentInbox.Receiver = currentRow["Receiver"].ToString();

                    if (!currentRow.IsNull("CreationDate"))
                        currentInbox.CreationDate = Convert.ToDateTime(currentRow["CreationDate"].ToString());

                    if (!currentRow.IsNull("Priority"))
                        currentInbox.Priority = (InboxBE.InboxMessagePriority)currentRow["Priority"];

                    if (!currentRow.IsNull("MessageStatus"))
                        currentInbox.MessageStatus = (InboxBE.InboxMessageStatus)(currentRow["MessageStatus"]);

                    if (!currentRow.IsNull("MessageType"))
                        currentInbox.MessageType = (InboxBE.InboxMessageType)(currentRow["MessageType"]);

                    if (!currentRow.IsNull("Message"))
                        currentInbox.Message = currentRow["Message"].ToString();

                    inboxMessages.Add(currentInbox);
                }
            }
            return inboxMessages;
        }
        catch (Exception ex)
        {
            Log.Write(ex);
            throw ex;
        }

    }

    /// <summary>
    /// Verificar e criar base de dados, tabelas e índices
    /// </summary>
    /// <param name="logicUI"></param>
    public void InitializeDatabase(ILogicUI logicUI)
    {
        // Passes skipWindows as false. Demo data for a new database is then taken from logicUI,
        // and the preconfiguration step at the end may run.
        InitializeDatabase(logicUI, false);
    }

    /// <summary>
    /// Verificar e criar base de dados, tabelas e índices
    /// </summary>
    /// <param name="logicUI"></param>
    /// <param name="skipWindows"></param>
    public void InitializeDatabase(ILogicUI logicUI, bool skipWindows)
    {
        //Guardar os valores anteriores de timeouts para rollback
        var nETTimeout = IniFile.DbConnectionLifetime;
        // Both saved timeouts are written back after Fase 1 and in the general catch, because Fase
        // 1 sets them to 0.
        var nCommTimeout = IniFile.DbCommandTimeout;

        // The context is opened and closed at once. Any exception here is thrown before the outer
        // try, so the general catch does not log it.
        DbUniversal context = new DbUniversal(1, this.UserName, this.Password, this.Database, this.Server, this.Port, ExtraOptions, "");
        context.Open();
        context.Close();
        // configProvider reads the stored version pair and writes the new version through the same
        // context.
        var configProvider = new XConfigProvider(context);
        var sCommands = new List<string>();
        // Kept outside the loops so that the general catch can log the sCommands entry that was
        // running when a failure happened.
        int nCurrentCommandsIndex = 0;
        bool isNewDatabase = false;

        try
        {

            //Fase inicial, inicializar ligações e ver se base de dados está vazia
            #region Fase inicial

            try
            {
                // The critical check runs only when IgnoreMySQLVersionCheck is off. The warning
                // check also needs GlobalShownMySqlVersionCheck to be false.
                BuildMySQLConfigurationDictionary();
                if (!IniFile.IgnoreMySQLVersionCheck)
                    MySqlConfigurationCriticalCheck();
                if (!IniFile.IgnoreMySQLVersionCheck && !GlobalVars.GlobalShownMySqlVersionCheck)
                    MySqlConfigurationWarningCheck();
                try
                {
                    // _connection is rebuilt from the context's connection string only when it is
                    // not already open. Any failure to raise max_allowed_packet is only printed,
                    // and initialization goes on.
                    if (_connection.State != System.Data.ConnectionState.Open)
                    {
                        _connection = new MySqlConnection(context.Connection().CurrentConnection().ConnectionString);
                        _connection.Open();
                    }
                    new MySqlCommand("set GLOBAL max_allowed_packet=1073741824", _connection).ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Set Max Allowed:{0}", ex.Message);
                }

                SetSQLMode(context);

                // Asks information_schema whether a schema with this database name exists. Zero
                // rows marks the database as new, which later forces every initializer, seed data
                // and final commands.
                MySqlCommand cmDb = new MySqlCommand("select 1 from information_schema.SCHEMATA where schema_name = @p_schema;", _connection);
                cmDb.Parameters.AddWithValue("@p_schema", this.Database);
                MySqlDataAdapter daDb = new MySqlDataAdapter();
                System.Data.DataTable dtDb = new System.Data.DataTable();
                daDb.SelectCommand = cmDb;
                daDb.Fill(dtDb);
                if (dtDb.Rows.Count == 0)
                {
                    isNewDatabase = true;
                    // Demo data is captured only when skipWindows is false; with no logicUI an
                    // empty DemoDataBE is used. When skipWindows is true, _demoData keeps whatever
                    // value it already had.
                    if (!skipWindows)
                    {
                        if (logicUI != null)
                            _demoData = logicUI.GetDemoData();
                        else
                            _demoData = new DemoDataBE();
                    }
                    // The database name is placed inside backticks and the schema is created with
                    // the utf8 character set and utf8_general_ci collation.
                    new MySqlCommand("create database if not exists `" + this.Database + "` CHARACTER SET utf8 COLLATE utf8_general_ci;", _connection).ExecuteNonQuery();
                }

                // _connection is disposed here. From now on it is reopened only where the code
                // checks that its State is not Open.
                _connection.Close();
                _connection.Dispose();

                // Selects the schema so that later unqualified table names in ExecuteCommand
                // resolve to this database.
                ExecuteCommand("USE `" + this.Database + "`;");
            }
            catch (Exception exc)
            {
                Log.Write(exc);
                throw;
            }

            //mudar a mensagem de splash
            var splashArgsVerifyStructure = new IncrementSplashArgs();
            // The splash text depends on whether the database is new, and otherwise on whether the
            // program is XDProg.Pos.
            if (isNewDatabase)
                splashArgsVerifyStructure.Message = Language.Translate(9997);
            else if (XDLicence.XDProgram == XDProg.Pos)
                splashArgsVerifyStructure.Message = Language.Translate(36845);
            else
                splashArgsVerifyStructure.Message = Language.Translate(36846);

            //Re-inicializar splash com os valores necessários para a verificação da base de dados
            var splashArgsSetVerifyStructureCount = new SetSplashCounterArgs();

            // -1 means "not read yet". Both values stay -1 for a new database, and several
            // conditions below test for that.
            decimal dbVersion = -1;
            int configVersion = -1;
            if (!isNewDatabase)
            {
                //Vai buscar a versão da base de dados
                dbVersion = configProvider.GetVersion(IniFile.ConfigID, ref configVersion);

                //a versão da base de dados é mais recente que a do programa
                //há necessidade de actualizar a versão do programa
                if (dbVersion > 2.429m)
                    throw new MustUpdateVersionException();

            }
            #endregion Fase inicial

            // Throws if another terminal has a row in updatecheck, and otherwise inserts this
            // terminal's row. That row stays until FreeUpdateControl runs.
            CheckIfOtherTerminalIsUpdatingDatabase();

            // Runs only when the counters message has not been shown and ClientCountryCode equals
            // 351. A new database, or a configVersion below 218, fails at once.
            if (!GlobalVars.GlobalShownCountersMessage && XDLicence.ClientCountryCode == 351)
            {
                if (isNewDatabase || configVersion < 218)
                {
                    throw new CountersNotSignedException();

                }
                else
                {
                    IDbDataParameter[] parameters = {
                        new MySqlParameter("@p_appid", Constant.SoftwareCertificateNumber)
                    };
                    try
                    {
                        System.Data.DataTable dtCounters = this.GetDataTable(@"
                        select
                            c.checksum
                            from xconfigdocumentscounters c
                            left join xconfigdocumentsseries s on
                                c.serieid = s.id
                            where
                                s.CertificationNumber = @p_appid AND c.Counter > 0
                        ", parameters);
                        // Each counter above zero on a series carrying this certificate number
                        // must have a checksum. A null checksum becomes "" through ToString and
                        // throws. The catch below turns any error here, including that throw, into
                        // a new CountersNotSignedException.
                        for (int i = 0; i < dtCounters.Rows.Count; i++)
                        {
                            if (string.IsNullOrEmpty(dtCounters.Rows[i][0].ToString()))
                                throw new CountersNotSignedException();
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Serie Check:" + ex.Message);
                        throw new CountersNotSignedException();
                    }
                }
            }

            Console.WriteLine("CheckDatabase: {0}", IniFile.CheckDatabase);
            Console.WriteLine("VerifyDatabase: {0}", IniFile.VerifyDatabase);
            Console.WriteLine("Database: {0}", this.Database);
            //Se for uma base de dados nova, se a versão da mesma estiver vazia, se versão actual da base de dados for inferior à versão mínima do programa
            //se a propriedade "Verificar Bd" estiver on, se a propriedade "Verificar estrutura" estiver on, se a opção do menú a forçar for clicada,
            if (isNewDatabase || dbVersion == -1 || dbVersion < 2.429m || IniFile.VerifyDatabase.ToUpper() == "ON" || IniFile.CheckDatabase.ToUpper() == "ON" || MySqlInitDevelopment.RunAlways)
            {

                // Zero is stored before the connections are closed and reopened below. The earlier
                // values come back after Fase 1.
                IniFile.DbCommandTimeout = 0;
                IniFile.DbConnectionLifetime = 0;

                try
                {
                    // Errors while closing are only logged, so this.Open() below is still
                    // attempted.
                    this.Close();
                    context.Close();
                }
                catch (Exception ex)
                {
                    Log.Write("Error closing current connections.");
                    Log.Write(ex);
                }

                this.Open();

                #region Fase 1

                List<DatabaseInitializerBase> listToExecute = GetInitList();
                List<DatabaseInitializerBase> executeList = new List<DatabaseInitializerBase>();

                // In this branch the whole list runs. Only an old version, or RunAlways on its
                // own, leads to the filtered path.
                if (isNewDatabase || dbVersion == -1 || IniFile.VerifyDatabase.ToUpper() == "ON" || IniFile.CheckDatabase.ToUpper() == "ON")
                {
                    //Se inicia a base de dados de raíz, coloca listToExecute em executeList
                    executeList.AddRange(listToExecute);
                }
                else
                {
                    // An initializer is kept when the converted current version is less than or
                    // equal to its RunFromVersion. The initializer for the current version and
                    // every later one therefore runs again.
                    int currentVersionFullInt = StringUtils.DecimalToFullInteger(dbVersion, "N3");
                    //Se já está a ser usada, coloca apenas os que vão desde o fim da actual versão da bd
                    foreach (DatabaseInitializerBase currentDatabaseInitializer in listToExecute)
                    {
                        if (currentVersionFullInt <= (int)currentDatabaseInitializer.RunFromVersion)
                            executeList.Add(currentDatabaseInitializer);
                    }
                }

                //inserir commandos executados sempre
                if (MySqlInitDevelopment.RunAlways)
                {
                    // Added after the filter, so the development initializer runs whatever the
                    // stored version is.
                    executeList.Add(new MySqlInitDevelopment(this));
                }

                // The 7 covers the fixed increments: two before the index step, two in the index
                // branch, then indexes, foreign keys and views. The base is the full list count,
                // not the filtered one. For example, 10 initializers filtered to 3 set the total
                // to 17, but only 10 increments happen.
                splashArgsSetVerifyStructureCount.Count = listToExecute.Count + 7; //Número de etapas a fazer

                // Setting this flag guarantees that the final phase enters the seed and
                // update-script branch, which then turns the flag OFF and saves it.
                IniFile.VerifyDatabase = "ON";

                //Reinicializar o splash
                Db.OnResetSplashCounter(this, splashArgsSetVerifyStructureCount);
                //Passo 1
                Db.OnIncrementedSplash(this, splashArgsVerifyStructure);
                //Passo 2
                Db.OnIncrementedSplash(this, splashArgsVerifyStructure);

                // All views are dropped before tables change and are rebuilt in the view phase at
                // the end of Fase 1.
                DropAllTableViews();

                // Both branches increment twice, so the splash count stays the same whether or not
                // the indexes of the two document tables are dropped.
                if (IniFile.MySQLRebuildIndex)
                {
                    Db.OnIncrementedSplash(this, splashArgsVerifyStructure);
                    DropAllIndexesFrom(this.Database, "documentsbodys");
                    Db.OnIncrementedSplash(this, splashArgsVerifyStructure);
                    DropAllIndexesFrom(this.Database, "documentsheaders");
                }
                else
                {
                    //Passo 3
                    Db.OnIncrementedSplash(this, splashArgsVerifyStructure);
                    //Passo 4
                    Db.OnIncrementedSplash(this, splashArgsVerifyStructure);
                }

                // Each initializer runs in list order: raw commands, then column alterations, then
                // post commands. Any failure clears updatecheck before it is thrown again.
                foreach (DatabaseInitializerBase currentDatabaseInitializer in executeList)
                {
                    try
                    {
                        Db.OnIncrementedSplash(this, splashArgsVerifyStructure);
                        #region Fase de comandos gerais

                        //For each command in the list
                        string currentCommand = currentDatabaseInitializer.GetExecuteCommands();
                        if(!String.IsNullOrEmpty(currentCommand))
                            ExecuteCommand(currentCommand);//Verifica estrutura e dados, e cria tabelas e campos e os seus indices

                        #endregion Fase de comandos gerais

                        #region Fase de criação de colunas

                        //Para cada estrutura na lista, criar os campos em falta
                        Dictionary<string, string> column_creation_dict = currentDatabaseInitializer.GetColumnCreationDictionary();
                        foreach (var entry in column_creation_dict)
                        {
                            // The key is a table name and the value is an alter clause. For
                            // example, key users with value "add column X int" produces alter
                            // table `users` add column X int.
                            currentCommand = "alter table `" + entry.Key + "` " + entry.Value;
                            ExecuteCommand(currentCommand);
                        }
                        #endregion Fase de criação de colunas

                        #region Comandos de final

                        //For each command in the list
                        currentCommand = currentDatabaseInitializer.GetPostExecuteCommands();
                        if(!String.IsNullOrEmpty(currentCommand))
                            ExecuteCommand(currentCommand);//Verifica estrutura e dados, e cria tabelas e campos e os seus indices

                        #endregion Comandos de final
                    }
                    catch (Exception)
                    {
                        FreeUpdateControl();
                        throw;
                    }
                }

                //Cria estrutura de indices de raíz
                try
                {
                    Db.OnIncrementedSplash(this, splashArgsVerifyStructure);
                    // Runs after every initializer, so the indexes see the final columns. A
                    // failure is logged, and then a translated message replaces the original
                    // exception.
                    var currentCommand = GetIndexesCreationString();
                    if (!string.IsNullOrEmpty(currentCommand))
                        ExecuteCommand(currentCommand);
                }
                catch (Exception exc)
                {
                    Log.Write(exc);
                    FreeUpdateControl();
                    throw new Exception(Language.Translate(39231));
                }

                //Cria estrutura de chaves estrangeiras de raíz
                try
                {
                    Db.OnIncrementedSplash(this, splashArgsVerifyStructure);
                    // Foreign keys come after the indexes, so the referenced columns are already
                    // indexed when the keys are added.
                    var currentCommand = GetForeignKeysCreationString();
                    if (!string.IsNullOrEmpty(currentCommand))
                        ExecuteCommand(currentCommand);
                }
                catch (Exception exc)
                {
                    Log.Write(exc);
                    FreeUpdateControl();
                    throw new Exception(Language.Translate(39232));
                }


                #region Fase de criação de vistas

                try
                {
                    Db.OnIncrementedSplash(this, splashArgsVerifyStructure);
                    // The view initializer's execute and post commands are joined into one command
                    // string and run together.
                    MySqlInitViews mySQLData = new MySqlInitViews(this);
                    var currentCommand = mySQLData.GetExecuteCommands();
                    currentCommand += mySQLData.GetPostExecuteCommands();
                    if (!string.IsNullOrEmpty(currentCommand))
                        ExecuteCommand(currentCommand);
                }
                catch (Exception exc)
                {
                    Log.Write(exc);
                    FreeUpdateControl();
                    throw new Exception(Language.Translate(39233));
                }

                #endregion Fase de criação de vistas
                #endregion Fase 1
                // The timeouts are restored here only when Fase 1 succeeds; the general catch
                // restores them on failure.
                IniFile.DbCommandTimeout = nCommTimeout;
                IniFile.DbConnectionLifetime = nETTimeout;
            }

            #region Fase Final

            //Verificação de consistência e inicialização de dados
            FreeUpdateControl();
            // updatecheck has just been cleared, so another terminal may start its own check from
            // this point on.
            splashArgsVerifyStructure.Message = Language.Translate(5);

            //Numa instalação XDPOS, avança até ao final xdpos only e a seguir run always
            if ((XDLicence.XDProgram != XDProg.Pos) && (XDLicence.XDProgram != XDProg.XDStoreMOperations))
            {
                try
                {
                    // The counter is reset to 3 to match this block's three increments. The
                    // run-always block after it increments three more times beyond that total.
                    splashArgsSetVerifyStructureCount.Count = 3;
                    //Reinicializar o splash
                    Db.OnResetSplashCounter(this, splashArgsSetVerifyStructureCount);

                    MySqlInitRunAlwaysXDOnly mySQLInitRunAlwaysXDOnly = new MySqlInitRunAlwaysXDOnly(this);

                    Db.OnIncrementedSplash(this, splashArgsVerifyStructure);
                    //For each command in the list
                    string currentCommand = mySQLInitRunAlwaysXDOnly.GetExecuteCommands(); ;
                    if (!string.IsNullOrEmpty(currentCommand))
                        ExecuteCommand(currentCommand);//Verifica estrutura e dados, e cria tabelas e campos e os seus indices

                    Db.OnIncrementedSplash(this, splashArgsVerifyStructure);
                    //Para cada estrutura na lista, criar os campos em falta
                    Dictionary<string, string> column_creation_dict = mySQLInitRunAlwaysXDOnly.GetColumnCreationDictionary();
                    foreach (var entry in column_creation_dict)
                    {
                        currentCommand = "alter table `" + entry.Key + "` " + entry.Value;
                        ExecuteCommand(currentCommand);
                    }

                    Db.OnIncrementedSplash(this, splashArgsVerifyStructure);
                    //For each command in the list
                    currentCommand = mySQLInitRunAlwaysXDOnly.GetPostExecuteCommands();
                    if (!string.IsNullOrEmpty(currentCommand))
                        ExecuteCommand(currentCommand);//Verifica estrutura e dados, e cria tabelas e campos e os seus indices
                }
                catch (Exception exc)
                {
                    Log.Write(exc);
                    throw;
                }
            }

            try
            {
                // Runs for every program type. Here only a null command is skipped, while the
                // other blocks also skip an empty one.
                Db.OnIncrementedSplash(this, splashArgsVerifyStructure);
                MySqlInitRunAlways runAlways = new MySqlInitRunAlways(this);

                //For each command in the list
                string currentCommand = runAlways.GetExecuteCommands();
                if (currentCommand != null)
                    ExecuteCommand(currentCommand);//Verifica estrutura e dados, e cria tabelas e campos e os seus indices

                Db.OnIncrementedSplash(this, splashArgsVerifyStructure);
                //Para cada estrutura na lista, criar os campos em falta
                Dictionary<string, string> column_creation_dict = runAlways.GetColumnCreationDictionary();
                foreach (var entry in column_creation_dict)
                {
                    currentCommand = "alter table `" + entry.Key + "` " + entry.Value;
                    ExecuteCommand(currentCommand);
                }
                Db.OnIncrementedSplash(this, splashArgsVerifyStructure);
                //For each command in the list
                currentCommand = runAlways.GetPostExecuteCommands();
                if (!string.IsNullOrEmpty(currentCommand))
                    ExecuteCommand(currentCommand);//Verifica estrutura e dados, e cria tabelas e campos e os seus indices
            }
            catch (Exception exc)
            {
                Log.Write(exc);
                throw;
            }

            try
            {
                // A count of zero or less for entities with keyid '0', or any error in the query,
                // turns CheckDatabase ON. That sends the code into the seed branch below.
                if (Convert.ToInt32(this.ExecuteScalarCommand("select count(id) from entities where keyid='0';")) <= 0)
                    IniFile.CheckDatabase = "ON";
            }
            catch (Exception)
            {
                //Se houver erro, a base de dados é uma base de dados nova e deve mostrar a janela de check database.
                IniFile.CheckDatabase = "ON";
            }

            // Captured before GetVersion may be called again below. A database whose config
            // version was never read keeps runCommands true, so its final commands still run at
            // the end.
            bool runCommands = configVersion == -1;
            List<string> finalCommands = new List<string>();
            if (IniFile.CheckDatabase.Trim().ToUpper() == "ON" || IniFile.VerifyDatabase.Trim().ToUpper() == "ON" || isNewDatabase)
            {
                // ignoreSplash keeps the CheckDatabase value from before both flags are reset.
                // Saving them OFF keeps the next start from repeating this branch unless something
                // turns them on again.
                bool ignoreSplash = IniFile.CheckDatabase.Trim().ToUpper() == "ON";
                IniFile.CheckDatabase = "OFF";
                IniFile.VerifyDatabase = "OFF";
                IniFile.Save();

                // Both operands are plain booleans, so | gives the same result as ||. The seed
                // data is built only for a forced check or a new database, not for a verify on its
                // own.
                if (ignoreSplash | isNewDatabase)
                {
                    #region GetStandardInitialization

                    // Standard rows come first. Then business initialization and, outside
                    // XDProg.Pos and XDStoreMOperations, demo data are built from _demoData.
                    sCommands.AddRange(new Business.DemoDataBO().GetStandardInitialization());

                    if (_demoData != null)
                    {
                        sCommands.AddRange(Business.DemoDataBO.GetInstance().GetBusinessInitializationMYSQL(_demoData));

                        //Numa instalação XDPOS não faz sentido ir buscar este demo, uma vez que estes clientes nunca vão efectuar os testes
                        if ((XDLicence.XDProgram != XDProg.Pos) && (XDLicence.XDProgram != XDProg.XDStoreMOperations))
                            sCommands.AddRange(Business.DemoDataBO.GetInstance().GetDemo(_demoData));
                    }
                    else
                    {
                        // With no demo data, the business model and tax region are read from the
                        // XConfig row for ConfigID. They fall back to 1 and to the licence country
                        // code when the columns are null.
                        System.Data.DataRow drBusinessModel = this.GetDataRow("select ifnull(BusinessModel,1) from XConfig where Id=" + IniFile.ConfigID.ToString() + ";");
                        System.Data.DataRow drCountry = this.GetDataRow("select ifnull(TaxCountryRegion,'" + Utils.Localization.Localization.GetCountryCode(XDLicence.ClientCountryCode) + "') from XConfig where Id=" + IniFile.ConfigID.ToString() + ";");
                        _demoData = new Entities.DemoDataBE();
                        _demoData.BusinessModelDemo = (BusinessModel)Convert.ToInt32(drBusinessModel[0].ToString());
                        _demoData.XDProgram = XDLicence.XDProgram;
                        _demoData.DemoName = "";
                        _demoData.DemoNumber = -1;
                        // Only PT, PT-AC and PT-MA are mapped. Any other code leaves
                        // TaxCountryRegion at the DemoDataBE default.
                        switch (drCountry[0].ToString())
                        {
                            case "PT":
                                _demoData.TaxCountryRegion = TaxCountryRegion.PT;
                                break;
                            case "PT-AC":
                                _demoData.TaxCountryRegion = TaxCountryRegion.PTAC;
                                break;
                            case "PT-MA":
                                _demoData.TaxCountryRegion = TaxCountryRegion.PTMA;
                                break;
                        }

                        sCommands.AddRange(Business.DemoDataBO.GetInstance().GetBusinessInitializationMYSQL(_demoData));
                    }
                    #endregion GetStandardInitialization
                }

                // A new database has no version yet, so it is read here after the schema exists.
                if (dbVersion == -1)
                    dbVersion = configProvider.GetVersion(IniFile.ConfigID, ref configVersion);

                //Forçar a versão mínima
                if (dbVersion < 2.429m)
                    dbVersion = 2.429m;
                // Stores the version after raising it to the minimum. For example, a read value of
                // 2.0 is saved as 2.429.
                configProvider.UpdateVersion(IniFile.ConfigID, dbVersion);

                splashArgsVerifyStructure.Message = Language.Translate(20449); // A verificar actualizações...
                Db.OnIncrementedSplash(this, splashArgsVerifyStructure);

                // The first update-script pass runs before the seed commands are executed. The
                // second pass, with true, runs after them.
                RunUpdateScripts(ref configVersion, false);

                InitializeCountries();

                if (_demoData != null)
                {
                    // The final commands are built only when demo data exists, and they are
                    // executed later only if runCommands is true.
                    finalCommands = Business.DemoDataBO.GetInstance().GetNewDatabaseFinalCommandsMYSQL(_demoData);
                }

            }

            SetSplashCounterArgs setSplashCountArgs = new SetSplashCounterArgs();
            IncrementSplashArgs incrementSplashArgs = new IncrementSplashArgs();
            incrementSplashArgs.Message = Language.Translate(9998);
            // The total counts the final commands even when runCommands later skips them.
            setSplashCountArgs.Count = sCommands.Count + finalCommands.Count;
            Db.OnResetSplashCounter(this, setSplashCountArgs);

            #endregion Fase Final

            #region Fase do XDPOS

            //Verificar corrupção de documentos
            if ((XDLicence.XDProgram != XDProg.Pos) && (XDLicence.XDProgram != XDProg.XDStoreMOperations))
            {
                //Verificar contadores de documento e assinar se necessário
                Business.DocumentBodyBO documentBodyBO = new Business.DocumentBodyBO(context);
                // Checks document bodies against their counters, outside XDProg.Pos and
                // XDStoreMOperations; those two program types instead clear their exclusive
                // terminal.
                documentBodyBO.VerifyDamagedBodiesByCounter();
            }
            else
            {
                // o pos ou store não deve ter exclusive terminal
                ExecuteCommand("update XConfigDocumentsCounters set ExclusiveTerminal = 0 where ExclusiveTerminal = " + IniFile.Terminal.ToString() + ";");
            }

            // Se existir caixas da store fixas no terminal, estas são removidas (caso contrário estaria a remover todas as ligações aos eventuais leitores)
            // quando se está a fazer a instalação no servidor, pois este não se auto-remete do areaobjects.
            ExecuteCommand("update XConfigSaleZonesAreaObjects set ExclusiveTerminal = 0 where ExclusiveTerminal = " + IniFile.Terminal + ";");

            //Caso não exista cliente carregado em base de dados guardar null no campo ClientIdentifier para não bloquear Backup
            if (XDLicence.Number == "0" || XDLicence.ClientVat == "123456789")
                ExecuteCommand("UPDATE XConfig SET ClientIdentifier = null");
            else
                ExecuteCommand("UPDATE XConfig SET ClientIdentifier = AES_ENCRYPT('" + XDLicence.Number.ToString() + "," + XDLicence.ClientVat.ToString() + "','<CLIENT_IDENTIFIER_KEY>')");


            // Every entry advances the splash, blank ones included, and whitespace-only commands
            // are skipped. Because the loop uses the shared index, the general catch can log the
            // failing entry.
            for (nCurrentCommandsIndex = 0; nCurrentCommandsIndex < sCommands.Count; nCurrentCommandsIndex++)
            {
                Db.OnIncrementedSplash(this, incrementSplashArgs);
                if (sCommands[nCurrentCommandsIndex].Trim() != "")
                    ExecuteCommand(sCommands[nCurrentCommandsIndex]);
            }

            // Tested against DefaultXDProg rather than XDProgram. It restores a mysql.demo dump
            // from the folder named by the cleaned demo name.
            if ((XDLicence.DefaultXDProg == XDProg.Pos) && (_demoData != null))
            {
                string path = Constant.PathDemos + StringUtils.GetClearString(_demoData.DemoName, false) + Path.DirectorySeparatorChar + "mysql.demo";
                DemoDataUtil demoDataUtil = new DemoDataUtil();
                demoDataUtil.RestoreMysqlDump(path);
            }


            #endregion Fase do XDPOS

            incrementSplashArgs.Message = Language.Translate(20449); // A verificar actualizações...
            Db.OnIncrementedSplash(this, incrementSplashArgs);

            // Second update-script pass, run after the seed commands and the demo restore.
            RunUpdateScripts(ref configVersion, true);

            // Series certification is skipped when ClientCountryCode equals 244.
            if (XDLicence.ClientCountryCode != 244)
            {
                var series = new DocumentSeriesProvider(context);
                series.CertifyUncertifiedSeries();
            }

            //Apenas efectua preconfigurações quando da criação da nova base de dados
            if ((XDLicence.XDProgram != XDProg.Pos) && (!skipWindows))
            {
                Business.PreConfigBO bo = new Business.PreConfigBO();
                // UsePreconfig is set off and saved before ApplyPreconfig, so a failure while
                // applying does not retry on the next start. If preconfig.xml does not load, a new
                // database on terminal 1 gets a default OS printer instead.
                if (isNewDatabase || IniFile.UsePreconfig.ToUpper() == "ON")
                {
                    if (bo.Load(Constant.PathConfig + "preconfig.xml"))
                    {
                        IniFile.UsePreconfig = "off";
                        IniFile.Save();
                        bo.ApplyPreconfig();
                    }
                    else
                    {
                        if (isNewDatabase && IniFile.Terminal == 1)
                        {
                            Business.PrinterFixedBO printerFixedBO = new Business.PrinterFixedBO();
                            printerFixedBO.CreateDefaultOsPrinter();
                        }
                    }
                }
            }
            else if ((XDLicence.XDProgram != XDProg.Pos) && (XDLicence.XDProgram != XDProg.XDStoreMOperations))
            {
                // Reached only when skipWindows is true and the program is neither XDProg.Pos nor
                // XDStoreMOperations.
                IniFile.UsePreconfig = "off";
                IniFile.Save();
            }

            if (runCommands)
            {
                // Runs only for a database whose config version was never read. Blank entries are
                // skipped, but each still advances the splash.
                for (nCurrentCommandsIndex = 0; nCurrentCommandsIndex < finalCommands.Count; nCurrentCommandsIndex++)
                {
                    Db.OnIncrementedSplash(this, incrementSplashArgs);
                    if (finalCommands[nCurrentCommandsIndex].Trim() != "")
                        ExecuteCommand(finalCommands[nCurrentCommandsIndex]);
                }
            }

            // Runs last, after all structure and data steps.
            ReplaceSeries(incrementSplashArgs);
        }
        catch (MustUpdateVersionException)
        {
            // These exceptions pass straight through without logging and without restoring the
            // timeouts.
            throw;
        }
        catch (CountersNotSignedException)
        {
            throw;
        }
        catch (MySqlServerInvalidVersionException)
        {
            throw;
        }
        catch (MySqlServerLowerCaseTableNamesException)
        {
            throw;
        }
        catch (MySqlServerInnoDbException)
        {
            throw;
        }
        catch (MySqlServerNotRecommendedVersion)
        {
            throw;
        }
        catch (UnableToCheckMySQLServerConfigurationException)
        {
            throw;
        }
        catch (System.Exception ex)
        {
            // Logs the error, restores the timeouts, and logs the current seed command when the
            // index is in range. For example, a failure at index 4 of 10 logs sCommands[4]. A
            // failure before the seed loop logs sCommands[0] if the list has any entries.
            Log.Write(ex);
            IniFile.DbCommandTimeout = nCommTimeout;
            IniFile.DbConnectionLifetime = nETTimeout;
            if (sCommands != null && sCommands.Count >= nCurrentCommandsIndex + 1)
                Log.Write(sCommands[nCurrentCommandsIndex]);
            throw;
        }
    }

    /// <summary>
    /// Does nothing once active protection has expired. Otherwise, in one transaction, it moves
    /// every reference from an expired series to its NewSerieId and then marks those series
    /// inactive. Errors are rolled back and logged, not thrown.
    /// </summary>
    private void ReplaceSeries(IncrementSplashArgs args)
    {
        if (XDLicence.IsActiveProtectionExpired) //Quando o Active protection expira as exclusões de documentos não são permitidas
            return;

        args.Message = Language.Translate(45781); // A trocar series...
        Db.OnIncrementedSplash(this, args);

        StartTransaction();
        try
        {
            StringBuilder command = new StringBuilder();

            // Each update moves a reference only from a series whose FinalDate has passed, that
            // has a NewSerieId above 0, and that is still active.
            command.AppendLine(@"UPDATE xconfigterminals AS term
                              LEFT JOIN xconfigdocumentsseries AS serie
                                     ON term.DefaultSerieId = serie.Id 
                            SET 
                                term.DefaultSerieId = serie.NewSerieId
                            WHERE
                                serie.FinalDate <= NOW() AND serie.NewSerieId > 0 AND serie.Inactive = 0;");
            command.AppendLine(@"UPDATE TerminalDocDefaultsConfig AS tDocConf
                            LEFT JOIN xconfigdocumentsseries AS serie
                                   ON tDocConf.SerieId = serie.Id 
                            SET 
                                tDocConf.SerieId = serie.NewSerieId
                            WHERE
                                serie.FinalDate <= NOW() AND serie.NewSerieId > 0 AND serie.Inactive = 0;");
            command.AppendLine(@"UPDATE Users AS u
                            LEFT JOIN xconfigdocumentsseries AS serie
                                   ON u.DefaultSerieId = serie.Id 
                            SET 
                                u.DefaultSerieId = serie.NewSerieId
                            WHERE
                                serie.FinalDate <= NOW() AND serie.NewSerieId > 0 AND serie.Inactive = 0;");
            command.AppendLine(@"UPDATE xconfigsalezonesareaobjects AS u
                            LEFT JOIN xconfigdocumentsseries AS serie
                                   ON u.DefaultSerieId = serie.Id 
                            SET 
                                u.DefaultSerieId = serie.NewSerieId
                            WHERE
                                serie.FinalDate <= NOW() AND serie.NewSerieId > 0 AND serie.Inactive = 0;");
            command.AppendLine(@"UPDATE covenantsagreement AS c
                                LEFT JOIN
                            xconfigdocumentsseries AS s ON c.DocumentSerie = s.Id 
                        SET 
                            c.DocumentSerie = s.NewSerieId
                        WHERE
                            s.FinalDate <= NOW()
                                AND s.NewSerieId > 0
                                AND s.Inactive = 0;");
            // This must come last. The updates above filter on Inactive = 0, so deactivating first
            // would leave every reference on the old series.
            command.AppendLine(@"UPDATE xconfigdocumentsseries SET Inactive = 1 WHERE FinalDate <= NOW() AND NewSerieId > 0;");

            // All six statements go to a single ExecuteCommand call inside the transaction, so a
            // failure rolls back all of them.
            ExecuteCommand(command.ToString());
            CommitTransaction();
        }
        catch (Exception err)
        {
            RollbackTransaction();
            Log.Write(err);
        }
    }


    /// <summary>
    /// Configura o sql mode para aceitar a estrutura atual sem aplicar alterações, pois a atual é o padrão.
    /// </summary>
    /// <param name="context"></param>
    private void SetSQLMode(DbUniversal context)
    {
        // Adds IGNORE_SPACE to the global SQL mode, reopening _connection first if it is not open.
        // Because the setting is GLOBAL, it reaches sessions opened afterwards, and a failure is
        // only printed.
        try
        {
            if (_connection.State != System.Data.ConnectionState.Open)
            {
                _connection = new MySqlConnection(context.Connection().CurrentConnection().ConnectionString);
                _connection.Open();
            }
            new MySqlCommand(@"SET @@GLOBAL.SQL_MODE = CONCAT(@@GLOBAL.SQL_MODE, ',IGNORE_SPACE');", _connection).ExecuteNonQuery();
        }
        catch (Exception ex)
        {
            Console.WriteLine("SET global sql_mode:{0}", ex.Message);
        }
    }

    /// <summary>
    /// Creates updatecheck if missing, then looks for any terminal number other than this one. If
    /// one is found, it throws ApplicationIsAlreadyUpdatingException with that number; otherwise it
    /// records this terminal. Leftover rows for this same terminal never block it, though each call
    /// adds another row.
    /// </summary>
    public void CheckIfOtherTerminalIsUpdatingDatabase()
    {
        var checkCommandResult = this.ExecuteScalarCommand($@"
                create table if not exists updatecheck (terminalnumber int);
                select distinct terminalnumber from updatecheck where terminalnumber <> {IniFile.Terminal} limit 1;");

        // ExecuteScalar returns null when the select finds no row, which means no other terminal
        // is registered.
        if (checkCommandResult != null) // Se esta query retorna algum valor, é porque um terminal diferente deste está a actualizar a bd.
        {
            throw new RalnoRa.Exceptions.ApplicationIsAlreadyUpdatingException(Convert.ToInt32(checkCommandResult));
        }

        // Insere valor na table do terminal que está a actualizar.
        this.ExecuteCommand($@"insert into updatecheck (terminalnumber) values ({IniFile.Terminal});");
    }

    /// <summary>
    /// Deletes every row in updatecheck, including rows from other terminals, so it must run only
    /// when this terminal owns the update.
    /// </summary>
    public void FreeUpdateControl()
    {
        // Limpa a table nova criada no InitializeDatabase
        this.ExecuteCommand("delete from updatecheck;");
    }
}
}
