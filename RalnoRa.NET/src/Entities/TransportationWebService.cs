/*
 * Turns one transport document into a SOAP request for the tax authority's transport documents
 * service, posts it over HTTPS with a client certificate, and reads the reply. Either document
 * constructor copies its source data into a StockMovement. On the way it fills empty address parts
 * with defaults, cuts long text and maps the invoice type to a movement type. ValidaEnvio calls
 * send, which builds credentials, has GenerateXmlString append the envelope to oRequest, and posts
 * it. ValidaEnvio then parses the returned text into a list of strings. The parameterless
 * constructor reads the global configuration and throws when the web service user or password is
 * empty.
 */
using RestSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    /// <summary>
    /// Holds the StockMovement built by a constructor and the request text built from it. oRequest
    /// is only ever appended to, so one instance serves one send.
    /// </summary>
    public class TransportationWebService
    {

        #region Attributes

        /// <summary>
        /// Global configuration read by the parameterless constructor; only the AT user and
        /// encrypted password are used here.
        /// </summary>
        private XConfigBE _xconfig;
        /// <summary>
        /// Carries the user, password, certificate path and certificate password used by send, and
        /// supplies the SOAP header text for GenerateXmlString.
        /// </summary>
        private ATWebService _atWebService = new ATWebService();
        /// <summary>
        /// Set by ValidaEnvio when send's result starts with FAIL; it then reads faultcode and
        /// faultstring instead of ResponseStatus.
        /// </summary>
        private bool headerError = false;
        /// <summary>
        /// SOAP envelope built by GenerateXmlString through repeated appends and posted as UTF-8 by
        /// send.
        /// </summary>
        private string oRequest = "";
        /// <summary>
        /// Picks SupplierTaxID or CustomerTaxID as the element name for the entity tax id in
        /// GenerateXmlString; each document constructor sets it from its own source.
        /// </summary>
        private bool isSupplier = false;

        #endregion

        #region Construction

        /// <summary>
        /// Both document constructors chain here first, so missing credentials stop them before any
        /// document data is read. The stored password is decrypted with the trimmed user name as
        /// key.
        /// </summary>
        public TransportationWebService()
        {
            _xconfig = GlobalVars.GlobalXConfigBE;

            // WebService
            if (!string.IsNullOrEmpty(_xconfig.UsernameAT) && !string.IsNullOrEmpty(_xconfig.PasswordAT))
            {
                _atWebService.ATUser = _xconfig.UsernameAT.Trim();
                _atWebService.ATPass = SimpleCrypt.Decrypt(_xconfig.PasswordAT, _xconfig.UsernameAT.Trim());
            }
            else
                throw new Exception("Deve definir o utilizador e respetiva senha para utilização do WebService!");
        }

        /// <summary>
        /// Builds the stock movement from a document header and its body lines. In test mode the
        /// test certificate is used; otherwise the certificate settings on _atWebService are left
        /// untouched. Load and unload place descriptions are read as address;city;postal
        /// code;country.
        /// </summary>
        public TransportationWebService(DocumentHeaderBE docHeader, List<DocumentBodyBE> bodyList) : this() {

            //-------------------CERTIFICADO-----------------------
            //Se as configurações do programa estiverem para testes certo -> usa o certificado de testes, se falso ignora este código e usa o certificado oficial
            if(RalnoRa.Utils.GlobalVars.GlobalGuiasTrasporteWSTestMode == true)
            {
                // A relative path, so the file is resolved against the process working directory
                // when send loads it; send reads both this path and the password.
                _atWebService.CertificatePath = "TesteWebService.pfx";
                _atWebService.CertificatePassword = "<test-certificate-password>";
            }

            //---------------HEADER-----------------------------
            _stockMovement = new StockMovement();
            // The issuing company's tax number and fiscal name come from the licence, not from the
            // document.
            _stockMovement.TaxRegistrationNumber = XDLicence.ClientVat;
            _stockMovement.CompanyName = XDLicence.ClientFiscalName;

            // Example: "Rua A;Lisboa;1000-001;PT" splits into four parts and fills all four
            // fields; a description with fewer separators goes to the else branch.
            var location = docHeader.LoadPlaceDescription.Split(';');
            var loadPlace = new AddressStructurePT();

            if (location.Length >= 4)
            {
                // Emptiness is checked before trimming, so a whitespace-only part becomes an empty
                // string rather than the default; longer text is cut to its first 100 characters,
                // city to 50.
                loadPlace.Addressdetail = string.IsNullOrEmpty(location[0]) ? "Desconhecido" : location[0].Trim().Length < 100 ? location[0].Trim() : location[0].Trim().Substring(0, 100);
                loadPlace.City = string.IsNullOrEmpty(location[1]) ? "Desconhecido" : location[1].Trim().Length < 50 ? location[1].Trim() : location[1].Trim().Substring(0, 50);
                // Unlike the unload place, the load postal code and country are copied untrimmed
                // and a four-digit code is not padded.
                loadPlace.PostalCode = string.IsNullOrEmpty(location[2]) ? "0000-000" : location[2];
                loadPlace.Country = string.IsNullOrEmpty(location[3]) ? "PT" : location[3];
            }
            else
            {
                // With fewer than four parts the whole description becomes the address detail and
                // the other fields take the defaults.
                loadPlace.Addressdetail = string.IsNullOrEmpty(docHeader.LoadPlaceDescription) ? "Desconhecido" : docHeader.LoadPlaceDescription.Trim().Length < 100 ? docHeader.LoadPlaceDescription.Trim() : docHeader.LoadPlaceDescription.Trim().Substring(0, 100);
                loadPlace.City = "Desconhecido";
                loadPlace.PostalCode = "0000-000";
                loadPlace.Country = "PT";
            }

            _stockMovement.AddressFrom = loadPlace;
            // Example: key GT, series A and number 15 give "GT A/15".
            _stockMovement.DocumentNumber = docHeader.DocumentKeyId + " " + docHeader.SerieId + "/" + docHeader.Number;
            // A deleted document is sent with status A, any other with N.
            _stockMovement.MovementStatus = docHeader.Deleted ? MovementStatus.A : MovementStatus.N;
            // Only the date part is kept; GenerateXmlString writes it as yyyy-MM-dd.
            _stockMovement.MovementDate = docHeader.CreationDate.Date;
            _stockMovement.ATCUD = docHeader.ATCUD;

            // Movement Type
            // GT,GR,GC,GA,GD
            if (docHeader.InvoiceType.Equals("GT") || docHeader.InvoiceType.Equals("GTF") || docHeader.InvoiceType.Equals("NGT"))
            {
                // Each movement type accepts its base code and the same code with an F suffix, and
                // GT also accepts NGT; any other invoice type leaves MovementType unassigned.
                _stockMovement.MovementType = MovementType.GT;
            }
            else if (docHeader.InvoiceType.Equals("GR") || docHeader.InvoiceType.Equals("GRF"))
            {
                _stockMovement.MovementType = MovementType.GR;
            }
            else if (docHeader.InvoiceType.Equals("GA") || docHeader.InvoiceType.Equals("GAF"))
            {
                _stockMovement.MovementType = MovementType.GA;
            }
            else if (docHeader.InvoiceType.Equals("GC") || docHeader.InvoiceType.Equals("GCF"))
            {
                _stockMovement.MovementType = MovementType.GC;
            }
            else if (docHeader.InvoiceType.Equals("GD") || docHeader.InvoiceType.Equals("GDF"))
            {
                _stockMovement.MovementType = MovementType.GD;
            }

            // Decides whether the entity tax id is later written as SupplierTaxID or
            // CustomerTaxID.
            isSupplier = docHeader.EntityIsSupplier();

            _stockMovement.CustomerName = docHeader.EntityDescription;
            if (string.IsNullOrEmpty(docHeader.EntityVat))
            {
                // An entity without a tax number is sent with this fixed value in Item.
                _stockMovement.Item = "999999990";
            }
            else
            {
                _stockMovement.Item = docHeader.EntityVat;
            }

            //Entity Address
            var entityAddress = new AddressStructurePT();
            // Same 100 and 50 character caps as the load place; the entity country is always PT in
            // this constructor.
            entityAddress.Addressdetail = string.IsNullOrEmpty(docHeader.EntityAddress) ? "Desconhecido" : docHeader.EntityAddress.Trim().Length < 100 ? docHeader.EntityAddress.Trim() : docHeader.EntityAddress.Trim().Substring(0, 100);
            entityAddress.City = string.IsNullOrEmpty(docHeader.EntityCity) ? "Desconhecido" : docHeader.EntityCity.Trim().Length < 50 ? docHeader.EntityCity.Trim() : docHeader.EntityCity.Trim().Substring(0, 50);
            // Example: postal code "1000" is four characters after trimming and becomes
            // "1000-000"; "1000-001" is kept as is.
            entityAddress.PostalCode = string.IsNullOrEmpty(docHeader.EntityPostalCode) ? "0000-000" : docHeader.EntityPostalCode.Trim().Length == 4 ? docHeader.EntityPostalCode.Trim() + "-000" : docHeader.EntityPostalCode.Trim();
            entityAddress.Country = "PT";
            _stockMovement.CustomerAddress = entityAddress;

            //Unload place
            var unoadLocation = docHeader.UnloadPlaceDescription.Split(';');
            // Parsed like the load place, except that the postal code is trimmed and padded like
            // the entity's.
            var unloadPlace = new AddressStructurePT();

            if (unoadLocation.Length >= 4)
            {
                unloadPlace.Addressdetail = string.IsNullOrEmpty(unoadLocation[0]) ? "Desconhecido" : unoadLocation[0].Trim().Length < 100 ? unoadLocation[0].Trim() : unoadLocation[0].Trim().Substring(0, 100);
                unloadPlace.City = string.IsNullOrEmpty(unoadLocation[1]) ? "Desconhecido" : unoadLocation[1].Trim().Length < 50 ? unoadLocation[1].Trim() : unoadLocation[1].Trim().Substring(0, 50);
                unloadPlace.PostalCode = string.IsNullOrEmpty(unoadLocation[2]) ? "0000-000" : unoadLocation[2].Trim().Length == 4 ? unoadLocation[2].Trim() + "-000" : unoadLocation[2].Trim();
                unloadPlace.Country = string.IsNullOrEmpty(unoadLocation[3]) ? "PT" : unoadLocation[3];
            }
            else
            {
                unloadPlace.Addressdetail = string.IsNullOrEmpty(docHeader.UnloadPlaceDescription) ? "Desconhecido" : docHeader.UnloadPlaceDescription.Trim().Length < 100 ? docHeader.UnloadPlaceDescription.Trim() : docHeader.UnloadPlaceDescription.Trim().Substring(0, 100);
                unloadPlace.City = "Desconhecido";
                unloadPlace.PostalCode = "0000-000";
                unloadPlace.Country = "PT";
            }

            // For any unload country other than PT the constructor returns here. AddressTo, the
            // times, VehicleID and Line then stay unset and the certificate callback is not
            // installed, so GenerateXmlString throws for the missing lines.
            if (unloadPlace.Country != "PT")
                return;

            _stockMovement.AddressTo = unloadPlace;
            // Stored here, but written only when MovementEndTimeSpecified is true.
            _stockMovement.MovementEndTime = docHeader.UnloadPlaceDate;
            _stockMovement.MovementStartTime = docHeader.LoadPlaceDate;
            // The carrier description is copied with no length cap in this constructor.
            _stockMovement.VehicleID = docHeader.CarrierDescription;

            //--------------------------BODY----------------------------------
            Line[] ArrayLinha = new Line[bodyList.Count];
            // Next free slot in the array; every body line fills one, so this array has no null
            // entries.
            int i = 0;

            foreach (DocumentBodyBE body in bodyList)
            {
                var _line = new Line();

                // Only the exact type GD gets order references, not GDF; every line receives the
                // same list, one reference per related document.
                if (docHeader.InvoiceType.Equals("GD"))
                {
                    OrderReferences[] oOrigemCround = new OrderReferences[docHeader.RelationDocumentsList.Count];
                    int i2 = 0;
                    foreach (DocumentsRelationsBE oRelation in docHeader.RelationDocumentsList)
                    {
                        var oOrigemC = new OrderReferences();
                        // Each reference reads key series/number, e.g. "FT A/12".
                        oOrigemC.OriginatingON = oRelation.RelatedKeyId + " " + oRelation.RelatedSerieId + "/" + oRelation.RelatedNumber;
                        oOrigemCround[i2] = oOrigemC;
                        i2++;
                    }
                    _line.OrderReferences = oOrigemCround;
                }
                _line.ProductDescription = body.ItemDescription;
                // A zero quantity is sent as 1, which also keeps the unit price division below
                // from dividing by zero.
                _line.Quantity = body.Quantity == 0 ? 1 : body.Quantity;

                // UnitOfMeasure
                var UnitOM = "UNI";
                // A unit on the body line wins; otherwise the item's unit of sale is looked up in
                // the global item and unit lists.
                if (!string.IsNullOrEmpty(body.UnitOfMeasure))
                {
                    UnitOM = body.UnitOfMeasure;
                }
                else
                {
                    try
                    {
                        // SingleOrDefault yields null when nothing matches, so a missing item or
                        // unit throws on the property access. More than one match throws as well.
                        int _unitOfMesureId = GlobalVars.GlobalListItemBE.Where(it => it.KeyId == body.ItemKeyId).SingleOrDefault().UnitOfSale;
                        var _unitOfMesure = GlobalVars.GlobalListItemUnit.Where(u => u.Id == _unitOfMesureId).SingleOrDefault().Description;
                        UnitOM = (string.IsNullOrEmpty(_unitOfMesure)) ? "UNI" : _unitOfMesure;
                    }
                    catch (Exception ex)
                    {
                        // Lookup failures are only logged; the line still goes out with UNI.
                        Log.Write(ex);
                    }
                }
                _line.UnitOfMeasure = UnitOM;

                //UnitPrice
                var tempTaxableValue = body.TotalIncome - (body.TotalIncome * (body.DiscountValue / 100));
                // The discount percentage comes off the line total before dividing: total 100,
                // discount 10 and quantity 3 give 90 / 3 = 30.
                _line.UnitPrice = tempTaxableValue / _line.Quantity;

                ArrayLinha[i] = _line;
                i++;
            }

            // After the lines are attached, a process-wide ServicePointManager callback is
            // installed. It accepts a server certificate only when there are no SSL policy errors
            // and applies to every HttpWebRequest in the process.
            _stockMovement.Line = ArrayLinha;

            // Validações
            if (_stockMovement == null)
                throw new NullReferenceException("O documento de transporte é nulo.");

            // Validação do certificado do servidor
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(
                (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None);
        }

        /// <summary>
        /// Builds the same stock movement from an item transaction document, whose address parts
        /// arrive as separate fields rather than a semicolon-separated text.
        /// </summary>
        public TransportationWebService(ItemTransactionDocument document) : this()
        {
            //-------------------CERTIFICADO-----------------------
            //Se as configurações do programa estiverem para testes certo -> usa o certificado de testes, se falso ignora este código e usa o certificado oficial
            if (RalnoRa.Utils.GlobalVars.GlobalGuiasTrasporteWSTestMode == true)
            {
                _atWebService.CertificatePath = "TesteWebService.pfx";
                _atWebService.CertificatePassword = "<test-certificate-password>";
            }

            //---------------HEADER-----------------------------
            _stockMovement = new StockMovement();
            _stockMovement.TaxRegistrationNumber = XDLicence.ClientVat;
            _stockMovement.CompanyName = XDLicence.ClientFiscalName;

            //Load Address
            var loadPlace = new AddressStructurePT();
            // Here emptiness is tested with IsNullOrWhiteSpace, text is not trimmed before the
            // caps, and StateOrProvince serves as the city.
            loadPlace.Addressdetail = string.IsNullOrWhiteSpace(document.LoadPlace.Line1) ? "Desconhecido" : document.LoadPlace.Line1.Length < 100 ? document.LoadPlace.Line1 : document.LoadPlace.Line1.Substring(0, 100);
            loadPlace.City = string.IsNullOrWhiteSpace(document.LoadPlace.StateOrProvince) ? "Desconhecido" : document.LoadPlace.StateOrProvince.Length < 50 ? document.LoadPlace.StateOrProvince : document.LoadPlace.StateOrProvince.Substring(0, 50);
            loadPlace.PostalCode = string.IsNullOrWhiteSpace(document.LoadPlace.PostalCode) ? "0000-000" : document.LoadPlace.PostalCode.Trim();
            loadPlace.Country = string.IsNullOrWhiteSpace(document.LoadPlace.Country) ? "PT" : document.LoadPlace.Country;
            _stockMovement.AddressFrom = loadPlace;

            // The document supplies its own identifier instead of the key series/number text built
            // by the other constructor.
            _stockMovement.DocumentNumber = document.DocumentIdentifier;
            _stockMovement.MovementStatus = document.Deleted ? MovementStatus.A : MovementStatus.N;
            _stockMovement.MovementDate = document.CreateDate.Date;
            // An empty ATCUD is sent as "0" instead of blank.
            _stockMovement.ATCUD = string.IsNullOrWhiteSpace(document.ATCUD) ? "0" : document.ATCUD;

            // Movement Type
            // GT,GR,GC,GA,GD
            if (document.TypeEntity.InvoiceType.Equals("GT") || document.TypeEntity.InvoiceType.Equals("GTF") || document.TypeEntity.InvoiceType.Equals("NGT"))
            {
                _stockMovement.MovementType = MovementType.GT;
            }
            else if (document.TypeEntity.InvoiceType.Equals("GR") || document.TypeEntity.InvoiceType.Equals("GRF"))
            {
                _stockMovement.MovementType = MovementType.GR;
            }
            else if (document.TypeEntity.InvoiceType.Equals("GA") || document.TypeEntity.InvoiceType.Equals("GAF"))
            {
                _stockMovement.MovementType = MovementType.GA;
            }
            else if (document.TypeEntity.InvoiceType.Equals("GC") || document.TypeEntity.InvoiceType.Equals("GCF"))
            {
                _stockMovement.MovementType = MovementType.GC;
            }
            else if (document.TypeEntity.InvoiceType.Equals("GD") || document.TypeEntity.InvoiceType.Equals("GDF"))
            {
                _stockMovement.MovementType = MovementType.GD;
            }


            // A purchase document type makes the entity VAT go out as SupplierTaxID instead of
            // CustomerTaxID.
            isSupplier = document.TypeEntity.DocumentType == (int)EDocumentType.Purchase;

            _stockMovement.CustomerName = document.Entity.Name;
            if (string.IsNullOrEmpty(document.Entity.Vat))
            {
                _stockMovement.Item = "999999990";
            }
            else
            {
                _stockMovement.Item = document.Entity.Vat;
            }

            //Entity Address
            var entityAddress = new AddressStructurePT();
            entityAddress.Addressdetail = string.IsNullOrWhiteSpace(document.Entity.Address) ? "Desconhecido" : document.Entity.Address.Length < 100 ? document.Entity.Address : document.Entity.Address.Substring(0, 100);
            entityAddress.City = string.IsNullOrWhiteSpace(document.Entity.State) ? "Desconhecido" : document.Entity.State.Length < 50 ? document.Entity.State : document.Entity.State.Substring(0, 50);
            // Same four-digit padding rule as the other constructor: "4000" becomes "4000-000".
            entityAddress.PostalCode = string.IsNullOrWhiteSpace(document.Entity.PostalCode) ? "0000-000" : document.Entity.PostalCode.Trim().Length == 4 ? document.Entity.PostalCode.Trim() + "-000" : document.Entity.PostalCode.Trim();
            // Unlike the other constructor, the entity country comes from the document and only
            // defaults to PT.
            entityAddress.Country = string.IsNullOrWhiteSpace(document.Entity.Country) ? "PT" : document.Entity.Country;
            _stockMovement.CustomerAddress = entityAddress;

            //Unload place
            var unloadPlace = new AddressStructurePT();

            // The unload place uses IsNullOrEmpty, so a whitespace-only line passes through as the
            // address detail.
            unloadPlace.Addressdetail = string.IsNullOrEmpty(document.UnloadPlace.Line1) ? "Desconhecido" : document.UnloadPlace.Line1.Length < 100 ? document.UnloadPlace.Line1 : document.UnloadPlace.Line1.Substring(0, 100);
            unloadPlace.City = string.IsNullOrEmpty(document.UnloadPlace.StateOrProvince) ? "Desconhecido" : document.UnloadPlace.StateOrProvince.Length < 50 ? document.UnloadPlace.StateOrProvince : document.UnloadPlace.StateOrProvince.Substring(0, 50);
            unloadPlace.PostalCode = string.IsNullOrEmpty(document.UnloadPlace.PostalCode) ? "0000-000" : document.UnloadPlace.PostalCode.Trim().Length == 4 ? document.UnloadPlace.PostalCode.Trim() + "-000" : document.UnloadPlace.PostalCode.Trim();
            unloadPlace.Country = string.IsNullOrEmpty(document.UnloadPlace.Country) ? "PT" : document.UnloadPlace.Country;

            // For a global document AddressTo stays null, which makes GenerateXmlString leave out
            // both AddressTo and MovementEndTime.
            if (!document.TypeEntity.GlobalDocument)
                _stockMovement.AddressTo = unloadPlace;

            _stockMovement.MovementEndTime = document.UnloadPlaceDate;
            _stockMovement.MovementStartTime = document.LoadPlaceDate;

            // VehicleID is capped at 20 characters and left null when the carrier description is
            // blank.
            if (!string.IsNullOrWhiteSpace(document.CarrierDescription))
            {
                if (document.CarrierDescription.Length > 20)
                    _stockMovement.VehicleID = document.CarrierDescription.Substring(0, 20);
                else
                    _stockMovement.VehicleID = document.CarrierDescription;
            }


            //--------------------------BODY----------------------------------
            Line[] ArrayLinha = new Line[document.Details.Count];
            int i = 0;

            foreach (SalesDocumentDetail detail in document.Details)
            {
                var _line = new Line();

                // Comment items are skipped without advancing i, so the array keeps null slots
                // at the end. The XML loop skips null lines.
                if (detail.Item.ItemType == (int)ItemType.comment)
                    continue;

                _line.ProductDescription = detail.Item.Description;
                _line.Quantity = detail.Quantity == 0 ? 1 : detail.Quantity;

                // UnitOfMeasure
                var UnitOM = "UNI";
                // The item's short unit-of-sale name wins; the global list lookup is the fallback,
                // as in the other constructor.
                if (!string.IsNullOrEmpty(detail.Item.UnitOfSaleShortName))
                {
                    UnitOM = detail.Item.UnitOfSaleShortName;
                }
                else
                {
                    try
                    {
                        int _unitOfMesureId = GlobalVars.GlobalListItemBE.Where(it => it.KeyId == detail.ItemKeyId).SingleOrDefault().UnitOfSale;
                        var _unitOfMesure = GlobalVars.GlobalListItemUnit.Where(u => u.Id == _unitOfMesureId).SingleOrDefault().Description;
                        UnitOM = (string.IsNullOrEmpty(_unitOfMesure)) ? "UNI" : _unitOfMesure;
                    }
                    catch (Exception ex)
                    {
                        // As above, a failed lookup is logged and UNI is kept.
                        Log.Write(ex);
                    }
                }
                _line.UnitOfMeasure = UnitOM;

                //UnitPrice
                _line.UnitPrice = detail.TotalNetAmount / _line.Quantity;

                // The unit price just set is the detail's net total divided by quantity, with no
                // further discount: 45 over quantity 3 gives 15.
                ArrayLinha[i] = _line;
                i++;
            }

            // The same process-wide certificate callback is installed after this.
            _stockMovement.Line = ArrayLinha;

            // Validações
            if (_stockMovement == null)
                throw new NullReferenceException("O documento de transporte é nulo.");

            // Validação do certificado do servidor
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(
                (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Set by the two document constructors; after the parameterless constructor alone it stays
        /// null.
        /// </summary>
        private StockMovement _stockMovement;
        public StockMovement StockMovement
        {
            get { return _stockMovement; }
        }

        #endregion

        #region methods

        /// <summary>
        /// Returns the raw response body on a completed request. A timeout gives "TIMEOUT " plus
        /// the message, an HTTP error status "FAIL" plus the error body, other web failures "ERROR
        /// " plus the message, and any other exception null. Credential building and XML generation
        /// run before the try, so their exceptions leave send.
        /// </summary>
        public string send()
        {
            _atWebService.BuildCredentials();

            // gerar Xml
            GenerateXmlString();

            // The addresses are the application settings "ATTransportServiceUrl" and "ATTransportServiceTestUrl" when set.
            string url = System.Configuration.ConfigurationManager.AppSettings["ATTransportServiceUrl"] ?? "https://servicos.portaldasfinancas.gov.pt:401/sgdtws/documentosTransporte";
            // SOAPAction value sent with every request; the endpoint URL is chosen separately.
            string _TypeName = "https://servicos.portaldasfinancas.gov.pt/sgdtws/documentosTransporte/";

            // Test mode switches to the test endpoint, again preferring the application setting.
            if (GlobalVars.GlobalGuiasTrasporteWSTestMode == true)
                url = System.Configuration.ConfigurationManager.AppSettings["ATTransportServiceTestUrl"] ?? "https://servicos.portaldasfinancas.gov.pt:701/sgdtws/documentosTransporte";

            try
            {
                HttpWebRequest request;
                request = WebRequest.Create(url) as HttpWebRequest;
                // 30 seconds; when it expires the WebException branch returns the TIMEOUT text.
                request.Timeout = 30000;

                request.Headers.Add("SOAPAction", _TypeName);

                // Loaded on every call from the path and password on _atWebService and attached as
                // the TLS client certificate.
                X509Certificate2 certificate = new X509Certificate2(_atWebService.CertificatePath, _atWebService.CertificatePassword, X509KeyStorageFlags.DefaultKeySet);
                request.ClientCertificates.Add(certificate);
                request.Method = "POST";
                // turn our request string into a byte stream
                request.ContentType = "text/xml; charset=utf-8";
                request.Accept = "text/xml";
                // Encoded as UTF-8 to match the content type charset; ContentLength must be the
                // byte count, which differs from the character count for accented text.
                byte[] postBytes = Encoding.UTF8.GetBytes(this.oRequest);
                // this is important - make sure you specify type this way
                request.ContentLength = postBytes.Length;
                // The body is written in full and the stream closed before GetResponse, which is
                // when the request completes.
                Stream requestStream = request.GetRequestStream();
                // now send it
                requestStream.Write(postBytes, 0, postBytes.Length);
                requestStream.Close();

                // grab the response and print it out to the console
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                // A response that arrives with a non-OK status is only logged; its body is still
                // read and returned.
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    Log.Write("Error - Status Code: " + response.StatusCode);
                }

                Stream oResponse = response.GetResponseStream();
                StreamReader reader = new StreamReader(oResponse, Encoding.GetEncoding("UTF-8"));
                string result = reader.ReadToEnd();
                reader.Close();
                oResponse.Close();
                response.Close();

                // The raw response is also echoed to the console.
                Console.WriteLine("Response: " + result);
                return result;
            }
            catch (WebException ex)
            {
                // ValidaEnvio returns text starting with TIMEOUT to its caller without parsing it.
                if (ex.Status == WebExceptionStatus.Timeout)
                {
                    Log.Write("Timout: " + ex);
                    return "TIMEOUT " + ex.Message;
                }

                // Giving back protocol error
                if (ex.Status == WebExceptionStatus.ProtocolError)
                {
                    // An HTTP error status such as 500 still carries a body, e.g. a SOAP fault. It
                    // is returned behind a FAIL prefix with no separator, so ValidaEnvio can strip
                    // exactly four characters and parse the rest.
                    string resposta = new StreamReader(ex.Response.GetResponseStream()).ReadToEnd();
                    Log.Write("Failed Response: " + resposta);
                    return "FAIL" + resposta;
                }

                // Other WebException statuses, such as connection failures, return ERROR plus the
                // message.
                Log.Write(ex);
                return "ERROR " + ex.Message;

            }
            catch (Exception ex)
            {
                // A null result makes ValidaEnvio's StartsWith throw, which its catch turns into
                // the generic error list.
                Log.Write("General exception: " + ex);
                return null;
            }

        }

        /// <summary>
        /// Appends the whole SOAP envelope to oRequest in a fixed element order, escaping each
        /// value with SecurityElement.Escape. It then parses the text to check it is well-formed
        /// and writes it to send.xml. This method opens only S:Body but closes S:Envelope, so the
        /// header text from _atWebService must open the envelope.
        /// </summary>
        public void GenerateXmlString()
        {

            this.oRequest += this._atWebService.GenerateHeaderXmlString();
            this.oRequest += "<S:Body>";

            this.oRequest += "<ns2:envioDocumentoTransporteRequestElem xmlns:ns2=\"https://servicos.portaldasfinancas.gov.pt/sgdtws/documentosTransporte/\">";

            this.oRequest += "<TaxRegistrationNumber>" + SecurityElement.Escape(this._stockMovement.TaxRegistrationNumber) + "</TaxRegistrationNumber>";
            this.oRequest += "<CompanyName>" + SecurityElement.Escape(this._stockMovement.CompanyName) + "</CompanyName>";
            this.oRequest += "<CompanyAddress>";
            // The company address comes from licence data, with the country fixed to PT.
            this.oRequest += "<Addressdetail>" + SecurityElement.Escape(RalnoRa.Utils.XDLicence.ClientAddress) + "</Addressdetail>";
            this.oRequest += "<City>" + SecurityElement.Escape(RalnoRa.Utils.XDLicence.ClientCity) + "</City>";
            this.oRequest += "<PostalCode>" + SecurityElement.Escape(RalnoRa.Utils.XDLicence.ClientPostalCode) + "</PostalCode>";
            this.oRequest += "<Country>PT</Country>";
            this.oRequest += "</CompanyAddress>";
            this.oRequest += "<DocumentNumber>" + SecurityElement.Escape(this._stockMovement.DocumentNumber) + "</DocumentNumber>";
            this.oRequest += "<ATCUD>" + SecurityElement.Escape(this._stockMovement.ATCUD) + "</ATCUD>";
            this.oRequest += "<MovementStatus>" + SecurityElement.Escape(this._stockMovement.MovementStatus.ToString()) + "</MovementStatus>";
            this.oRequest += "<MovementDate>" + SecurityElement.Escape(this._stockMovement.MovementDate.ToString("yyyy-MM-dd")) + "</MovementDate>";
            this.oRequest += "<MovementType>" + SecurityElement.Escape(this._stockMovement.MovementType.ToString()) + "</MovementType>";

            // Item is the entity tax id; isSupplier picks the element name it goes under.
            if (isSupplier)
                this.oRequest += "<SupplierTaxID>" + SecurityElement.Escape(this._stockMovement.Item) + "</SupplierTaxID>";
            else
                this.oRequest += "<CustomerTaxID>" + SecurityElement.Escape(this._stockMovement.Item) + "</CustomerTaxID>";

            this.oRequest += "<CustomerAddress>";
            this.oRequest += "<Addressdetail>" + SecurityElement.Escape(this._stockMovement.CustomerAddress.Addressdetail) + "</Addressdetail>";
            this.oRequest += "<City>" + SecurityElement.Escape(this._stockMovement.CustomerAddress.City) + "</City>";
            this.oRequest += "<PostalCode>" + SecurityElement.Escape(this._stockMovement.CustomerAddress.PostalCode) + "</PostalCode>";
            this.oRequest += "<Country>" + SecurityElement.Escape(this._stockMovement.CustomerAddress.Country) + "</Country>";
            this.oRequest += "</CustomerAddress>";

            // CustomerName is omitted when empty rather than sent as an empty element.
            if (!string.IsNullOrEmpty(_stockMovement.CustomerName))
            {
                this.oRequest += "<CustomerName>" + SecurityElement.Escape(this._stockMovement.CustomerName) + "</CustomerName>";
            }

            // AddressTo is left out when null, as for global documents.
            if (this.StockMovement.AddressTo != null)
            {
                this.oRequest += "<AddressTo>";
                this.oRequest += "<Addressdetail>" + SecurityElement.Escape(this._stockMovement.AddressTo.Addressdetail) + "</Addressdetail>";
                this.oRequest += "<City>" + SecurityElement.Escape(this._stockMovement.AddressTo.City) + "</City>";
                this.oRequest += "<PostalCode>" + SecurityElement.Escape(this._stockMovement.AddressTo.PostalCode) + "</PostalCode>";
                this.oRequest += "<Country>" + SecurityElement.Escape(this._stockMovement.AddressTo.Country) + "</Country>";
                this.oRequest += "</AddressTo>";
            }

            this.oRequest += "<AddressFrom>";
            this.oRequest += "<Addressdetail>" + SecurityElement.Escape(this._stockMovement.AddressFrom.Addressdetail) + "</Addressdetail>";
            this.oRequest += "<City>" + SecurityElement.Escape(this._stockMovement.AddressFrom.City) + "</City>";
            this.oRequest += "<PostalCode>" + SecurityElement.Escape(this._stockMovement.AddressFrom.PostalCode) + "</PostalCode>";
            this.oRequest += "<Country>" + SecurityElement.Escape(this._stockMovement.AddressFrom.Country) + "</Country>";
            this.oRequest += "</AddressFrom>";

            // The start time is written unconditionally, in yyyy-MM-ddTHH:mm:ss form.
            this.oRequest += "<MovementStartTime>" + SecurityElement.Escape(this._stockMovement.MovementStartTime.ToString("yyyy-MM-ddTHH:mm:ss")) + "</MovementStartTime>";

            // The end time needs both the Specified flag and an AddressTo; neither constructor
            // sets the flag, so it appears only if a caller sets it before send.
            if (this._stockMovement.MovementEndTimeSpecified && this._stockMovement.AddressTo != null)
                this.oRequest += "<MovementEndTime>" + SecurityElement.Escape(this._stockMovement.MovementEndTime.ToString("yyyy-MM-ddTHH:mm:ss")) + "</MovementEndTime>";

            // VehicleID
            if (!string.IsNullOrEmpty(this._stockMovement.VehicleID) || !string.IsNullOrWhiteSpace(this._stockMovement.VehicleID))
            {
                // Any non-empty VehicleID is written, a whitespace-only one included, since the
                // first test alone already passes for it.
                this.oRequest += "<VehicleID>" + SecurityElement.Escape(this._stockMovement.VehicleID) + "</VehicleID>";
            }


            // Itens
            if (this.StockMovement.Line != null && this.StockMovement.Line.Length > 0)
            {
                foreach (Line line in this.StockMovement.Line)
                {
                    // Null slots left by skipped comment items are ignored here.
                    if (line != null)
                    {
                        this.oRequest += "<Line>";

                        if (line.OrderReferences != null)
                        {
                            foreach (OrderReferences oOrder in line.OrderReferences)
                            {
                                this.oRequest += "<OrderReferences><OriginatingON>" + SecurityElement.Escape(oOrder.OriginatingON) + "</OriginatingON></OrderReferences>";
                            }
                        }

                        this.oRequest += "<ProductDescription>" + SecurityElement.Escape(line.ProductDescription) + "</ProductDescription>";
                        // Decimals are formatted with the current culture, so a decimal comma is
                        // swapped for a dot: 2,5 becomes 2.5.
                        this.oRequest += "<Quantity>" + SecurityElement.Escape(line.Quantity.ToString().Replace(",", ".")) + "</Quantity>";
                        this.oRequest += "<UnitOfMeasure>" + SecurityElement.Escape(line.UnitOfMeasure) + "</UnitOfMeasure>";
                        this.oRequest += "<UnitPrice>" + SecurityElement.Escape(line.UnitPrice.ToString().Replace(",", ".")) + "</UnitPrice>";

                        this.oRequest += "</Line>";
                    }
                }
            }
            else
            {
                // A document with no lines array, or an empty one, is refused before anything is
                // sent.
                throw new Exception("Não foram adicionadas linhas ao documento");
            }

            this.oRequest += "</ns2:envioDocumentoTransporteRequestElem>";
            this.oRequest += "</S:Body>";
            this.oRequest += "</S:Envelope>";

            // validation
            XmlDocument soapEnvelopeXml = new XmlDocument();
            using (var oRequest = new System.IO.StringReader(this.oRequest))
            {
                // Load throws XmlException if the built text is not well-formed, which stops send
                // before the request is made.
                soapEnvelopeXml.Load(oRequest);
                // The checked envelope is written to send.xml relative to the working directory,
                // replacing the previous file.
                soapEnvelopeXml.Save("send.xml");
            }
        }

        /// <summary>
        /// Sends the document and returns a list whose shape depends on the outcome. A timeout or
        /// web error gives one entry, the send text. An exception before parsing gives "0", a user
        /// message and the exception message. A SOAP fault gives "FAIL", fault code, fault string
        /// and two empty entries. Otherwise: "OK" or "FAIL", return code, return message, document
        /// number and ATCUD.
        /// </summary>
        public List<string> ValidaEnvio()
        {
            var result = new List<string>();
            string _RCode = string.Empty;
            string _RMsg = string.Empty;
            string _DNum = string.Empty;
            string _ATCUD = string.Empty;
            XmlDocument soapResult = new XmlDocument();
            // A null resolver keeps the parser from fetching external resources named in the
            // response.
            soapResult.XmlResolver = null;

            try
            {
                string strResult = send();

                // check if failed
                if (strResult.StartsWith("FAIL"))
                {
                    this.headerError = true;
                    // Drops the four-character FAIL prefix so the remaining fault body can be
                    // parsed.
                    strResult = strResult.Substring(4);
                }
                else if (strResult.StartsWith("TIMEOUT"))
                {
                    result.Add(strResult);
                    return result;
                }
                else if (strResult.StartsWith("ERROR"))
                {
                    result.Add(strResult);
                    return result;
                }

                // A non-XML body throws here and, like a null result from send above, lands in the
                // catch.
                soapResult.LoadXml(strResult);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                _RMsg = "Erro externo. Verifique se os seus dados de login estão correctos e correspondem ao " + Utils.Localization.Language.Translate(4262) + " da sua licença e se a hora do seu sistema está correcta.";
                result.Add("0");
                result.Add(_RMsg);
                result.Add(ex.Message);
                return result;
            }

            // The response, fault or not, is saved to response.xml in the same directory as
            // send.xml.
            soapResult.Save("response.xml");

            // header error
            if (this.headerError)
            {
                result.Add("FAIL");
                // Only the first faultcode and faultstring elements are read.
                _RCode = soapResult.GetElementsByTagName("faultcode")[0].InnerText;
                _RMsg = soapResult.GetElementsByTagName("faultstring")[0].InnerText;
                result.Add(_RCode);
                result.Add(_RMsg);
                result.Add("");
                result.Add("");
                return result;
            }

            // With several ResponseStatus elements, the last one's values are kept; with none, the
            // code stays empty and the result is FAIL.
            foreach (XmlElement node in soapResult.GetElementsByTagName("ResponseStatus"))
            {
                _RCode = node.GetElementsByTagName("ReturnCode")[0].InnerText;
                // Minus signs are stripped, so a return code of "-3" is reported as "3"; only "0"
                // counts as success.
                _RCode = _RCode.Replace("-", "");
                _RMsg = node.GetElementsByTagName("ReturnMessage")[0].InnerText;
            }

            if (_RCode == "0")
            {
                result.Add("OK");
                _DNum = soapResult.GetElementsByTagName("DocumentNumber")[0].InnerText;
                // The ATDocCodeID from the reply is returned as the ATCUD entry.
                _ATCUD = soapResult.GetElementsByTagName("ATDocCodeID")[0].InnerText;

                // A success whose message is not OK still counts as success; the message is only
                // logged.
                if (_RMsg != "OK")
                {
                    Log.Write(_RMsg);
                }
            }
            else
            {
                result.Add("FAIL");
            }

            result.Add(_RCode);
            result.Add(_RMsg);
            result.Add(_DNum);
            result.Add(_ATCUD);

            return result;
        }

        #endregion

    }

    /// <summary>
    /// One transport document as TransportationWebService sends it to the tax authority: who moves
    /// what, from where to where, and its lines. Item holds the customer's or supplier's tax id.
    /// </summary>
    public class StockMovement
    {
        public string TaxRegistrationNumber { get; set; }
        public string CompanyName { get; set; }
        public string DocumentNumber { get; set; }
        public string ATCUD { get; set; }
        public MovementStatus MovementStatus { get; set; }
        public DateTime MovementDate { get; set; }
        public MovementType MovementType { get; set; }
        public string Item { get; set; }
        public string CustomerName { get; set; }
        public AddressStructurePT CustomerAddress { get; set; }
        public AddressStructurePT AddressTo { get; set; }
        public AddressStructurePT AddressFrom { get; set; }
        public DateTime MovementEndTime { get; set; }
        /// <summary>
        /// Gate for writing MovementEndTime; false unless a caller sets it.
        /// </summary>
        public bool MovementEndTimeSpecified { get; set; }
        public DateTime MovementStartTime { get; set; }
        public string VehicleID { get; set; }
        /// <summary>
        /// May hold null entries from skipped comment items; GenerateXmlString skips them.
        /// </summary>
        public Line[] Line { get; set; }
    }

    /// <summary>
    /// Address block for customer, load and unload places; the constructors cap Addressdetail at
    /// 100 and City at 50 characters.
    /// </summary>
    public class AddressStructurePT
    {
        public string Addressdetail { get; set; }
        public string City { get; set; }
        public string PostalCode { get; set; }
        public string Country { get; set; }
    }

    public class Line
    {
        public OrderReferences[] OrderReferences { get; set; }
        public string ProductDescription { get; set; }
        public decimal Quantity { get; set; }
        public string UnitOfMeasure { get; set; }
        /// <summary>
        /// Line total divided by Quantity, which the constructors keep non-zero.
        /// </summary>
        public decimal UnitPrice { get; set; }
    }

    public class OrderReferences
    {
        /// <summary>
        /// Related document reference in key series/number form, filled only for GD documents.
        /// </summary>
        public string OriginatingON { get; set; }
    }
}
