// Stand-in for the tax authority's SOAP web services that RalnoRa.NET calls: the series service (SeriesWSService, called by
// Entities/SeriesCommunicationWebService.cs) and the transport documents service (sgdtws/documentosTransporte, called
// by Entities/TransportationWebService.cs). It listens on 127.0.0.1 only, over plain HTTP: point the application
// settings ATSeriesServiceUrl and ATTransportServiceUrl (and their *TestUrl pair) at
// http://127.0.0.1:<port>/SeriesWSService and http://127.0.0.1:<port>/sgdtws/documentosTransporte.
// Security: no TLS, so the client certificate the code attaches is never seen nor checked. The WS-Security
// UsernameToken is read for real: ChavePublicaAT.cer (next to this file) is the stand-in's own public key that the
// code encrypts with, ATService.pfx (password "ATService") its private key; the Nonce gives the AES key, which opens
// the Password and Created. A user or password other than the ones given at the start, or a Created more than
// 10 minutes off, is a SOAP fault (HTTP 500, faultstring). No signature is verified (the code sends none).
// 503907049.pfx (password CERTIFICATE_PASSWORD) is a client certificate the code can load; nothing checks it.
// Series (NIF = the user's part before '/'):
//   registarSerie   -> 2001 and infoSerie with a new codValidacaoSerie; a series already active for the same
//                      NIF, serie, tipoDoc and classeDoc is refused (4001)
//   finalizarSerie  -> 2004, state F; refused unless active and seqUltimoDocEmitido >= numInicialSeq
//   anularSerie     -> 2003, state N; refused unless active
//   consultarSeries -> 2002 and the NIF's series filtered by serie, tipoDoc, classeDoc, codValidacaoSerie, estado
// Transport documents: envioDocumentoTransporteRequestElem -> ReturnCode 0 and a new ATDocCodeID; a
//   TaxRegistrationNumber other than the user's NIF (-3), no Line (-10) or a DocumentNumber already communicated
//   by the NIF (-100) is refused.
// Run: mono ATService.exe USER PASSWORD [PORT]   (PORT defaults to 5090).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Xml;

namespace Stubs.ATService
{
    public class ATService : IDisposable
    {
        private class Serie
        {
            public string Nif, Id, Type, Class, DocType, Code, State = "A", Means, Cert, Last = "";
            public int First;
            public DateTime Start, Registered = DateTime.Now, StateDate = DateTime.Now;
        }

        private readonly string _user, _password;
        private readonly RSA _key;
        /// <summary>
        /// The series and the transport documents already communicated are held only in this
        /// process's memory, so a restart forgets every registration and validation code, unlike
        /// the real services, which keep what was registered.
        /// </summary>
        private readonly List<Serie> _series = new List<Serie>();
        private readonly HashSet<string> _transportDocs = new HashSet<string>();
        private readonly Random _random = new Random();
        private long _lastDocCode = 100000000;
        private readonly HttpListener _listener = new HttpListener();

        public ATService(string user, string password, int port)
        {
            _user = user;
            _password = password;
            string pfx = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ATService.pfx");
            _key = (RSA)new X509Certificate2(pfx, "ATService", X509KeyStorageFlags.Exportable).PrivateKey;
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        }

        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: mono ATService.exe USER PASSWORD [PORT]");
                return 2;
            }
            int port = args.Length > 2 ? int.Parse(args[2]) : 5090;
            new ATService(args[0], args[1], port).Start();
            Console.WriteLine("Tax authority services stand-in at http://127.0.0.1:{0}/", port);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        public void Start()
        {
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose() => _listener.Close();

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                int status = 200;
                string body;
                try
                {
                    var doc = new XmlDocument { XmlResolver = null };
                    using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                        doc.LoadXml(reader.ReadToEnd());
                    string refusal = CheckCredentials(doc);
                    if (refusal != null)
                    {
                        status = 500;
                        body = "<S:Fault><faultcode>S:Client</faultcode><faultstring>" + SecurityElement.Escape(refusal) + "</faultstring></S:Fault>";
                    }
                    else
                    {
                        lock (_series)
                            body = Answer(doc, _user.Split('/')[0]);
                    }
                }
                catch (Exception ex)
                {
                    status = 500;
                    body = "<S:Fault><faultcode>S:Server</faultcode><faultstring>" + SecurityElement.Escape(ex.Message) + "</faultstring></S:Fault>";
                }
                byte[] bytes = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"UTF-8\"?><S:Envelope xmlns:S=\"http://schemas.xmlsoap.org/soap/envelope/\"><S:Body>" + body + "</S:Body></S:Envelope>");
                context.Response.StatusCode = status;
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private static string Value(XmlNode node, string name) =>
            node.SelectSingleNode(".//*[local-name()='" + name + "']")?.InnerText ?? "";

        private string CheckCredentials(XmlDocument doc)
        {
            try
            {
                var aes = Aes.Create();
                aes.Mode = CipherMode.ECB;
                aes.Padding = PaddingMode.PKCS7;
                aes.Key = _key.Decrypt(Convert.FromBase64String(Value(doc, "Nonce")), RSAEncryptionPadding.Pkcs1);
                Func<string, string> open = field =>
                {
                    byte[] cipher = Convert.FromBase64String(Value(doc, field));
                    return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(cipher, 0, cipher.Length));
                };
                if (Value(doc, "Username") != _user || open("Password") != _password)
                    return "Autenticação sem sucesso: utilizador ou senha errados.";
                DateTime created = DateTime.Parse(open("Created"), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
                if (Math.Abs((created - DateTime.UtcNow).TotalMinutes) > 10)
                    return "O campo Created não está dentro do intervalo de tempo aceite.";
                return null;
            }
            catch (Exception)
            {
                return "Autenticação sem sucesso: credenciais ilegíveis.";
            }
        }

        private string Answer(XmlDocument doc, string nif)
        {
            XmlNode request = doc.SelectSingleNode("//*[local-name()='Body']/*");
            if (request.LocalName == "envioDocumentoTransporteRequestElem")
                return Transport(request, nif);
            string operation = request.LocalName;
            Func<Serie, bool> same = s => s.Nif == nif && s.Id == Value(request, "serie") && s.DocType == Value(request, "tipoDoc") && s.Class == Value(request, "classeDoc");
            if (operation == "consultarSeries")
            {
                var found = _series.Where(s => s.Nif == nif).Where(s => new[] { "serie", "tipoDoc", "classeDoc", "codValidacaoSerie", "estado" }
                    .All(f => Value(request, f) == "" || Value(request, f) == Field(s, f))).ToList();
                return Reply(operation, "2002", found.Count + " série(s) encontrada(s).", found.ToArray());
            }
            if (operation == "registarSerie")
            {
                if (_series.Any(s => same(s) && s.State == "A"))
                    return Reply(operation, "4001", "A série indicada já se encontra registada e ativa para o tipo de documento.");
                var serie = new Serie
                {
                    Nif = nif, Id = Value(request, "serie"), Type = Value(request, "tipoSerie"), Class = Value(request, "classeDoc"),
                    DocType = Value(request, "tipoDoc"), First = int.Parse(Value(request, "numInicialSeq")), Means = Value(request, "meioProcessamento"),
                    Start = DateTime.Parse(Value(request, "dataInicioPrevUtiliz"), CultureInfo.InvariantCulture), Cert = Value(request, "numCertSWFatur"),
                    Code = new string(Enumerable.Range(0, 8).Select(i => "BCDFGHJKLMNPQRSTVWXZ23456789"[_random.Next(28)]).ToArray())
                };
                _series.Add(serie);
                return Reply(operation, "2001", "Série registada com sucesso.", serie);
            }
            Serie target = _series.FirstOrDefault(s => same(s) && s.Code == Value(request, "codValidacaoSerie"));
            if (target == null || target.State != "A")
                return Reply(operation, "4002", "Não existe série ativa com o código de validação indicado.");
            if (operation == "finalizarSerie")
            {
                int last = int.Parse(Value(request, "seqUltimoDocEmitido"));
                if (last < target.First)
                    return Reply(operation, "4003", "O número do último documento emitido é inferior ao número inicial da sequência.");
                target.Last = last.ToString();
                target.State = "F";
            }
            else if (operation == "anularSerie")
                target.State = "N";
            else
                throw new InvalidOperationException("Operação desconhecida: " + operation);
            target.StateDate = DateTime.Now;
            return Reply(operation, operation == "finalizarSerie" ? "2004" : "2003", "Operação efetuada com sucesso.", target);
        }

        private static string Field(Serie s, string name) =>
            name == "serie" ? s.Id : name == "tipoDoc" ? s.DocType : name == "classeDoc" ? s.Class : name == "codValidacaoSerie" ? s.Code : s.State;

        private static string Reply(string operation, string code, string message, params Serie[] series)
        {
            var xml = new StringBuilder($"<{operation}Resp xmlns=\"http://at.gov.pt/\"><infoResultOper xmlns=\"\"><codResultOper>{code}</codResultOper><msgResultOper>{SecurityElement.Escape(message)}</msgResultOper></infoResultOper>");
            foreach (Serie s in series)
                xml.Append($"<infoSerie xmlns=\"\"><serie>{SecurityElement.Escape(s.Id)}</serie><tipoSerie>{s.Type}</tipoSerie><classeDoc>{s.Class}</classeDoc><tipoDoc>{s.DocType}</tipoDoc>" +
                    $"<numInicialSeq>{s.First}</numInicialSeq><dataInicioPrevUtiliz>{s.Start:yyyy-MM-dd}</dataInicioPrevUtiliz><seqUltimoDocEmitido>{s.Last}</seqUltimoDocEmitido>" +
                    $"<codValidacaoSerie>{s.Code}</codValidacaoSerie><dataRegisto>{s.Registered:yyyy-MM-ddTHH:mm:ss}</dataRegisto><estado>{s.State}</estado>" +
                    $"<dataEstado>{s.StateDate:yyyy-MM-ddTHH:mm:ss}</dataEstado><nifComunicou>{s.Nif}</nifComunicou><meioProcessamento>{s.Means}</meioProcessamento>" +
                    $"<numCertSWFatur>{s.Cert}</numCertSWFatur></infoSerie>");
            return xml.Append($"</{operation}Resp>").ToString();
        }

        private string Transport(XmlNode request, string nif)
        {
            string number = Value(request, "DocumentNumber"), code = "0", message = "Documento registado com sucesso.", docCode = "";
            if (Value(request, "TaxRegistrationNumber") != nif)
            {
                code = "-3";
                message = "O NIF do emitente não corresponde ao do utilizador.";
            }
            else if (request.SelectSingleNode("*[local-name()='Line']") == null)
            {
                code = "-10";
                message = "O documento não tem linhas.";
            }
            else if (!_transportDocs.Add(nif + "|" + number))
            {
                code = "-100";
                message = "O documento " + number + " já foi comunicado.";
            }
            else
                docCode = (++_lastDocCode).ToString();
            return "<ns2:envioDocumentoTransporteResponseElem xmlns:ns2=\"https://servicos.portaldasfinancas.gov.pt/sgdtws/documentosTransporte/\">" +
                $"<ResponseStatus><ReturnCode>{code}</ReturnCode><ReturnMessage>{SecurityElement.Escape(message)}</ReturnMessage></ResponseStatus>" +
                $"<DocumentNumber>{SecurityElement.Escape(number)}</DocumentNumber><ATDocCodeID>{docCode}</ATDocCodeID></ns2:envioDocumentoTransporteResponseElem>";
        }
    }
}
