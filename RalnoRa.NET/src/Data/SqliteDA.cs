using System;
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;
using RalnoRa.Utils;
using System.IO;
using System.Collections.Generic;
using RalnoRa.Entities;
using Dapper;

namespace RalnoRa.Data
{
	/// <summary>
	/// 	Database Abstraction Layer for the Sqlite DBMS.
	/// </summary>
	public partial class SqliteDA : ISqlDA
	{
		private SqliteConnection _connection;
		private string _connectionString;
		private bool _flagNewDatabase;
		private string _userName;
		private string _password;
		private string _database;
		private string _server;
		private int _port;
		private string _extraOptions;
		private List<XConfigRegionBE> GlobalListRegions;
		private SqliteTransaction _transaction;
		private int _transactionCounter;

		public event EventHandler<IncrementSplashArgs> IncrementedSplash;
		public event EventHandler<SetSplashCounterArgs> SetSplashCounter;

		#region Constructor
		public SqliteDA()
		{
		}

		public SqliteDA(string database, string extraOptions)
		{
            this._database = database;
            this._extraOptions = extraOptions;
        }
        #endregion
        #region Properties

        public int DatabaseType
		{
			get
			{
				// Fixed identifier this layer reports for its database kind.
				return 2;
			}
		}


		public string UserName
		{
			get
			{
				return _userName;
			}
			set
			{
				_userName = value;
			}
		}

		public string Password
		{
			get
			{
				return _password;
			}
			set
			{
				_password = value;
			}
		}

		public string Database
		{
			get
			{
				return _database;
			}
			set
			{
				_database = value;
			}
		}

		public string Server
		{
			get
			{
				return _server;
			}
			set
			{
				_server = value;
			}
		}

		public int Port
		{
			get
			{
				return _port;
			}
			set
            {
                _port = value;
            }
        }

        public string ExtraOptions
        {
            get
            {
                return _extraOptions;
            }

            set
            {
                _extraOptions = value;
            }
        }
        #endregion
        #region "Transaction"

        public bool HasActiveTransactions()
        {
            // True only between the outermost StartTransaction and the commit or rollback that
            // clears _transaction.
            return (this._transaction != null);
        }
        #endregion

        #region Public
        //
        // MethodName		:	Connection
        // Creation Date	:	31-may-2004
        // Accepted Params	:	None
        //
        // return the connection using the ConnectionString
        //
        public System.Data.IDbConnection GetNew()
		{
            return new SqliteConnection(BuildConnectionString());
        }
		//
		// MethodName		:	Open
		// Creation Date	:	31-may-2004
		// Accepted Params	:	None
		//
		// open the connection
		//
		public void Open()
		{
            // Replaces _connection with a fresh unopened connection on every call, so callers must
            // open through this method and not reuse an earlier connection object.
            InitConnectionString();
            string db = _database;
            db = db.Replace("\\", "/");
            // Applies the same folder rule as BuildConnectionString so the file checked below is
            // the file the connection opens.
            if (db.IndexOf("/") <= -1)
            {
                db = Constant.PathDatabase + _database;
            }

            try
            {
                // Only the default folder is created; a database given with its own path must
                // already have an existing folder.
                if (!Directory.Exists(RalnoRa.Utils.Constant.PathDatabase))
                {
                    Directory.CreateDirectory(RalnoRa.Utils.Constant.PathDatabase);
                }
                // The flag is set before Open, because opening a missing SQLite file creates it
                // and the check would then always find a file.
                if (!File.Exists(db))
                {
                    _flagNewDatabase = true;
                }
                this._connection.Open();
            }
            catch (Exception e)
            {
                Log.Write(e);
                Log.Write("Failed to open connection with Connection String: " + _connectionString);
                // Rethrowing with "throw e" resets the stack trace to this method; the logged
                // exception keeps the original trace.
                throw e;
            }
		}

        public void InitConnectionString()
        {
            _connectionString = BuildConnectionString();
            this._connection = new SqliteConnection(_connectionString);
        }

        /// <summary>
        /// Builds "Data Source=&lt;path&gt;,version=3". A name with no slash, after backslashes
        /// become slashes, is placed under Constant.PathDatabase: "shop.db" gives "Data
        /// Source=&lt;PathDatabase&gt;shop.db,version=3", while "C:\data\shop.db" is used as
        /// "C:/data/shop.db". The template has no &lt;&lt;EXTRAOPTIONS&gt;&gt; token, so
        /// ExtraOptions never reaches the string.
        /// </summary>
        private string BuildConnectionString()
        {
            string db = _database;
            db = db.Replace("\\", "/");
            string cs = "Data Source=<<DATABASENAME>>,version=3";
            if (db.IndexOf("/") <= -1)
            {
                db = Constant.PathDatabase + _database;
            }
            return cs.Replace("<<DATABASENAME>>", db).Replace("<<EXTRAOPTIONS>>", this._extraOptions);
        }

        //
        // MethodName		:	Close
        // Creation Date	:	31-may-2004
        // Accepted Params	:	None
        //
        // close the connection
        //
        public void Close()
		{
			try
			{
				this._connection.Close() ;	
			}
			catch(Exception e)
			{
				Log.Write(e);
				throw e;
			}
        }

        // return the current database that the connection is set to
        //
        public string CurrentDatabase()
        {
            try
            {
                return this._connection.Database.ToString();
            }
            catch (Exception e)
            {
                Log.Write(e);
                throw e;
            }
        }

        /// <summary>
        /// Outside a transaction each call returns a new, unopened connection that the caller owns
        /// and must dispose; inside one it returns the shared transaction connection, which the
        /// caller must not close.
        /// </summary>
        public System.Data.IDbConnection CurrentConnection()
        {
            try
            {
                if(this._transaction == null)
                {
                    return this.GetNew();
                }
                else
                {
                    return this._transaction.Connection;
                }
            }
            catch (Exception e)
            {
                Log.Write(e);
                throw e;
            }
        }

		//
		// MethodName		:	SetCurrentDatabase
		// Creation Date	:	31-may-2004
		// Accepted Params	:	String to refer to the new database 
		//						the connection should be set to
		//
		// Set the current database for the connection
		public void SetCurrentDatabase(string databaseName)
		{
			try{
				this._connection.ChangeDatabase(databaseName) ;							
			}
			catch(Exception e){
				Log.Write(e);
				throw e;
			}
		}

		//		Atomic Operation (Lock OK!)
		public void StartTransaction(){

			lock(transactionLock)
			{
				this._transactionCounter = this._transactionCounter+1;

				if(_transactionCounter == 1)
				{
					// Open Connection if is closed
					if(_connection.State != ConnectionState.Open)
					{
						this.Open();
					}

					// Calls Open when the connection is not open, which rebuilds _connection
					// before the transaction starts on it.
					this._transaction = this._connection.BeginTransaction();
				}
			}
		}
		//		Atomic Operation (Lock OK!)
		public void CommitTransaction(){

			lock(transactionLock)
			{
				if( _transaction != null && _transactionCounter == 1)
				{
					this._transactionCounter = 0;
					this._transaction.Commit();
					this._transaction = null;
				}
				else
				{
                    // Also reached when no transaction exists, in which case the counter stays
                    // at zero so a later StartTransaction still reaches 1.
                    if (this._transactionCounter > 0)
                    {
                        this._transactionCounter = this._transactionCounter - 1;
                    }
                }
			}
		}

		//		Atomic Operation (Lock OK!)
		public void RollbackTransaction(){

			lock(transactionLock)
			{
				try
				{
					if( _transaction != null)
					{
						this._transaction.Rollback();
						this._transactionCounter = 0;
						this._transaction = null;
					}
				}
				catch(System.Exception)
				{
				}
			}
		}

		//
		// MethodName		:	DatabaseExists
		// Creation Date	:	26-jun-2004
		// Accepted Params	:	String : Database name
		//
		// returns true if the database exists in the server
		// 		
		//
		public bool DatabaseExists(string databaseName)
		{
			// Checks only the default folder, unlike Open, which also accepts a full path.
			return File.Exists(Path.Combine(RalnoRa.Utils.Constant.PathDatabase, databaseName));
		}


		#region Execution Methods		

		//
		// MethodName		:	ExecuteScalarCommand
		// Creation Date	:	31-may-2004
		// Accepted Params	:	String : SQL command
		//
		// execute the command and return the first row and column of the resultset as an object
		//
		public object ExecuteScalarCommand(string sqlCommandText)
		{
			return this.ExecuteScalarCommand(sqlCommandText,null);						
		}
	
		//
		// MethodName		:	ExecuteScalarCommand
		// Creation Date	:	31-may-2004
		// Accepted Params	:	String : SQL command
		//						SqlParameter[] : Arry of parameters
		//
		// execute the command and return the first row and the first column of the resultset as an object
		//
		public object ExecuteScalarCommand(string sqlCommandText,IDbDataParameter[] parameters)
		{
			// While a transaction is active, commands run on its connection so they take part in
			// it; otherwise each runs on its own short-lived connection.
			if(_transaction != null)
			{
				try
				{
					// This command is not disposed and is not given _transaction, so it relies on
					// the connection's open transaction.
					SqliteCommand sqlCommand = new SqliteCommand(sqlCommandText,_transaction.Connection);
					//adding the parameters
					if(parameters != null)
					{
						sqlCommand.Parameters.AddRange(parameters);
					}

					return sqlCommand.ExecuteScalar();									
				}catch(Exception error){
					Log.Write(error);
					Log.Write(sqlCommandText);
					throw error ;
				}
			}
			else
			{
				// _connectionString is only set by InitConnectionString, so Open or
				// InitConnectionString must have run before any call outside a transaction.
				using (SqliteConnection conn = new SqliteConnection(_connectionString))							
				{
					try
					{
						conn.Open();
						using (SqliteCommand sqlCommand = new SqliteCommand(sqlCommandText,conn)) 
						{	
							//adding the parameters
							if(parameters != null)
							{
								sqlCommand.Parameters.AddRange(parameters);
							}

							return sqlCommand.ExecuteScalar();									
						}
					}catch(Exception error){
						Log.Write(error);
						Log.Write(sqlCommandText);
						throw error ;
					}
				}
			}						
		}


		//
		// MethodName		:	ExecuteCommand
		// Creation Date	:	31-may-2004
		// Accepted Params	:	String : SQL command
		//
		// execute the command and return the rows affected
		//
		public int ExecuteCommand(string sqlCommandText)
		{
			if(_transaction != null)
			{	
				try
				{
					SqliteCommand sqlCommand = new SqliteCommand(sqlCommandText,_transaction.Connection);
					return sqlCommand.ExecuteNonQuery();
				}catch(Exception error){
					Log.Write(sqlCommandText);
					Log.Write(error);
					throw error ;
				}
			}
			else
			{
				using (SqliteConnection conn = new SqliteConnection(_connectionString))							
				{
					try{
						conn.Open();
						using (SqliteCommand sqlCommand = new SqliteCommand(sqlCommandText,conn)) 
						{												
							return sqlCommand.ExecuteNonQuery();
						}
					}catch(Exception error){
						Log.Write(error);
						Log.Write(sqlCommandText);
						throw error ;
					}	
				}
			}						

		}	
		//
		// MethodName		:	ExecuteCommand
		// Creation Date	:	31-may-2004
		// Accepted Params	:	String : SQL command
		//						SqlParameter[] : Array of parameters
		//
		// execute the command and return the rows affected
		//
		public int ExecuteCommand(string sqlCommandText, IDbDataParameter[] parameters)
		{
			if(_transaction != null)
			{
				try{
					SqliteCommand sqlCommand = new SqliteCommand(sqlCommandText,_transaction.Connection);

					if(parameters != null)
					{
						sqlCommand.Parameters.AddRange(parameters);
					}

					// With the profiler on, the SQL is logged before it runs, and again if it
					// fails.
					if(GlobalVars.RunProfiler)
					{
						Log.Write(sqlCommandText);
					}
					return sqlCommand.ExecuteNonQuery();
				}catch(Exception error){
					Log.Write(sqlCommandText);
					Log.Write(error);
					throw error ;
				}
			}
			else
			{
				using (SqliteConnection conn = new SqliteConnection(_connectionString))							
				{
					try{
						conn.Open();
						using (SqliteCommand sqlCommand = new SqliteCommand(sqlCommandText,conn)) 
						{	
							//adding the parameters
							if(parameters != null)
							{
								sqlCommand.Parameters.AddRange(parameters);
							}

							return sqlCommand.ExecuteNonQuery();
						}
					}catch(Exception error){
						Log.Write(error);
						Log.Write(sqlCommandText);
						throw error ;
					}		
				}
			}						
		}
		#endregion

		#region Implementation of ISqlDA
		/// <summary>
		/// A Guid value is bound as its string form so it is stored and compared as text; every
		/// other value, including null, is passed through unchanged.
		/// </summary>
		public DbParameter CreateParameter(string parameterName, object parameterValue)
		{
			if (parameterValue != null && parameterValue.GetType().Equals(typeof(Guid)))
			{
				return new SqliteParameter(parameterName, parameterValue.ToString());
			}

			return new SqliteParameter(parameterName,parameterValue);
		}

		public void CreateDatabase(string databaseName)
		{
			try
			{
				// The database name is concatenated into the SQL text unquoted.
				this.ExecuteCommand("create database " + databaseName + ";") ;
				this.ExecuteCommand("use database " + databaseName + ";") ;
			}
			catch(Exception error)
			{
				Log.Write(error);
				throw error ;	
			}

		}

		public void InitializeDatabase(ILogicUI logicUI)
		{
			InitializeDatabase(logicUI, false);
		}
        #endregion
        #endregion
    }
}
