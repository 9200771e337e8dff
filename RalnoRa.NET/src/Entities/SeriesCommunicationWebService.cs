/*
 * Registers, cancels, finishes and queries document series with the AT series web service. Each
 * public call builds a SOAP envelope text, posts it over HTTPS with a client certificate, and
 * turns the reply into a response object. The flow is SubmiteOperation or ConsultOperation, then
 * Send, which resets shared state and builds the XML, then CommunicateToWebService for the HTTP
 * exchange. The last two share two per-instance fields: the request text and the header-error
 * flag. Successful operations also update the stored counters through DocumentCounterProvider, so
 * one instance serves one call at a time.
 */
using RalnoRa.Data;
using RalnoRa.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace RalnoRa.Entities
{
	/// <summary>
	/// Both constructors check credentials against the licence VAT number, so an instance always
	/// carries a username starting with XDLicence.ClientVat.
	/// </summary>
	public class SeriesCommunicationWebService
	{
		/// <summary>
		/// Set when the transport layer returns a SOAP fault ("FAIL" prefix), and reset by each
		/// Send. It tells SubmiteOperation and ConsultOperation to read a faultstring instead of a
		/// normal result.
		/// </summary>
		private bool _headerError = false;
		private ATWebService _atWebService = new ATWebService();
		/// <summary>
		/// The full SOAP request of the current call. Send clears it, then GenerateXmlString
		/// appends the header and the body to it, and CommunicateToWebService posts it.
		/// </summary>
		private string _oRequest = "";
		/// <summary>
		/// Persists counter changes after AT accepts a Register, Finish or Cancel, and lists the
		/// active counters for the bulk finish and cancel options.
		/// </summary>
		private DocumentCounterProvider _counterProvider = new DocumentCounterProvider();

		#region Constructors
		/// <summary>
		/// Contruct a new 'SeriesCommunicationWebService'.
		/// </summary>
		public SeriesCommunicationWebService()
		{
			// Preserve the depracated support to modes that were set on the fly in the previous versions of the webservicces.
			if (GlobalVars.SpecialSettings.CommunicationSeriesTestMode)
			{
				// In test mode the certificate is loaded from a relative path on every request, so
				// the file must be reachable from the process working directory.
				_atWebService.CertificatePath = "TesteWebService.pfx";
				_atWebService.CertificatePassword = "TEST_CERTIFICATE_PASSWORD";
			}

			// Read credentials that were pre-configured on the program, and use them if available.
			// If not available the application must send credentials in the constructor.
			ConfigProvider configProvider = new ConfigProvider();
			// When no stored configuration exists, this freshly built config is the one checked
			// below, so its defaults decide whether Active passes.
			SeriesCommunicationConfig config = new SeriesCommunicationConfig();
			if (configProvider.ConfigExists(config))
			{
				configProvider.Get(config);
			}

			// The Active check runs before the credential check, so a disabled configuration
			// throws here even when credentials are set.
			if (!config.Active)
				throw new Exception("Não tem activa a opção para utilização do WebService!");

			if (!string.IsNullOrEmpty(config.Username) && !string.IsNullOrEmpty(config.Password))
			{
				_atWebService.ATUser = config.Username.Trim();
				// The stored password is encrypted with the trimmed username as key, so changing
				// the username without re-saving the password makes this decryption wrong.
				_atWebService.ATPass = SimpleCrypt.Decrypt(config.Password, config.Username.Trim());
			}
			else
				throw new Exception("Deve definir o utilizador e respetiva senha para utilização do WebService!");

			// Prevent the use of other client credentials than the defined on License.
			if (!_atWebService.ATUser.StartsWith(XDLicence.ClientVat))
				throw new Exception("O utilizador não está de acordo com o NIF da licença.");
		}

		/// <summary>
		/// Contruct a new 'SeriesCommunicationWebService' with given username and password.
		/// </summary>
		/// <param name="username">The username for AT webservices utilization.</param>
		/// <param name="password">The password for AT webservices utilization.</param>
		public SeriesCommunicationWebService(string username, string password)
		{
			// Prevent the use of other client credentials than the defined on License.
			if (!username.StartsWith(XDLicence.ClientVat))
				throw new Exception("O utilizador não está de acordo com o NIF da licença.");

			// Preserve the depracated support to modes that were set on the fly in the previous versions of the webservicces.
			if (GlobalVars.SpecialSettings.CommunicationSeriesTestMode)
			{
				_atWebService.CertificatePath = "TesteWebService.pfx";
				_atWebService.CertificatePassword = "TEST_CERTIFICATE_PASSWORD";
			}

			// Save Passed credentials.
			if (!string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password))
			{
				_atWebService.ATUser = username.Trim();
				// The password argument is decrypted like the stored one, so callers must pass it
				// in the encrypted form and not as plain text.
				_atWebService.ATPass = SimpleCrypt.Decrypt(password, username.Trim());
			}
			else
				throw new Exception("Deve definir o utilizador e respetiva senha para utilização do WebService!");
		}
		#endregion

		#region API Function
		/// <summary>
		/// Resets the fault flag and the request buffer first; without the reset, text from a
		/// previous call on this instance would be prepended to the new envelope.
		/// </summary>
		private string Send(SeriesCommunicationOperation operation, XConfigDocumentsCountersBE atSerie)
		{
			_headerError = false;
			_oRequest = "";

			// Prepare values that are dynamically generated based on request data.
			_atWebService.BuildCredentials();

			// Generate request xml for operation and where the documents series data is the payload
			GenerateXmlString(operation, atSerie);

			// Send the request and returns the AT response.
			return CommunicateToWebService();
		}

		private string Send(ConsultSeriesRequest consultRequest)
		{
			_headerError = false;
			_oRequest = "";

			// Prepare values that are dynamically generated based on request data.
			_atWebService.BuildCredentials();

			// Generate request xml for operation and where the documents series data is the payload
			GenerateXmlString(consultRequest);

			// Send the request and returns the AT response.
			return CommunicateToWebService();
		}

		/// <summary>
		/// Returns the raw reply body on success. On timeouts it returns "TIMEOUT " plus the
		/// message, on HTTP protocol errors "FAIL" plus the error body, on other web errors "ERROR
		/// " plus the message, and null on any other exception. The callers branch on these
		/// prefixes.
		/// </summary>
		private string CommunicateToWebService()
		{
			// The addresses are the application settings "ATSeriesServiceUrl" and "ATSeriesServiceTestUrl" when set.
			string servicesUrl = System.Configuration.ConfigurationManager.AppSettings["ATSeriesServiceUrl"] ?? "https://servicos.portaldasfinancas.gov.pt:422/SeriesWSService";
			string requestSoapActionUrl = "https://servicos.portaldasfinancas.gov.pt/SeriesWSService/";

			if (GlobalVars.SpecialSettings.CommunicationSeriesTestMode)
			{
				// Test mode replaces only the endpoint address; the SOAPAction header value stays
				// the same for both environments.
				servicesUrl = System.Configuration.ConfigurationManager.AppSettings["ATSeriesServiceTestUrl"] ?? "https://servicos.portaldasfinancas.gov.pt:722/SeriesWSService";
			}

			try
			{
				var request = (HttpWebRequest)WebRequest.Create(servicesUrl);
				// Timeout is in milliseconds; when it expires, the catch below returns the
				// "TIMEOUT" string rather than throwing.
				request.Timeout = 30000; // 30 sec's timeout
				request.Headers.Add("SOAPAction", requestSoapActionUrl);

				// The client certificate is loaded from file on every call, so a wrong path or
				// password ends in the general catch and yields null.
				X509Certificate2 certificateAt = new X509Certificate2(_atWebService.CertificatePath, _atWebService.CertificatePassword, X509KeyStorageFlags.DefaultKeySet);
				request.ClientCertificates.Add(certificateAt);

				request.Method = "POST";
				request.ContentType = "text/xml; charset=utf-8";
				request.Accept = "text/xml";

				// Write XML request to webservice
				byte[] soapXmlBytes = Encoding.UTF8.GetBytes(_oRequest);

				// Length is the UTF-8 byte count, not the character count: a body holding "ç"
				// counts 2 bytes for that character.
				request.ContentLength = soapXmlBytes.Length;

				Stream requestStream = request.GetRequestStream();
				requestStream.Write(soapXmlBytes, 0, soapXmlBytes.Length);
				requestStream.Close();

				HttpWebResponse httpWebResponse = (HttpWebResponse)request.GetResponse();

				// A non-200 status that did not raise a WebException is only logged; the body is
				// still read and returned as a normal reply.
				if (httpWebResponse.StatusCode != HttpStatusCode.OK)
				{
					// this will only happen if AT changes to make the call fail with a http code other than 200.
					Log.Write($"Error - Status Code: {httpWebResponse.StatusCode}");
				}

				Stream responseStream = httpWebResponse.GetResponseStream();
				StreamReader responseStreamReader = new StreamReader(responseStream, Encoding.GetEncoding("UTF-8"));
				string soapResult = responseStreamReader.ReadToEnd();

				responseStreamReader.Close();
				responseStream.Close();
				httpWebResponse.Close();
				Console.WriteLine("Response: " + soapResult);

				return soapResult;
			}
			// Interceptar erros vindos da camada de http e devolver a resposta na mesma.
			catch (WebException webEx)
			{
				// Only timeouts, protocol errors and other WebExceptions get prefixed strings; the
				// caller strips or checks these prefixes before parsing XML.
				if (webEx.Status == WebExceptionStatus.Timeout)
				{
					Log.Write("Timout: " + webEx);
					return "TIMEOUT " + webEx.Message;
				}
				else if (webEx.Status == WebExceptionStatus.ProtocolError)
				{
					// Devolve erros vindos da camada protocolo (inclui SoapExceptions).
					var soapResult = new StreamReader(webEx.Response.GetResponseStream()).ReadToEnd();
					Log.Write("Failed Response: " + soapResult);
					// No space follows "FAIL", so callers remove exactly four characters to get
					// back the SOAP fault XML.
					return "FAIL" + soapResult;
				}

				Log.Write(webEx);
				return "ERROR " + webEx.Message;
			}
			catch (Exception ex)
			{
				Log.Write("General exception: " + ex);
				// A null return reaches the callers' StartsWith, which throws there and is turned
				// into an error result by their catch blocks.
				return null;
			}
		}

		/// <summary>
		/// The header is appended first and the operation body second. Each body builder closes the
		/// envelope itself, so nothing may be appended after it.
		/// </summary>
		private void GenerateXmlString(SeriesCommunicationOperation operation, XConfigDocumentsCountersBE atSerie)
		{
			_oRequest += _atWebService.GenerateHeaderXmlStringToSeries();

			// An operation value outside these three cases adds no body, leaving only the header
			// in the request.
			switch (operation)
			{
				case SeriesCommunicationOperation.Register:
					_oRequest += RegisterSeries(atSerie);
					break;
				case SeriesCommunicationOperation.Cancel:
					_oRequest += CancelSeries(atSerie);
					break;
				case SeriesCommunicationOperation.Finish:
					_oRequest += FinishSeries(atSerie);
					break;
			}
		}

		private void GenerateXmlString(ConsultSeriesRequest consultRequest)
		{
			_oRequest += _atWebService.GenerateHeaderXmlStringToSeries();
			_oRequest += ConsultSeries(consultRequest);
		}

		// O campo da tag <meioProcessamento> pode apresentar os valores :
		// 	PI - Programa Informático
		// 	PF - Processamento informatico
		// 	MM - Manual mecanográfico
		// 	Ver a listagem na 'tabela de Domínio'

		private string RegisterSeries(XConfigDocumentsCountersBE atSerie)
		{
			// Series and document type are looked up in the in-memory global lists by the
			// counter's ids; the nature is then matched on the type's InvoiceType.
			XConfigDocumentsSeriesBE serie = GlobalVars.GlobalListXConfigDocumentsSeries.FirstOrDefault(x => x.Id == atSerie.SerieId);
			XConfigDocumentsTypesBE docType = GlobalVars.GlobalListXConfigDocumentsTypes.FirstOrDefault(x => x.Id == atSerie.DocumentId);

			DocumentNature docNature = DocumentNature.GetATCUDDocumentNatureList().FirstOrDefault(x => x.KeyId == docType.InvoiceType);
			string registarSerieRequest = "";
			// If any lookup fails, an empty body is returned and only logged, so the request is
			// still sent with just the header.
			if (serie != null && docType != null && docNature != null)
			{
				DateTime firstValidityDate = serie.InitialDate;
				// AT gets no start date in the past: a series whose InitialDate is 2020-01-01 and
				// is registered on 2024-03-10 is sent with 2024-03-10.
				if (firstValidityDate < DateTime.Now)
					firstValidityDate = DateTime.Now;

				// Defines minimal correct values to make AT accepts registration.

				string atSerieType = "";
				// P, M and EI map to "N" and D maps to "R". I, Z and any source not listed leave
				// the type empty.
				switch ((SourceBilling)serie.SourceBilling)
				{
					case SourceBilling.P:
					case SourceBilling.M:
					case SourceBilling.EI:
						atSerieType = "N";
						break;
					case SourceBilling.D:
						atSerieType = "R";
						break;
					case SourceBilling.I:  // Série provisória de documentos do Sistema de Gestão de Cobranças.
					case SourceBilling.Z:  // Série provisória de documentos dos Sistemas de Gestão de Consignação.
						atSerieType = "";  // Série INTERNA (inclui Séries Provisórias).
						break;
				}

				registarSerieRequest += "<S:Body>";
				registarSerieRequest += $"<ns0:registarSerie xmlns:ns0=\"http://at.gov.pt/\">";
				registarSerieRequest += $"<serie>{serie.Id}</serie>";
				registarSerieRequest += $"<tipoSerie>{atSerieType}</tipoSerie>";
				registarSerieRequest += $"<classeDoc>{SecurityElement.Escape(docNature.ClassDoc)}</classeDoc>";
				registarSerieRequest += $"<tipoDoc>{SecurityElement.Escape(docNature.ATKeyId)}</tipoDoc>";
				// RegisterCounter has already lowered the counter by one when it was above 1, so a
				// counter of 10 is sent as 9.
				registarSerieRequest += $"<numInicialSeq>{atSerie.Counter}</numInicialSeq>";
				registarSerieRequest += $"<dataInicioPrevUtiliz>{firstValidityDate.ToString("yyyy-MM-dd")}</dataInicioPrevUtiliz>"; // "2020-02-19"
				registarSerieRequest += $"<numCertSWFatur>{serie.CertificationNumber}</numCertSWFatur>";
				registarSerieRequest += $"<meioProcessamento>PI</meioProcessamento>";
				registarSerieRequest += $"</ns0:registarSerie>";
				registarSerieRequest += "</S:Body>";
				// The body closes the envelope opened before it, so the result is a complete SOAP
				// document only after the header text.
				registarSerieRequest += "</S:Envelope>";
			}
			else
			{
				Log.Write("Series Communication - Serie or DocType or Nature NULL");
			}

			return registarSerieRequest;
		}

		private string CancelSeries(XConfigDocumentsCountersBE atSerie)
		{
			XConfigDocumentsSeriesBE serie = GlobalVars.GlobalListXConfigDocumentsSeries.FirstOrDefault(x => x.Id == atSerie.SerieId);
			XConfigDocumentsTypesBE docType = GlobalVars.GlobalListXConfigDocumentsTypes.FirstOrDefault(x => x.Id == atSerie.DocumentId);

			DocumentNature docNature = DocumentNature.GetATCUDDocumentNatureList().FirstOrDefault(x => x.KeyId == docType.InvoiceType);
			string anularSerieRequest = "";
			if (serie != null && docType != null && docNature != null)
			{
				// Defines minimal correct values to make AT accepts registration.

				anularSerieRequest += "<S:Body>";
				// Cancellation identifies the series by the validation code AT returned at
				// registration, which RegisterCounter stores in DocumentSeriesId.
				anularSerieRequest += $"<ns0:anularSerie xmlns:ns0=\"http://at.gov.pt/\">";
				anularSerieRequest += $"<serie>{serie.Id}</serie>";
				anularSerieRequest += $"<classeDoc>{SecurityElement.Escape(docNature.ClassDoc)}</classeDoc>";
				anularSerieRequest += $"<tipoDoc>{SecurityElement.Escape(docNature.ATKeyId)}</tipoDoc>";
				anularSerieRequest += $"<codValidacaoSerie>{atSerie.DocumentSeriesId}</codValidacaoSerie>";
				// The reason code and the non-emission declaration are fixed, so every
				// cancellation is sent with the same values.
				anularSerieRequest += $"<motivo>ER</motivo>";
				anularSerieRequest += $"<declaracaoNaoEmissao>true</declaracaoNaoEmissao>";
				anularSerieRequest += $"</ns0:anularSerie>";
				anularSerieRequest += "</S:Body>";
				anularSerieRequest += "</S:Envelope>";
			}
			else
			{
				Log.Write("Series Communication - Serie or DocType or Nature NULL");
			}

			return anularSerieRequest;
		}

		private string FinishSeries(XConfigDocumentsCountersBE atSerie)
		{
			XConfigDocumentsSeriesBE serie = GlobalVars.GlobalListXConfigDocumentsSeries.FirstOrDefault(x => x.Id == atSerie.SerieId);
			XConfigDocumentsTypesBE docType = GlobalVars.GlobalListXConfigDocumentsTypes.FirstOrDefault(x => x.Id == atSerie.DocumentId);

			DocumentNature docNature = DocumentNature.GetATCUDDocumentNatureList().FirstOrDefault(x => x.KeyId == docType.InvoiceType);
			string finishSerieRequest = "";
			if (serie != null && docType != null && docNature != null)
			{
				// Defines minimal correct values to make AT accepts registration.

				finishSerieRequest += "<S:Body>";
				finishSerieRequest += $"<ns0:finalizarSerie xmlns:ns0=\"http://at.gov.pt/\">";
				finishSerieRequest += $"<serie>{serie.Id}</serie>";
				finishSerieRequest += $"<classeDoc>{SecurityElement.Escape(docNature.ClassDoc)}</classeDoc>";
				finishSerieRequest += $"<tipoDoc>{SecurityElement.Escape(docNature.ATKeyId)}</tipoDoc>";
				finishSerieRequest += $"<codValidacaoSerie>{atSerie.DocumentSeriesId}</codValidacaoSerie>";
				//"O número do 1º documento emitido é o ZERO - Neste caso a tag seqUltimoDocEmitido será igual a ZERO"
				finishSerieRequest += $"<seqUltimoDocEmitido>{((atSerie.Counter <= 1) ? atSerie.Counter : atSerie.Counter - 1)}</seqUltimoDocEmitido>";
				finishSerieRequest += $"<justificacao></justificacao>";
				finishSerieRequest += $"</ns0:finalizarSerie>";
				finishSerieRequest += "</S:Body>";
				finishSerieRequest += "</S:Envelope>";
			}
			else
			{
				Log.Write("Series Communication - Serie or DocType or Nature NULL");
			}

			return finishSerieRequest;
		}

		/// <summary>
		/// Unlike the other body builders, this one takes no global lookups and never returns
		/// empty; it always produces a closed envelope body.
		/// </summary>
		private string ConsultSeries(ConsultSeriesRequest consultRequest)
		{
			string consultSerieRequest = "";

			// Defines minimal correct values to make AT accepts registration.
			consultSerieRequest += "<S:Body>";
			consultSerieRequest += $"<ns0:consultarSeries xmlns:ns0=\"http://at.gov.pt/\">";

			// Each filter is emitted only when it has non-blank text, and always in this fixed
			// element order, so an all-empty request queries with no filters.
			if (!string.IsNullOrWhiteSpace(consultRequest.SerieField))
				consultSerieRequest += $"<serie>{ SecurityElement.Escape(consultRequest.SerieField)}</serie>";

			if (!string.IsNullOrWhiteSpace(consultRequest.TipoSerieField))
				consultSerieRequest += $"<tipoSerie>{SecurityElement.Escape(consultRequest.TipoSerieField)}</tipoSerie>";

			if (!string.IsNullOrWhiteSpace(consultRequest.ClasseDocField))
				consultSerieRequest += $"<classeDoc>{SecurityElement.Escape(consultRequest.ClasseDocField)}</classeDoc>";

			if (!string.IsNullOrWhiteSpace(consultRequest.TipoDocField))
				consultSerieRequest += $"<tipoDoc>{SecurityElement.Escape(consultRequest.TipoDocField)}</tipoDoc>";		
			
			if (!string.IsNullOrWhiteSpace(consultRequest.CodValidacaoSerieField))
				consultSerieRequest += $"<codValidacaoSerie>{SecurityElement.Escape(consultRequest.CodValidacaoSerieField)}</codValidacaoSerie>";

			// Dates are only checked against null, and are written as year-month-day without a
			// time part.
			if (consultRequest.DataRegistoDeField != null)
				consultSerieRequest += $"<dataRegistoDe>{consultRequest.DataRegistoDeField.ToString("yyyy-MM-dd")}</dataRegistoDe>";

			if (consultRequest.DataRegistoAteField != null)
				consultSerieRequest += $"<dataRegistoAte>{consultRequest.DataRegistoAteField.ToString("yyyy-MM-dd")}</dataRegistoAte>";

			if (!string.IsNullOrWhiteSpace(consultRequest.EstadoField))
				consultSerieRequest += $"<estado>{SecurityElement.Escape(consultRequest.EstadoField)}</estado>";

			if (!string.IsNullOrWhiteSpace(consultRequest.MeioProcessamentoField))
				consultSerieRequest += $"<meioProcessamento>{SecurityElement.Escape(consultRequest.MeioProcessamentoField)}</meioProcessamento>";

			consultSerieRequest += $"</ns0:consultarSeries>";
			consultSerieRequest += "</S:Body>";
			consultSerieRequest += "</S:Envelope>";

			return consultSerieRequest;
		}

		#endregion

		#region Pubic Functions
		/// <summary>
		/// Registers one counter with AT and, on success, saves the returned validation code and
		/// the Active state. The counter's Counter value is changed only for the call and the save,
		/// and is restored before returning.
		/// </summary>
		public FunctionResponse RegisterCounter(XConfigDocumentsCountersBE counter)
		{
			FunctionResponse fResponse = new FunctionResponse(true);

			// Save de value in new variable to restore it at the end od operation
			int currentCounterValue = counter.Counter;
			// Since the communication is prior to consumption the maximum counter 0
			// need to be handle when its 1 and the documents wants to comsume it.
			if (counter.Counter > 1) counter.Counter -= 1;

			try
			{
				// Errors come back as text in the FunctionResponse rather than as exceptions, from
				// both the AT result message and the catch below.
				SeriesCommunicationResp operationResponse = SubmiteOperation(SeriesCommunicationOperation.Register, counter);
				if (operationResponse.IsValidResponse)
				{
					// AT's validation code is kept so that later Cancel and Finish requests can
					// name this series in codValidacaoSerie.
					counter.DocumentSeriesId = operationResponse.InfoSerie.CodValidacaoSerie;
					counter.ATSeriesState = SeriesCommunicationState.Active;
					// A counter of 1 is sent unchanged and then saved as 0, while the object gets
					// 1 back after the save.
					if (currentCounterValue == 1)
					{
						// Confirm that the document of max counter 0 are setted to 1
						counter.Counter = 0;
					}
					// No need for further updates since the column 'CommunicationState' is not
					// necessary in the context of this aplication.
					_counterProvider.Save(counter, false);
				}
				else
				{
					fResponse.AppendError(operationResponse.InfoResultOper.MsgResultOper);
				}
			}
			catch (Exception e)
			{
				fResponse.AppendError(e.Message);
			}

			// Restore the value in the Counter field after the communication
			counter.Counter = currentCounterValue;
			return fResponse;
		}

		/// <summary>
		/// Posts one Register, Cancel or Finish request and fills a SeriesCommunicationResp.
		/// Transport failures return early with only MsgResultOper filled; a SOAP fault returns its
		/// faultstring; otherwise infoResultOper is parsed, and infoSerie only when the result is
		/// valid.
		/// </summary>
		public SeriesCommunicationResp SubmiteOperation(SeriesCommunicationOperation operation, XConfigDocumentsCountersBE atSerie)
		{
			SeriesCommunicationResp sResponse = new SeriesCommunicationResp(operation);

			string response = string.Empty;

			try
			{
				response = Send(operation, atSerie);

				// Order matters: "FAIL" is the only prefix that continues to XML parsing, while
				// "TIMEOUT" and "ERROR" return at once.
				if (response.StartsWith("FAIL"))
				{
					_headerError = true;
					// Removes the four-character prefix, leaving the fault XML that the
					// _headerError branch loads.
					response = response.Substring(4);
				}
				else if (response.StartsWith("TIMEOUT"))
				{
					// The transport text, prefix included, becomes the result message shown to the
					// caller.
					sResponse.InfoResultOper.CodResultOper = "0";
					sResponse.InfoResultOper.MsgResultOper = response;
					return sResponse;
				}
				else if (response.StartsWith("ERROR"))
				{
					sResponse.InfoResultOper.CodResultOper = "0";
					sResponse.InfoResultOper.MsgResultOper = response;
					return sResponse;
				}
			}
			catch (Exception ex)
			{
				// This also catches the null reply case, since calling StartsWith on null throws.
				Log.Write(ex);
				sResponse.InfoResultOper.CodResultOper = "0";
				sResponse.InfoResultOper.MsgResultOper = ex.Message;
				return sResponse;
			}

			// The flag was reset in Send and set only above, so it reflects just this call's
			// reply.
			if (_headerError)
			{
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				doc.LoadXml(response);
				sResponse.InfoResultOper.CodResultOper = "0";
				XmlNodeList errors = doc.GetElementsByTagName("faultstring");
				// Only the first faultstring is used; the document is loaded with no resolver.
				sResponse.InfoResultOper.MsgResultOper = errors[0].InnerText;
				return sResponse;
			}

			using (var reader = new StringReader(response))
			using (var xmlReader = new XmlTextReader(reader))
			{
				xmlReader.DtdProcessing = DtdProcessing.Prohibit;
				// The reader is moved to the first infoResultOper element, and only that subtree
				// is deserialized, skipping the envelope around it.
				xmlReader.ReadToDescendant("infoResultOper");
				var xmlserializer = new XmlSerializer(typeof(OperationResultInfo));
				sResponse.InfoResultOper = (OperationResultInfo)xmlserializer.Deserialize(xmlReader.ReadSubtree());
			}

			// The operation was fulfilled by the result is different of 0 'OK' regarding 'codResultOper'
			if (!sResponse.IsValidResponse)
				return sResponse;

			// The reply is read a second time from the start, because the first reader has gone
			// past the infoSerie element.
			using (var reader = new StringReader(response))
			using (var xmlReader = new XmlTextReader(reader))
			{
				xmlReader.DtdProcessing = DtdProcessing.Prohibit;
				xmlReader.ReadToDescendant("infoSerie");
				var xmlserializer = new XmlSerializer(typeof(SeriesInfo));
				sResponse.InfoSerie = (SeriesInfo)xmlserializer.Deserialize(xmlReader.ReadSubtree());
			}

			// Local state for Finish and Cancel is updated only after AT's valid answer; Register
			// state is saved by RegisterCounter instead.
			if (operation == SeriesCommunicationOperation.Finish)
				_counterProvider.ATSeriesState(atSerie.Id, SeriesCommunicationState.Finished);

			if (operation == SeriesCommunicationOperation.Cancel)
				_counterProvider.ATSeriesState(atSerie.Id, SeriesCommunicationState.Canceled);

			return sResponse;
		}

		/// <summary>
		/// Follows the same prefix, fault and result-parsing steps as SubmiteOperation, but reads
		/// the series list and changes no stored counter.
		/// </summary>
		public ConsultSeriesCommunicationResp ConsultOperation(ConsultSeriesRequest consultRequest)
		{
			ConsultSeriesCommunicationResp sResponse = new ConsultSeriesCommunicationResp();

			string response = string.Empty;

			try
			{
				response = Send(consultRequest);

				if (response.StartsWith("FAIL"))
				{
					_headerError = true;
					response = response.Substring(4);
				}
				else if (response.StartsWith("TIMEOUT"))
				{
					sResponse.InfoResultOper.CodResultOper = "0";
					sResponse.InfoResultOper.MsgResultOper = response;
					return sResponse;
				}
				else if (response.StartsWith("ERROR"))
				{
					sResponse.InfoResultOper.CodResultOper = "0";
					sResponse.InfoResultOper.MsgResultOper = response;
					return sResponse;
				}
			}
			catch (Exception ex)
			{
				Log.Write(ex);
				sResponse.InfoResultOper.CodResultOper = "0";
				sResponse.InfoResultOper.MsgResultOper = ex.Message;
				return sResponse;
			}

			if (_headerError)
			{
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				doc.LoadXml(response);
				sResponse.InfoResultOper.CodResultOper = "0";
				XmlNodeList errors = doc.GetElementsByTagName("faultstring");
				sResponse.InfoResultOper.MsgResultOper = errors[0].InnerText;
				return sResponse;
			}

			using (var reader = new StringReader(response))
			using (var xmlReader = new XmlTextReader(reader))
			{
				xmlReader.DtdProcessing = DtdProcessing.Prohibit;
				xmlReader.ReadToDescendant("infoResultOper");
				var xmlserializer = new XmlSerializer(typeof(OperationResultInfo));
				sResponse.InfoResultOper = (OperationResultInfo)xmlserializer.Deserialize(xmlReader.ReadSubtree());
			}

			// The operation was fulfilled by the result is different of 0 'OK' regarding 'codResultOper'
			if (!sResponse.IsValidResponse)
				return sResponse;

			using (var reader = new StringReader(response))
			using (var xmlReader = new XmlTextReader(reader))
			{
				xmlReader.DtdProcessing = DtdProcessing.Prohibit;
				// The whole consultarSeriesResp subtree is deserialized as a SeriesInfoArray, from
				// which only its InfoSerie list is kept.
				xmlReader.ReadToDescendant("consultarSeriesResp");
				var xmlserializer = new XmlSerializer(typeof(SeriesInfoArray));
				var infoSeriesArray = (SeriesInfoArray)xmlserializer.Deserialize(xmlReader.ReadSubtree());

				sResponse.InfoSerie = infoSeriesArray.InfoSerie;
			}

			return sResponse;
		}

		/// <summary>
		/// Finishes every active counter of a series, one request each. A failing counter adds its
		/// errors and the loop goes on, so some counters may finish while others do not.
		/// </summary>
		public FunctionResponse FinishSeriesOption(int seriesId)
		{
			FunctionResponse functionResponse = new FunctionResponse(true);
			try
			{
				List<XConfigDocumentsCountersBE> counters = _counterProvider.GetAllActivesForSerie(seriesId);
				if (counters != null && counters.Count > 0)
				{
					foreach (XConfigDocumentsCountersBE counter in counters)
					{
						FunctionResponse fResponse = new FunctionResponse();
						// The empty response built on the line above is replaced at once by the
						// per-counter result.
						fResponse = FinishSeriesOption(counter);
						if (!fResponse.Success)
						{
							functionResponse.AppendError(fResponse.ErrorList);
						}
					}
				}
				else
				{
					// A series with no active counters is reported as an error, not as a silent
					// success.
					functionResponse.AppendError("Não existem 'Séries AT' a finalizar para a série seleccionada.");
				}
			}
			catch (Exception ex)
			{
				functionResponse.AppendError(ex.Message);
			}

			return functionResponse;
		}

		/// <summary>
		/// Wraps SubmiteOperation for Finish; the Finished state is saved inside SubmiteOperation
		/// only on a valid reply.
		/// </summary>
		public FunctionResponse FinishSeriesOption(XConfigDocumentsCountersBE counter)
		{
			FunctionResponse functionResponse = new FunctionResponse(true);
			try
			{
				SeriesCommunicationResp operationResponse = SubmiteOperation(SeriesCommunicationOperation.Finish, counter);
				if (!operationResponse.IsValidResponse)
				{
					functionResponse.AppendError(operationResponse.InfoResultOper.MsgResultOper);
				}
			}
			catch (Exception ex)
			{
				functionResponse.AppendError(ex.Message);
			}

			return functionResponse;
		}

		/// <summary>
		/// Same pattern as the bulk finish: every active counter is cancelled on its own, and the
		/// errors are gathered into one response.
		/// </summary>
		public FunctionResponse CancelSeriesOption(int seriesId)
		{
			FunctionResponse functionResponse = new FunctionResponse(true);
			try
			{
				List<XConfigDocumentsCountersBE> counters = _counterProvider.GetAllActivesForSerie(seriesId);
				if (counters != null && counters.Count > 0)
				{
					foreach (XConfigDocumentsCountersBE counter in counters)
					{
						FunctionResponse fResponse = new FunctionResponse();
						fResponse = CancelSeriesOption(counter);
						if (!fResponse.Success)
						{
							functionResponse.AppendError(fResponse.ErrorList);
						}
					}
				}
				else
				{
					functionResponse.AppendError("Não existem 'Séries AT' a anular para a série seleccionada.");
				}
			}
			catch (Exception ex)
			{
				functionResponse.AppendError(ex.Message);
			}

			return functionResponse;
		}

		/// <summary>
		/// Wraps SubmiteOperation for Cancel; the Canceled state is saved there only when AT's
		/// reply is valid.
		/// </summary>
		public FunctionResponse CancelSeriesOption(XConfigDocumentsCountersBE counter)
		{
			FunctionResponse functionResponse = new FunctionResponse(true);
			try
			{
				SeriesCommunicationResp operationResponse = SubmiteOperation(SeriesCommunicationOperation.Cancel, counter);
				if (!operationResponse.IsValidResponse)
				{
					functionResponse.AppendError(operationResponse.InfoResultOper.MsgResultOper);
				}
			}
			catch (Exception ex)
			{
				functionResponse.AppendError(ex.Message);
			}

			return functionResponse;
		}
		#endregion
	}
}
