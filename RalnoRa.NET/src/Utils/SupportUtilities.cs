/*
 * Collects diagnostic data and sends it to support. Export dumps the main database, and optionally
 * the offline one. It zips the dumps with the SAFT file, the licence data, the configuration files
 * and the error log folder. It returns the zip's name, or null on any failure. Upload sends a file
 * by FTP and raises static progress events. SendEmail mails a ticket describing the licence, the
 * installation and the problem. FillParnerDetails must come first, because Export reads SaftPath
 * and SendEmail reads the problem, phone and email from the stored details.
 */
using System;
using System.Net;
using System.IO;
using System.Diagnostics;
using System.Text;
using System.Net.Mail;
using System.Data.Common;
using System.Data;
using Ionic.Zip;

using RalnoRa.License;
using MySqlConnector;

namespace RalnoRa.Utils
{
    public class SupportUtilities
    {
        /// <summary>
        /// Carries the upload percentage (0 to 100) computed in Upload.
        /// </summary>
        public class IncrementedProgressArgs : EventArgs
        {
            public int Progress { get; set; }

        }
        /// <summary>
        /// Carries the total number of progress steps. Upload sets it to 100 so that each Progress
        /// value is a percentage.
        /// </summary>
        public class SetProgressCounterArgs : EventArgs
        {
            public int Count { get; set; }

        }

        /// <summary>
        /// Until FillParnerDetails runs, every field is null. SaftPath may be empty, and Export
        /// then skips the SAFT file.
        /// </summary>
        public struct PartnerDetails
        {
            public string Description;
            public string ProblemDescription;
            public string Phone;
            public string Email;
            public string SaftPath;
        }

        /// <summary>
        /// A struct, so FillParnerDetails stores a copy, and later changes to the caller's value
        /// are not seen.
        /// </summary>
        private PartnerDetails _pDetails;

        /// <summary>
        /// Static events are shared by all instances, so a handler receives progress from any
        /// SupportUtilities object until it unsubscribes.
        /// </summary>
        public static event EventHandler<IncrementedProgressArgs> IncrementedProgress;
        public static event EventHandler<SetProgressCounterArgs> SetProgressCounter;

        /// <summary>
        /// Metodo que envia eventos para as classes registadas no evento SetProgressCounter
        /// </summary>
        /// <param name="sender">A classe que iniciou este evento</param>
        /// <param name="args">Informação enviada para as classes registadas no evento</param>
        public void OnSetProgressCounter(object sender, SetProgressCounterArgs args)
        {
            // With no subscribers the event is null and nothing is raised.
            if (SetProgressCounter != null)
            {
                SetProgressCounter(sender, args);
            }
        }

        /// <summary>
        /// Metodo que envia eventos para as classes registadas no evento IncrementedProgress
        /// </summary>
        /// <param name="sender">A classe que iniciou este evento</param>
        /// <param name="args">Informação enviada para as classes registadas no evento</param>
        public void OnIncrementedProgress(object sender, IncrementedProgressArgs args)
        {
            if (IncrementedProgress != null)
            {
                IncrementedProgress(sender, args);
            }
        }

        /// <summary>
        /// Coloca na classe local a informacao do parceiro
        /// </summary>
        /// <param name="details">Estrutura de informacao do parceiro com a informacao do compónente anterior</param>
        public void FillParnerDetails(PartnerDetails details)
        {
            _pDetails = details;
        }

        /// <summary>
        /// Manda a exportar os ficheiros do SAFT da MYSQL, os ficheiros de configuracao e os da pasta de erros para um zip
        /// </summary>
        /// <returns> Retorna uma string do zip com os ficheiors</returns>
        public string Export()
        {
            string dumpFilename;
            // Relative paths are resolved against the process's current directory, two levels up,
            // so the result depends on where the process was started.
            string configPath = Path.GetFullPath("..//..//cfg");
            string logPath = Path.GetFullPath("..//..//errorlog");

            // Built from the licence number and the day, month, year, hour, minute and second,
            // none zero-padded. For example, a time of 9:05:07 appears as 9-5-7. The zip is saved
            // in the current directory.
            string zipFilename = "suporte-gc-" + XDLicence.Number + "-" + DateTime.Now.Day + "-" + DateTime.Now.Month + "-" + DateTime.Now.Year + "_" + DateTime.Now.Hour + "-" + DateTime.Now.Minute + "-" + DateTime.Now.Second + ".zip";

            try
            {
                using (ZipFile zip = new ZipFile())
                {
                    // Zip64 extensions are written only if the archive exceeds the classic zip
                    // size or entry limits.
                    zip.UseZip64WhenSaving = Zip64Option.AsNecessary;
                    int lastConfIndex = configPath.LastIndexOf(Path.DirectorySeparatorChar);
                    string lastConfDirectory = configPath.Substring(lastConfIndex + 1);
                    // The log folder's own name is used as the folder name inside the archive (see
                    // AddDirectory below).
                    int lastLogIndex = logPath.LastIndexOf(Path.DirectorySeparatorChar);
                    string lastLogDirectory = logPath.Substring(lastLogIndex + 1);

                    // Dumps to dbName.sql in the current directory.
                    dumpFilename = CreateDump(IniFile.DbServer, IniFile.DbPort.ToString(), IniFile.DbUser, IniFile.DbPassword, IniFile.DbName);
                    zip.AddFile(dumpFilename);

                    // The offline database is dumped from localhost, under the main name plus
                    // "_offline", only when the offline system is active and this terminal has
                    // offline series.
                    if (IniFile.OfflineSystemActive && IniFile.TerminalConfiguration.HasOfflineSeries)
                    {
                        var offlineDumpFilename = CreateDump("localhost", IniFile.OfflineDbPort.ToString(), IniFile.OfflineDbUser, IniFile.OfflineDbPassword, IniFile.DbName + "_offline");
                        zip.AddFile(offlineDumpFilename);
                    }

                    if (!string.IsNullOrEmpty(_pDetails.SaftPath) && File.Exists(_pDetails.SaftPath))
                    {
                        // The "." directory places the SAFT file at the archive root, whatever its
                        // original folder.
                        zip.AddFile(_pDetails.SaftPath, ".");
                    }
                    
                    Business.LicenceManager licMgr = new Business.LicenceManager();
                    // Only a terminal that already has a licence assigned gets a db.lic. The file
                    // is written to the current directory and remains there after zipping.
                    if (licMgr.IsAlreadyAssigned(IniFile.Terminal))
                    {
                        string licenceData = licMgr.GetLicenceDataForTerminal(IniFile.Terminal);
                        string licenceFileName = "db.lic";

                        if (File.Exists(licenceFileName))
                        {
                            File.Delete(licenceFileName);
                        }
                        File.WriteAllText(licenceFileName, licenceData);

                        zip.AddFile(licenceFileName);
                    }
                    // The three configuration files go to the archive root. Any exception while
                    // building the zip is caught below, and Export returns null.
                    zip.AddFile(configPath + Path.DirectorySeparatorChar + Constant.IniFile, ".");
                    zip.AddFile(configPath + Path.DirectorySeparatorChar + Constant.LicFile, ".");
                    zip.AddFile(configPath + Path.DirectorySeparatorChar + Constant.LangFile, ".");
                    zip.AddDirectory(logPath, lastLogDirectory);
                    
                    zip.Save(zipFilename);
                }

                // Only the main dump is removed, and only for a MySQL database; the offline dump
                // and db.lic stay on disk.
                if (IniFile.DbType == (int)IniFile.DatabaseType.MySQL)
                {
                    if (File.Exists(dumpFilename))
                    {
                        File.Delete(dumpFilename);
                    }
                }
                return zipFilename;
            }
            catch (Exception ex)
            {
                // Callers must check for null before passing the result to Upload.
                Log.Write(ex);
                return null;
            }
        }

        /// <summary>
        /// Writes dbName.sql and returns that relative name. Depending on IniFile, it runs the
        /// external mysqldump tool or the MySqlBackup library.
        /// </summary>
        private string CreateDump(string server, string port, string user, string password, string dbName)
        {
            string dumpFilename = dbName + ".sql";
            if (IniFile.BackupWithMySQLDump)
            {
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.FileName = IniFile.MySQLDumpPath;
                // The password follows -p with no space, as mysqldump requires. A space would make
                // it prompt and read the password as a database name. --databases adds the CREATE
                // DATABASE and USE statements to the dump. Each value passes through QuoteArgument
                // so spaces and quotes survive command-line parsing.
                startInfo.Arguments = string.Format("-h {0} -P {1} -u {2} -p{3} --databases {4} --result-file={5}", QuoteArgument(server), QuoteArgument(port), QuoteArgument(user), QuoteArgument(password), QuoteArgument(dbName), QuoteArgument(Path.GetFullPath(dumpFilename)));
                // Runs the tool without showing a console window.
                startInfo.CreateNoWindow = true;
                startInfo.UseShellExecute = false;
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;

                Process newProcess = new Process();
                newProcess.StartInfo = startInfo;
                newProcess.Start();
                // Blocks until mysqldump ends, so the dump file is complete before Export zips it.
                newProcess.WaitForExit();
            }
            else
            {
                // convertzerodatetime makes the connector return DateTime.MinValue instead of
                // failing on zero dates such as 0000-00-00.
                string connectionString = "server=" + server + ";user=" + user + ";port=" + port + ";pwd=" + password + ";database=" + dbName + ";convertzerodatetime=true;" + "DefaultCommandTimeout=" + IniFile.DbCommandTimeout + ";ConnectionLifetime=" + IniFile.DbConnectionLifetime + ";";
                using (MySqlConnection conn = new MySqlConnection(connectionString))
                {
                    using (MySqlCommand cmd = new MySqlCommand())
                    {
                        using (MySqlBackup mb = new MySqlBackup(cmd))
                        {
                            // The command needs its connection set and opened before MySqlBackup
                            // can read the schema.
                            cmd.Connection = conn;
                            conn.Open();
                            // This route leaves out the UpdateFile and Customers tables, views and
                            // triggers, so its dump holds less than the mysqldump route.
                            mb.ExportInfo.ExcludeTables.Add("UpdateFile");
                            mb.ExportInfo.ExcludeTables.Add("Customers");
                            mb.ExportInfo.ExportViews = false;
                            mb.ExportInfo.ExportTriggers = false;
                            mb.ExportToFile(dumpFilename);
                            conn.Close();
                        }
                    }
                }
            }
            return dumpFilename;
        }

        /// <summary>
        /// Wraps a value in double quotes using the Windows argument-parsing rules. Backslashes
        /// stay literal unless they precede a quote or the closing quote. Null becomes an empty
        /// quoted argument.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            if (value == null)
            {
                return "\"\"";
            }

            StringBuilder quoted = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char ch in value)
            {
                // Backslashes are only counted here, because how many to emit depends on the
                // character that follows them.
                if (ch == '\\')
                {
                    backslashes++;
                    continue;
                }
                if (ch == '"')
                {
                    // Before a quote, n backslashes become 2n+1: 2n literal backslashes plus one
                    // that escapes the quote. Example: a\"b becomes "a\\\"b".
                    quoted.Append('\\', backslashes * 2 + 1);
                }
                else
                {
                    // Before any other character, backslashes are emitted unchanged.
                    quoted.Append('\\', backslashes);
                }
                quoted.Append(ch);
                backslashes = 0;
            }
            // Trailing backslashes are doubled so the closing quote is not escaped. Example:
            // C:\dir\ becomes "C:\dir\\".
            quoted.Append('\\', backslashes * 2);
            quoted.Append('"');
            return quoted.ToString();
        }

        /// <summary>
        /// Metodo para fazer o upload do ficheiro de Suporte para o FTP
        /// </summary>
        /// <param name="filename">Nome do ficheiro que se pretende enviar para o FTP</param>
        /// <returns>Estado de sucesso do processo</returns>
        public bool Upload(string filename)
        {
            // Sets the counter to 100 so that IncrementedProgress values read as percentages.
            SetProgressCounterArgs args = new SetProgressCounterArgs();
            args.Count = 100;
            OnSetProgressCounter(this, args);

            // The server and password come from appSettings, with a default host and port. A
            // missing password leaves it null.
            string ftpPath = System.Configuration.ConfigurationManager.AppSettings["SupportFtpServer"] ?? "files.example:21";
            string user = "suporte@files.example";
            string password = System.Configuration.ConfigurationManager.AppSettings["SupportFtpPassword"];
            string folder = "/";

            FileInfo ufileInfo = new FileInfo(filename);

            string uri; //se a pasta for "" nao inclui a barra da pasta
            if (folder != "")
            {
                uri = "ftp://" + ftpPath + "/" + folder + "/" + ufileInfo.Name;
            }
            else
            {
                uri = "ftp://" + ftpPath + "/" + ufileInfo.Name;
            }

            // The ftp scheme makes WebRequest.Create return an FtpWebRequest, so the cast holds.
            FtpWebRequest reqFTP = (FtpWebRequest)WebRequest.Create(new Uri(uri));

            reqFTP.Credentials = new NetworkCredential(user, password);
            // KeepAlive false closes the control connection once this upload completes.
            reqFTP.KeepAlive = false;
            reqFTP.Method = WebRequestMethods.Ftp.UploadFile;
            // Binary mode transfers the zip bytes unchanged.
            reqFTP.UseBinary = true;
            reqFTP.ContentLength = ufileInfo.Length;

            int buffLength = 32 * 1024; // 32 KB buffer
            byte[] buff = new byte[buffLength];

            int contentLen;
            long total = 0;
            long totalLen = ufileInfo.Length;

            // Opening the file before the try means a missing or locked file throws to the caller
            // instead of returning false.
            FileStream fs = ufileInfo.OpenRead();
            try
            {

                Stream strm = reqFTP.GetRequestStream();
                // Each loop writes the chunk just read (up to 32 KB), then reads the next one and
                // adds its length to total. A zero-length file skips the loop.
                contentLen = fs.Read(buff, 0, buffLength);
                while (contentLen > 0)
                {
                    strm.Write(buff, 0, contentLen);

                    contentLen = fs.Read(buff, 0, buffLength);
                    total += contentLen;
                    // Percentage of the file length, rounded by Convert.ToInt32. For example,
                    // 65536 of 131072 bytes gives 50.
                    double perc = ((double)total / (double)totalLen) * 100;
                    IncrementedProgressArgs args2 = new IncrementedProgressArgs();
                    args2.Progress = Convert.ToInt32(perc);
                    OnIncrementedProgress(this, args2);
                }

                // Closing the request stream completes the upload.
                strm.Close();
                fs.Close();
                return true;
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, and the method returns false.
                Log.Write(ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Metodo para enviar o email para o suporte com a informacao do problema
        /// </summary>
        /// <param name="filename">Nome do ficheiro que se pretende enviar para o email</param>
        ///<return>Retorna o estado do envio</return>
        public bool SendEmail(string filename)
        {
            try
            {
                // The host and port come from appSettings, with fallbacks. The port defaults to
                // "25".
                string host = System.Configuration.ConfigurationManager.AppSettings["SupportSmtpServer"] ?? "mail.example";
                string port;
                string from = "ticket@mail.example";
                string to;
                string cc = null;
                string bcc = null;
                string password;
                string bussinesActivated;

                // Spain sends to the Spanish support address with extra copies; all
                // others go to the main address.
                if (XDLicence.ClientCountryCode == (int)CountryCode.Espanha)
                {
                    //Espanha
                    to = "soporte@support-es.example";
                    cc = "suporte@mail.example";
                    bcc = "ticket@mail.example";
                }
                else
                {
                    to = "suporte@mail.example";
                    cc = "ticket@mail.example";
                }
                

                password = System.Configuration.ConfigurationManager.AppSettings["SupportSmtpPassword"];
                port = System.Configuration.ConfigurationManager.AppSettings["SupportSmtpPort"] ?? "25";
                
                // The CloseNavigation model is reported as "Normal"; any other model is reported
                // as "Subscrição".
                if(XDLicence.BusinessModel == XDBusinessModels.CloseNavigation)
                {   
                    bussinesActivated = "Normal";
                }
                else
                {
                    bussinesActivated = "Subscrição";
                }

                MailMessage mssg = new MailMessage();
                SmtpClient smtp = new SmtpClient(host);
                mssg.From = new MailAddress(from);
                mssg.To.Add(to);
                mssg.To.Add(cc);
                if(XDLicence.ClientCountryCode == (int)CountryCode.Espanha)
                {
                    mssg.To.Add(bcc);
                }
                
                // Line breaks are stripped from the problem text to keep the subject on one line.
                // A null ProblemDescription throws here and is caught below, giving false.
                string subject = "[" + XDLicence.DefaultXDProg.ToString() + "] " + _pDetails.ProblemDescription.Replace("\n", "").Replace("\r", "").Replace(Environment.NewLine, "");

                // UTF-8 lets accented characters in the subject survive.
                mssg.SubjectEncoding = System.Text.Encoding.UTF8;
                mssg.Subject = subject;
                // The filename is appended to the report link. The reseller line uses the
                // sub-partner's key and name when a sub-partner key is set, otherwise the
                // partner's.
                mssg.Body = "Nome do ficheiro: http://www.files.example/suporte/report/" + filename +
                     "\nLicença: " + XDLicence.Number +
                     "\nNIF Cliente: " + XDLicence.ClientVat +
                     "\nNome Fiscal: " + XDLicence.ClientFiscalName +
                     "\nNome Comercial: " + XDLicence.ClientComercialName +
                     "\nRevendedor: " + (string.IsNullOrEmpty(XDLicence.SubPartnerKeyId) ? XDLicence.PartnerKeyId : XDLicence.SubPartnerKeyId) + " - " + (string.IsNullOrEmpty(XDLicence.SubPartnerKeyId) ? XDLicence.PartnerName : XDLicence.SubPartnerName) +
                     "\nTel. Revendedor: " + _pDetails.Phone +
                     "\nEmail Revendedor: " + _pDetails.Email +
                     "\nData Criação: " + XDLicence.CreationDate +
                     "\nSistema Operativo: " + Environment.OSVersion?.ToString() +
                     "\nPrograma: " + XDLicence.XDProgram + " - " + XDLicence.XDProgramLine +
                     "\nVersão Programa: " + Constant.ApplicationVersion +
                     "\nTipo de BD: " + IniFile.DbType +
                     "\nOffline Activo: " + IniFile.OfflineSystemActive +
                     "\nModelo de Licença: " + bussinesActivated +
                     "\nData de Aluguer: " + XDLicence.DateWork +
                     "\nData Active Protection: " + XDLicence.XDActiveProtectionDate +
                     "\nNumero de Terminais: " + XDLicence.MaxTerminalNumber +
                     "\nNumero de Mesas: " + XDLicence.MaxTableNumber +
                     "\nMódulos Activos: " + XDLicence.ModulesString +
                     "\nLicença Valida: " + XDLicence.ValidLicense +
                     "\nProblema: " + _pDetails.ProblemDescription;

                // A non-numeric port setting throws FormatException, which is caught below, and
                // the method returns false.
                smtp.Port = Convert.ToInt32(port);
                smtp.UseDefaultCredentials = false;
                // The client authenticates as the sender address, using the configured password.
                smtp.Credentials = new NetworkCredential(from, password);
                smtp.Send(mssg);

                return true;
            }
            catch (Exception ex)
            {
                // Any failure in building or sending the message is logged twice, a fixed note
                // then the exception, and reported as false.
                Log.Write("Não foi possível enviar o email para o suporte.");
                Log.Write(ex);
                return false;
            }
        }
    }
}
