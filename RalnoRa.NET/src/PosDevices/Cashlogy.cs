/*
 * Drives a Cashlogy cash machine over one TCP connection to the CashlogyConnector process, which
 * CheckConnectorStatus starts if it is not running, by sending '#'-delimited ASCII commands and
 * parsing '#'-delimited replies. Initialize must run first: its background worker connects
 * _tcpClient and creates _asciiEncoding, and every later request uses both. Sale and payment
 * requests return an operation identifier at once and report the outcome later through
 * ResponseReceived. Cash counted in or out is booked through CashRegisterTransactionManager and
 * announced through CashRegisterOperationReceived. Each write and its matching read happen inside
 * the static SocketLock, and socket failures trigger a message and a reconnect attempt.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using RalnoRa.Business;
using RalnoRa.BusinessAccountFlow.Operation;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.PosDevices
{
    /// <summary>
    /// The startup, shutdown and back-office commands exposed by the two interfaces wrap
    /// Initialize, RequestExit and ShowBackOffice, so the host drives the device lifecycle only
    /// through these properties plus the public Request methods.
    /// </summary>
    public class Cashlogy : ICashMachine, ICashMachineBackOfficeOperation
	{
		/// <summary>
		/// Created only inside Initialize's worker, and every request encodes its command with it,
		/// so Initialize's worker must have run before any other request is sent.
		/// </summary>
		private ASCIIEncoding _asciiEncoding;
		/// <summary>
		/// Top-left corner of the customer window on the second screen, in twips; Initialize fills
		/// these two fields and each charge command sends them.
		/// </summary>
		private int _secondScreenXTwips;
		private int _secondScreenYTwips;
		/// <summary>
		/// 1 when the config enables the second screen, otherwise 0; it is sent as a flag in the
		/// charge command.
		/// </summary>
		private int _showSecondScreen;
		/// <summary>
		/// Holds the shared GlobalVars.GlobalCashlogyConfig object rather than a private copy, so
		/// the IP, port, connector path and screen settings are read from it each time they are
		/// used.
		/// </summary>
		private readonly CashlogyConfig _config;


		#region ICashMachine implementation

		public string DriverDescription { get { return "Cashlogy"; } }

		public BasicCommand ShowConfigOperation { get; set; }

		/// <summary>
		/// Returns null, so no cancellation command is exposed here; cancelling goes through the
		/// public RequestCancellation.
		/// </summary>
		public BasicCommand CancellationOperation
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Each read builds a new command around Initialize, so running it connects to the machine
		/// and sends the initialization message.
		/// </summary>
		public BasicCommand StartupOperation
		{
			get
			{
				return new BasicCommand(Initialize);
			}
		}

		/// <summary>
		/// Each read builds a new command around RequestExit, which sends the exit message only if
		/// the client is still connected.
		/// </summary>
		public BasicCommand ShutdownOperation
		{
			get
			{
				return new BasicCommand(RequestExit);
			}
		}

		#endregion

		/// <summary>
		/// Initialize replaces this client with a new one before connecting, while TryReconnect
		/// reconnects whichever instance is current.
		/// </summary>
		private TcpClient _tcpClient = new TcpClient();
		/// <summary>
		/// These defaults are overwritten with the configured IP and port when Initialize's worker
		/// runs, and TryReconnect reuses the current values.
		/// </summary>
		private string _ip = "127.0.0.1";
		private int _port = 8092;
		/// <summary>
		/// Sent as a flag in every charge, payment and back-office command; Initialize sets it to 0
		/// while a debugger is attached and otherwise leaves it at 1.
		/// </summary>
		private int _screenOnTop = 1;

		/// <summary>
		/// Static, so every instance shares one lock; holding it across each write and read keeps
		/// two commands from interleaving on the stream and keeps one request from reading
		/// another's reply.
		/// </summary>
		private static readonly object SocketLock = new object();
		private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Loads the shared Cashlogy config; if ConfigProvider.Get reports failure, the object's
		/// current contents are saved, and that same object is then kept in _config.
		/// </summary>
		public Cashlogy()
		{
			var configProvider = new ConfigProvider();

			if (!configProvider.Get(GlobalVars.GlobalCashlogyConfig))
			{
				configProvider.Save(GlobalVars.GlobalCashlogyConfig);
			}

			_config = GlobalVars.GlobalCashlogyConfig;
		}

		/// <summary>
		/// Computes the second-screen window position, makes sure the connector is running, and
		/// then connects and sends "#I#" on a background worker while a waiting dialog is shown.
		/// </summary>
		private void Initialize()
		{
			if (_config.ShowSecondScreen)
			{
				_showSecondScreen = 1;
			}

			// Centre of the second screen shifted left by 400 and up by 300 pixels; for StartX
			// 1920 and Width 1920 this gives 1920 + 960 - 400 = 2480.
			var secondScreenXPosition = _config.SecondScreenStartX
										+ (_config.SecondScreenWidth / 2)
										- 400;

			var secondScreenYPosition = _config.SecondScreenStartY
										+ (_config.SecondScreenHeight / 2)
										- 300;

			// A conversion failure is only logged, leaving the twips fields at their previous
			// values, which are 0 on first start.
			try
			{
				_secondScreenXTwips = TwipsUtil.ConvertPixelsToTwips(secondScreenXPosition, MeasureDirection.Horizontal);
				_secondScreenYTwips = TwipsUtil.ConvertPixelsToTwips(secondScreenYPosition, MeasureDirection.Vertical);
			}
			catch (Exception ex)
			{
				Log.Write(ex);
			}

			// Verifies if the CashlogyConnector is running
			CheckConnectorStatus();

			// Declared before the worker so the completion handler can capture it; the
			// null-conditional cancel covers the case where it has not yet been assigned.
			CancellationTokenSource cts = null;

			var worker = new BackgroundWorker();
			// The connection work runs off the calling thread, so Initialize returns once the
			// worker has been started and the waiting dialog has been shown.
			worker.DoWork += (a, b) =>
							{
								_ip = _config.IP;
								_port = _config.Port;

								if (Debugger.IsAttached)
								{
									_screenOnTop = 0;
								}

								var responseBuilder = new StringBuilder();
								_asciiEncoding = new ASCIIEncoding();

								// Creates the TCP client that will try to connect with Cashlogy server
								_tcpClient = new TcpClient();

								var responseBuffer = new byte[8192];

								try
								{
									// Sends the initialization message (client -> server)
									_tcpClient.Connect(_ip, _port);

									Logger.Debug("Client connected");

									var responseBytes = 0;

									Logger.Debug("Sending initialize code to Cashlogy");
									Logger.Debug("#I#");
																		
									// The initialization write and the read of its reply happen
									// under SocketLock, so no other command can run on the stream
									// between them.
									lock (SocketLock)
									{
										var remoteStream = _tcpClient.GetStream();
										var initializeMsg = _asciiEncoding.GetBytes("#I#");

										remoteStream.Write(initializeMsg, 0, initializeMsg.Length);
										responseBytes = remoteStream.Read(responseBuffer, 0, responseBuffer.Length);
									}
									
									// Each received byte becomes one character, matching the ASCII
									// encoding used for the outgoing commands.
									for (var i = 0; i < responseBytes; i++)
									{
										responseBuilder.Append(Convert.ToChar(responseBuffer[i]));
									}

									Logger.Debug("Cashlogy replied to initialization code");
									Logger.Debug(() => responseBuilder.ToString());
								}
								catch (Exception ex)
								{
									Logger.Error(ex, "An error occurred while trying to initialize");
									// A SocketException here leads to a message and a reconnect
									// attempt; any other failure is reported as an unsuccessful
									// ResponseReceived.
									ExceptionResponding(ex);
									Logger.Debug("OnExceptionLaunched fired");
								}
							};
			// Cancelling the token closes the waiting dialog whether the worker connected or
			// failed.
			worker.RunWorkerCompleted += (a, b) =>
			{
				cts?.Cancel();
			};
			worker.RunWorkerAsync();
			cts = MessageDispatcher.ShowWaitingDialog(Language.Translate(20547, DriverDescription), true);
		}


		#region Events

		#region ResponseReceived

		public event EventHandler<ResponseArgs> ResponseReceived;

		/// <summary>
		/// Raised from the worker threads of the sale and payment requests as well as from the
		/// error paths, so handlers may run on a non-UI thread.
		/// </summary>
		private void OnResponseReceived(object sender, ResponseArgs args)
		{
			ResponseReceived?.Invoke(sender, args);
		}

		#endregion

		#region CashRegisterOperationReceived

		public event EventHandler<CROperationArgs> CashRegisterOperationReceived;

		/// <summary>
		/// Raised after each successful cash-in or cash-out booking, carrying the booked operation
		/// from the transaction response.
		/// </summary>
		private void OnCashRegisterOperationReceived(object sender, CROperationArgs args)
		{
			CashRegisterOperationReceived?.Invoke(sender, args);
		}

		#endregion

		#endregion

		/// <summary>
		/// Connects the existing _tcpClient again under SocketLock using the current IP and port; a
		/// failure is only logged.
		/// </summary>
		private void TryReconnect()
		{
			try
			{
				lock (SocketLock)
				{
					Logger.Debug("Client trying to reconnect");

					_tcpClient.Connect(_ip, _port);

					Logger.Debug("Client reconnected");
				}
			}
			catch (Exception ex)
			{
				Logger.Error(ex, "An error occurred while trying to reconnect");
				Log.Write(ex);
			}
		}

		#region Cashier Machine Operations
		/// <summary>
		/// Opens the machine's back-office screen and waits synchronously for its reply, then books
		/// any cash counted in or out during the session.
		/// </summary>
		public void RequestBackOffice(CashlogyPermissions permissions = null)
		{
			// Verifies if the CashlogyConnector is running
			CheckConnectorStatus();

			Logger.Debug("Sending Open Backoffice code to Cashlogy");
			// With no permissions, every option flag is 1, and the twelfth field after "G" carries
			// _screenOnTop.
			var backofficeCode = $"#G#1#1#1#1#1#1#1#1#1#1#1#{_screenOnTop}#1#";

			// Each permission becomes a 0 or 1 field in a fixed order; _screenOnTop stays in the
			// twelfth position and ShowMaintenance follows it, matching the default layout.
			if (permissions != null)
			{
				var sb = new StringBuilder();
				sb.Append("#");
				sb.Append("G");
				sb.Append("#");
				sb.Append(permissions.ShowStatus ? "1" : "0");
				sb.Append("#");
				sb.Append(permissions.ShowAddChange ? "1" : "0");
				sb.Append("#");
				sb.Append(permissions.ShowAddChange1Cent ? "1" : "0");
				sb.Append("#");
				sb.Append(permissions.ShowWithdrawCash ? "1" : "0");
				sb.Append("#");
				sb.Append(permissions.ShowCollectStacker ? "1" : "0");
				sb.Append("#");
				sb.Append(permissions.ShowCompleteEmpty ? "1" : "0");
				sb.Append("#");
				sb.Append(permissions.ShowGiveChange ? "1" : "0");
				sb.Append("#");
				sb.Append(permissions.ShowCloseTill ? "1" : "0");
				sb.Append("#");
				sb.Append(permissions.ShowLog ? "1" : "0");
				sb.Append("#");
				sb.Append(permissions.ShowSetToZero ? "1" : "0");
				sb.Append("#");
				sb.Append(permissions.ShowStatistics ? "1" : "0");
				sb.Append("#");
				sb.Append(_screenOnTop);
				sb.Append("#");
				sb.Append(permissions.ShowMaintenance ? "1" : "0");
				sb.Append("#");

				backofficeCode = sb.ToString();
			}

			var responseBuilder = new StringBuilder();
			// Only one Read is made, so a reply longer than 100 bytes is cut to the first 100.
			var responseBuffer = new byte[100];

			try
			{
				var responseBytes = 0;

				Logger.Debug(backofficeCode);
				lock (SocketLock)
				{
					var remoteStream = _tcpClient.GetStream();
					remoteStream.Flush();
					var backofficeMsg = _asciiEncoding.GetBytes(backofficeCode);

					remoteStream.Write(backofficeMsg, 0, backofficeMsg.Length);
					responseBytes = remoteStream.Read(responseBuffer, 0, responseBuffer.Length);
				}
				
				for (var i = 0; i < responseBytes; i++)
				{
					responseBuilder.Append(Convert.ToChar(responseBuffer[i]));
				}

				var response = responseBuilder.ToString();

				Logger.Debug("Cashlogy replied to open backoffice code");
				Logger.Debug(response);

				// Empty parts are dropped, so "#0#x#y#1500#200#" splits into "0", "x", "y",
				// "1500", "200" with the status at index 0.
				var responseSplit = response.Split(new[] {'#'}, StringSplitOptions.RemoveEmptyEntries);

				// Fields 3 and 4 are amounts in cents: 1500 and 200 become 15.00 in and 2.00 out.
				var cashIn = Convert.ToDecimal(responseSplit[3]) / 100M;
				var cashOut = Convert.ToDecimal(responseSplit[4]) / 100M;

				Logger.Debug("Calling CashRegisterTransactionManager");

				// If there are collectables, that almost means that money went in, so we need to sum into CONSOLIDATEDCASH
				if (cashIn > 0)
				{
					// The cash-in booking comes before the cash-out one, and each is announced
					// separately.
					var cashRegisterTransactionManager = new CashRegisterTransactionManager();

					var cashInTransactionResponse = cashRegisterTransactionManager.Transact(CashRegisterTransactionManager.CROperation.MoneyIn, cashIn, "Cashlogy backoffice");

					// On a failed booking, the failure is reported and the method returns, so the
					// cash-out booking and the status check below are skipped.
					if (cashInTransactionResponse != null && !cashInTransactionResponse.Success)
					{
						BusinessRuleFailureResponding(cashInTransactionResponse);
						return;
					}

					var argsCashIn = new CROperationArgs {Operation = cashInTransactionResponse.ResponseData};

					OnCashRegisterOperationReceived(this, argsCashIn);
				
					Logger.Debug("OnCashRegisterOperationReceived fired");
				}

				// If there are dispensables, that almost means that money went out, so we need to sum into WITHDRAWAL
				if (cashOut > 0)
				{
					var cashRegisterTransactionManager = new CashRegisterTransactionManager();

					var cashOutTransactionResponse = cashRegisterTransactionManager.Transact(CashRegisterTransactionManager.CROperation.MoneyOut, cashOut, "Cashlogy backoffice");

					if (cashOutTransactionResponse != null && !cashOutTransactionResponse.Success)
					{
						BusinessRuleFailureResponding(cashOutTransactionResponse);
						return;
					}

					var argsCashOut = new CROperationArgs {Operation = cashOutTransactionResponse.ResponseData};

					OnCashRegisterOperationReceived(this, argsCashOut);
				
					Logger.Debug("OnCashRegisterOperationReceived fired");
				}
				
				// "0" and "WR:LEVEL" are both accepted; any other status only has its second field
				// logged.
				if ((responseSplit[0] != "0") && (responseSplit[0] != "WR:LEVEL"))
				{
					Log.Write($"Error Opening backoffice: {responseSplit[1]}");
				}
			}
			catch (Exception ex)
			{
				Logger.Error(ex, "An error occurred during open backoffice operation");
				ExceptionResponding(ex);
				Logger.Debug("OnExceptionLaunched fired");
			}
		}

		/// <summary>
		/// Sends "#E#" so the machine closes its session; it does nothing if the client is missing
		/// or not connected.
		/// </summary>
		private void RequestExit()
		{
			// Verifies if the CashlogyConnector is running
			CheckConnectorStatus();

			Logger.Debug("Sending exit code to Cashlogy");

			// The connection check is made under SocketLock so it reads the current _tcpClient
			// while no other request is using it.
			lock (SocketLock)
			{
				var tcpClient = _tcpClient;
				if (tcpClient == null || !tcpClient.Connected)
				{
					return;
				}
			}

			var responseBuilder = new StringBuilder();
			var responseBuffer = new byte[100];

			try
			{
				var responseBytes = 0;
				Logger.Debug("#E#");
				lock (SocketLock)
				{
					var remoteStream = _tcpClient.GetStream();
					remoteStream.Flush();
					var exitMsg = _asciiEncoding.GetBytes("#E#");

					remoteStream.Write(exitMsg, 0, exitMsg.Length);
					responseBytes = remoteStream.Read(responseBuffer, 0, responseBuffer.Length);
				}
				
				for (var i = 0; i < responseBytes; i++)
				{
					responseBuilder.Append(Convert.ToChar(responseBuffer[i]));
				}

				var response = responseBuilder.ToString();

				Logger.Debug("Cashlogy replied to exit code");
				Logger.Debug(response);

				var responseSplit = response.Split(new[] {'#'}, StringSplitOptions.RemoveEmptyEntries);

				// A status other than "0" is only logged and raises no event.
				if (responseSplit[0] != "0")
				{
					Log.Write($"Error Exiting: {responseSplit[1]}");
				}
			}
			catch (Exception ex)
			{
				Logger.Error(ex, "An error occurred during exit operation");
				ExceptionResponding(ex);
				Logger.Debug("OnExceptionLaunched fired");
			}
		}

		/// <summary>
		/// Sends "#Z#" on a background worker and returns at once; the reply is only logged and no
		/// event reports it.
		/// </summary>
		public void RequestCancellation()
		{
			// Verifies if the CashlogyConnector is running
			CheckConnectorStatus();

			Logger.Debug("Sending cancellation code to Cashlogy");

			var responseBuilder = new StringBuilder();
			var responseBuffer = new byte[8192];
			var responseBytes = 0;

			var worker = new BackgroundWorker();
			worker.DoWork += (a, b) =>
							{
								try
								{
									Logger.Debug("#Z#");
									lock (SocketLock)
									{
										var remoteStream = _tcpClient.GetStream();
										remoteStream.Flush();

										var cancellationMsg = _asciiEncoding.GetBytes("#Z#");

										remoteStream.Write(cancellationMsg, 0, cancellationMsg.Length);
										responseBytes = remoteStream.Read(responseBuffer, 0, responseBuffer.Length);
									}

									for (var i = 0; i < responseBytes; i++)
									{
										responseBuilder.Append(Convert.ToChar(responseBuffer[i]));
									}

									Logger.Debug("Cashlogy replied to cancellation code");
									Logger.Debug(() => responseBuilder.ToString());
								}
								catch (Exception ex)
								{
									Logger.Error(ex, "An error occurred during cancellation operation");
									ExceptionResponding(ex);
									Logger.Debug("OnExceptionLaunched fired");
								}
							};
			worker.RunWorkerAsync();
		}

		/// <summary>
		/// Looks up processes named CashlogyConnector and starts the configured path when none is
		/// found; a launch failure is only logged, and the following request then fails on the
		/// socket.
		/// </summary>
		private void CheckConnectorStatus()
		{
			// If is not running tries to launch it
			var processList = Process.GetProcessesByName("CashlogyConnector");
			if (processList.Length == 0)
			{
				try
				{
					Logger.Debug("Trying to launch CashlogyConnector");

					Process.Start(_config.ConnectorPath);

					Logger.Debug("CashlogyConnector launched");
				}
				catch (Exception ex)
				{
					Logger.Error(ex, "An error occurred while trying to launch CashlogyConnector");
					Log.Write(ex);
				}
			}
		}

		/// <summary>
		/// Asks the machine to collect the amount and returns a new operation identifier at once;
		/// the worker later raises ResponseReceived with the same identifier so callers can match
		/// the result.
		/// </summary>
		public string RequestSaleWithValue(decimal amount)
		{
			// Verifies if the CashlogyConnector is running
			CheckConnectorStatus();

			Logger.Debug("Sending charge code to Cashlogy");

			// The amount is sent in whole cents: 12.34 becomes "1234"; the "####" format prints
			// nothing for a zero value.
			var requestAmount = (amount * 100).ToString("####");
			var operationIdentifier = StringUtils.GetUniqueId().ToString();
			// Carries the identifier, the amount in cents, the second-screen flag and twips
			// position, and _screenOnTop, with the remaining fields fixed.
			var chargeCode = $"#C#{operationIdentifier}#1#{requestAmount}#{_showSecondScreen}#{_secondScreenXTwips}#{_secondScreenYTwips}#0#0#{_screenOnTop}#0#0#";

			var responseBuilder = new StringBuilder();
			var responseBytes = 0;
			var responseBuffer = new byte[8192];

			var worker = new BackgroundWorker();
			worker.DoWork += (a, b) =>
							{
								try
								{
									Logger.Debug(chargeCode);
									Logger.Debug("Operation identifier is {code}", operationIdentifier);

									lock (SocketLock)
									{
										var remoteStream = _tcpClient.GetStream();
										remoteStream.Flush();
										var chargeMsg = _asciiEncoding.GetBytes(chargeCode);

										remoteStream.Write(chargeMsg, 0, chargeMsg.Length);
										responseBytes = remoteStream.Read(responseBuffer, 0, responseBuffer.Length);
									}
			
									for (var i = 0; i < responseBytes; i++)
									{
										responseBuilder.Append(Convert.ToChar(responseBuffer[i]));
									}

									var response = responseBuilder.ToString();

									Logger.Debug("Cashlogy replied to charge code");
									Logger.Debug(response);

									// The status is at index 0; indexes 1 and 3 are inserted cents
									// that are added together, index 2 is change in cents, and
									// index 4, if present, is cash to book as money in.
									var responseSplit = response.Split(new[] {'#'}, StringSplitOptions.RemoveEmptyEntries);

									var responseArgs = new ResponseArgs
									{
										OperationIdentifier = operationIdentifier
									};


									var totalIn = 0M;
									var totalOwed = 0M;

									try
									{
										// Example reply "0#2000#766#0" gives totalIn 20.00 and
										// totalOwed 7.66; a missing or non-numeric field lands in
										// the catch below.
										totalIn = (Convert.ToInt32(responseSplit[1]) / 100.00M) + (Convert.ToInt32(responseSplit[3]) / 100.00M);
										totalOwed = Convert.ToInt32(responseSplit[2]) / 100.00M;

										// If there are dispensables (more changes than UFM), it is considered the CASH IN operation
										if (responseSplit.Length >= 5)
										{
											// Only present when the reply has at least five
											// fields; a positive value is booked as money in
											// before the sale result is reported.
											var cashIn = Convert.ToDecimal(responseSplit[4]) / 100;

											if (cashIn > 0)
											{
												var cashRegisterTransactionManager = new CashRegisterTransactionManager();

												var cashInTransactionResponse = cashRegisterTransactionManager.Transact(CashRegisterTransactionManager.CROperation.MoneyIn, cashIn, "Cashlogy backoffice");

												// A failed booking is reported on its own; the sale's answer below is still sent.
												if (cashInTransactionResponse != null && !cashInTransactionResponse.Success)
												{
													BusinessRuleFailureResponding(cashInTransactionResponse);
												}
												else
												{
													var argsCashIn = new CROperationArgs {Operation = cashInTransactionResponse.ResponseData};

													OnCashRegisterOperationReceived(this, argsCashIn);

													Logger.Debug("OnCashRegisterOperationReceived fired");
												}
											}
										}
									}
									catch (Exception)
									{
										responseArgs.ExtraData = new ExtraData
										{
											Data = Language.Translate(38791)
										};
										responseArgs.SuccessfullOperation = false;
									}

									// Every case sets SuccessfullOperation, so the status decides
									// success even when the amount parsing above failed.
									switch (responseSplit[0])
									{
										case "0":
											responseArgs.SuccessfullOperation = true;			
																		
											break;
										case "WR:LEVEL":
											// The sale counts as fully settled when everything
											// inserted was kept, or when inserted minus change
											// equals the amount: 20.00 - 7.66 = 12.34 for a 12.34
											// sale.
											if ((totalIn == amount) || (totalIn - totalOwed == amount))
											{
												responseArgs.ExtraData = BuildLevelsExtraData();
											}
											else
											{
												responseArgs.ExtraData = BuildMissingChangeExtraData(amount, totalIn, totalOwed);
											}

											responseArgs.SuccessfullOperation = true;

											break;
										case "WR:CANCEL":
											responseArgs.ExtraData = new ExtraData{Data = Language.Translate(38769)};
											responseArgs.SuccessfullOperation = false;

											break;
										case "ER:GENERIC":
											responseArgs.SuccessfullOperation = true;
											
											// "ER:GENERIC" is still treated as a success when
											// money moved; only a reply with no money in and no
											// change is a failure.
											if ((totalIn == amount) || (totalIn - totalOwed == amount))
											{
												responseArgs.ExtraData = BuildLevelsExtraData();
											}
											else if ((totalIn == 0) && (totalOwed == 0))
											{
												responseArgs.ExtraData = new ExtraData {Data = Language.Translate(38791)};
												responseArgs.SuccessfullOperation = false;
											}
											else
											{

												responseArgs.ExtraData = BuildMissingChangeExtraData(amount, totalIn, totalOwed);
											}

											break;
										case "ER:BUSY":
											responseArgs.ExtraData = new ExtraData {Data = Language.Translate(38786)};
											responseArgs.SuccessfullOperation = false;

											break;
										case "ER:BAD_DATA":
											responseArgs.ExtraData = new ExtraData {Data = Language.Translate(38787)};
											responseArgs.SuccessfullOperation = false;

											break;
										case "ER:CLAIM":
											responseArgs.ExtraData = new ExtraData {Data = Language.Translate(38789)};
											responseArgs.SuccessfullOperation = false;

											break;
										case "ER:ILLEGAL":
											responseArgs.ExtraData = new ExtraData {Data = Language.Translate(38790)};
											responseArgs.SuccessfullOperation = false;

											break;
										default:
											responseArgs.ExtraData = new ExtraData {Data = Language.Translate(38791)};
											responseArgs.SuccessfullOperation = false;

											break;
									}

									var extraData = responseArgs.ExtraData;

									// A failed result that has no message shows a generic text
									// followed by the raw reply.
									if (string.IsNullOrEmpty(extraData.Data) && !responseArgs.SuccessfullOperation)
									{
										responseArgs.ExtraData = new ExtraData {Data = string.Concat(Language.Translate(14392), "\n", response)};
									}

									// TotalOwed carries the requested amount, and TotalChange
									// carries the change value parsed from field 2.
									responseArgs.TotalInserted = totalIn;
									responseArgs.TotalOwed = amount;
									responseArgs.TotalChange = totalOwed;
									responseArgs.Type = ResponseArgs.TransactionType.Sale;

									OnResponseReceived(this, responseArgs);
			
									Logger.Debug("OnResponseReceived fired");
								}
								catch (Exception ex)
								{
									Logger.Error(ex, "An error occurred during charge operation");
									ExceptionResponding(ex);
									Logger.Debug("OnExceptionLaunched fired");
								}
							};
			worker.RunWorkerAsync();

			return operationIdentifier;
		}
		
		/// <summary>
		/// Compares the change due with the change actually given; amount 12.34, totalIn 20.00 and
		/// change 5.00 give change2 7.66 and missingChange 2.66, all four values going into the
		/// message.
		/// </summary>
		private static ExtraData BuildMissingChangeExtraData(decimal amount, decimal totalIn, decimal change)
		{
			var change2 = totalIn - amount;
			var missingChange = change2 - change;

			var missingChangeMessage = string.Format(Language.Translate(1121), totalIn, change2, change, missingChange);
			var extraData = new ExtraData
			{
				Data = missingChangeMessage,
				ShowMessage = true,
				MessageBlocksExecution = false,
				Type = MessageImage.Exclamation
			};

			return extraData;
		}

		/// <summary>
		/// Builds a non-blocking exclamation message from translated text, used when the amounts
		/// balance but the machine reported a warning or error status.
		/// </summary>
		private static ExtraData BuildLevelsExtraData()
		{
			var levelsMessage = Language.Translate(1119);
			var extraData = new ExtraData
			{
				Data = levelsMessage,
				ShowMessage = true,
				MessageBlocksExecution = false,
				Type = MessageImage.Exclamation
			};

			return extraData;
		}

		/// <summary>
		/// Asks the machine to pay out the amount and returns a new identifier at once; the worker
		/// reports the result through ResponseReceived with that identifier.
		/// </summary>
		public string RequestPaymentWithValue(decimal amount)
		{
			// Verifies if the CashlogyConnector is running
			CheckConnectorStatus();

			var responseBuilder = new StringBuilder();

			Logger.Debug("Sending dispense code to Cashlogy");

			var requestAmount = (amount * 100).ToString("####");
			var operationIdentifier = StringUtils.GetUniqueId().ToString();
			// Carries only the amount in cents and _screenOnTop, so 50.00 is sent as
			// "#P#5000#1#0#0#" when _screenOnTop is 1.
			var dispenseCode = $"#P#{requestAmount}#{_screenOnTop}#0#0#";

			var responseBuffer = new byte[100];
			var responseBytes = 0;

			var worker = new BackgroundWorker();
			worker.DoWork += (a, b) =>
							{
								try
								{
									Logger.Debug(dispenseCode);
									Logger.Debug("Dispense operation identifier is {code}", operationIdentifier);

									lock (SocketLock)
									{
										var remoteStream = _tcpClient.GetStream();
										remoteStream.Flush();
										var dispenseMsg = _asciiEncoding.GetBytes(dispenseCode);

										remoteStream.Write(dispenseMsg, 0, dispenseMsg.Length);
										responseBytes = remoteStream.Read(responseBuffer, 0, responseBuffer.Length);
									}
									
									for (var i = 0; i < responseBytes; i++)
									{
										responseBuilder.Append(Convert.ToChar(responseBuffer[i]));
									}

									var response = responseBuilder.ToString();

									Logger.Debug("Cashlogy replied to dispense code");
									Logger.Debug(response);

									var responseSplit = response.Split(new[] {'#'}, StringSplitOptions.RemoveEmptyEntries);

									var responseArgs = new ResponseArgs
									{
										OperationIdentifier = operationIdentifier
									};

									var paidOut = 0M;

									try
									{
										// Field 1 is the paid-out amount in cents; a missing or
										// non-numeric field leaves paidOut at 0 and sets a generic
										// failure that the switch below can override.
										paidOut = Convert.ToInt32(responseSplit[1]) / 100M;
									}
									catch (Exception)
									{
										responseArgs.ExtraData = new ExtraData
										{
											Data = Language.Translate(38791)
										};
										responseArgs.SuccessfullOperation = false;
									}

									switch (responseSplit[0])
									{
										case "0":
											responseArgs.SuccessfullOperation = true;

											break;
										case "WR:LEVEL":
											// A warning or generic error still counts as success,
											// with a message about any shortfall.
											responseArgs.ExtraData = BuildPaymentExtraData(amount, paidOut);
											responseArgs.SuccessfullOperation = true;

											break;
										case "WR:CANCEL":
											responseArgs.ExtraData = new ExtraData {Data = Language.Translate(38769)};
											responseArgs.SuccessfullOperation = false;

											break;
										case "ER:GENERIC":
											responseArgs.ExtraData = BuildPaymentExtraData(amount, paidOut);
											responseArgs.SuccessfullOperation = true;

											break;
										case "ER:BUSY":
											responseArgs.ExtraData = new ExtraData {Data = Language.Translate(38786)};
											responseArgs.SuccessfullOperation = false;

											break;
										case "ER:BAD_DATA":
											responseArgs.ExtraData = new ExtraData {Data = Language.Translate(38787)};
											responseArgs.SuccessfullOperation = false;

											break;
										case "ER:CLAIM":
											responseArgs.ExtraData = new ExtraData {Data = Language.Translate(38789)};
											responseArgs.SuccessfullOperation = false;

											break;
										case "ER:ILLEGAL":
											responseArgs.ExtraData = new ExtraData {Data = Language.Translate(38790)};
											responseArgs.SuccessfullOperation = false;

											break;
										default:
											responseArgs.ExtraData = new ExtraData {Data = Language.Translate(38791)};
											responseArgs.SuccessfullOperation = false;

											break;
									}

									var extraData = responseArgs.ExtraData;

									if (string.IsNullOrEmpty(extraData.Data) && !responseArgs.SuccessfullOperation)
									{
										responseArgs.ExtraData = new ExtraData { Data = string.Concat(Language.Translate(14392), "\n", response)};
									}

									responseArgs.TotalOwed = amount;
									responseArgs.TotalPaidOut = paidOut;
									responseArgs.Type = ResponseArgs.TransactionType.Payment;

									OnResponseReceived(this, responseArgs);
			
									Logger.Debug("OnResponseReceived fired");
								}
								catch (Exception ex)
								{
									Logger.Error(ex, "An error occurred during dispense operation");
									ExceptionResponding(ex);
									Logger.Debug("OnExceptionLaunched fired");
								}
							};
			worker.RunWorkerAsync();

			return operationIdentifier;
		}

		/// <summary>
		/// Uses the plain warning message when everything was paid; otherwise amount 50.00 with
		/// paidOut 45.00 reports a shortfall of 5.00.
		/// </summary>
		private ExtraData BuildPaymentExtraData(decimal amount, decimal paidOut)
		{
			if (paidOut == amount)
			{
				return BuildLevelsExtraData();
			}

			var missingCashMsg = string.Format(Language.Translate(1120), amount, paidOut, amount - paidOut);
			var extraData = new ExtraData
			{
				Data = missingCashMsg,
				ShowMessage = true,
				MessageBlocksExecution = false,
				Type = MessageImage.Exclamation
			};

			return extraData;
		}

		/// <summary>
		/// Logs the exception; socket errors show a message and call TryReconnect, while any other
		/// error raises ResponseReceived as a failure with no operation identifier.
		/// </summary>
		private void ExceptionResponding(Exception ex)
		{
			Log.Write(ex);

			if (ex is SocketException)
			{
				MessageDispatcher.Show(Language.Translate(38744, DriverDescription), Constant.ApplicationName, MessageButton.OK, MessageImage.Exclamation);

				TryReconnect();
			}
			else
			{
				var responseArgs = new ResponseArgs {ExtraData = new ExtraData {Data = Language.Translate(38791)}, SuccessfullOperation = false};

				OnResponseReceived(this, responseArgs);
			}
		}

		/// <summary>
		/// Does nothing for a successful response; otherwise it raises ResponseReceived with a null
		/// sender and the business error message, or a generic text when that message is null.
		/// </summary>
		private void BusinessRuleFailureResponding(FunctionResponse businessResponse)
		{
			if (businessResponse != null && businessResponse.Success)
			{
				return;
			}

			var responseArgs = new ResponseArgs {SuccessfullOperation = false};

			responseArgs.ExtraData = new ExtraData
			{
				Data = businessResponse.GetErrorMessage() ?? Language.Translate(38791)
			};

			OnResponseReceived(null, responseArgs);
		}

		#endregion

		#region ICashMachineBackOfficeOperation implementation

		/// <summary>
		/// Each read builds a new command that opens the back office with every option enabled.
		/// </summary>
		public BasicCommand ShowBackOfficeOperation
		{
			get
			{
				var showBackOfficeOperation = new BasicCommand(ShowBackOffice);
				
				return showBackOfficeOperation;
			}
		}

		#endregion


		/// <summary>
		/// Passes no permissions, so RequestBackOffice sends the default layout with every option
		/// flag set to 1.
		/// </summary>
		private void ShowBackOffice()
		{
			RequestBackOffice(null);
		}
	}
}
