/*
 * Sends a SAF-T XML file through an external Java jar run as a child process, and reports the
 * outcome only through the static SaftResponse event, never through a return value. SendSaft first
 * runs java with -version purely to check that Java can be started, and raises code -9000 if it
 * cannot. It then deletes any old response file, runs the jar with escaped credentials, year and
 * month plus full paths, and appends the jar's output to saftOutput.log. Finally it parses the XML
 * response file the jar writes. commandOutput collects both runs' output so that ParseResponse can
 * recognise a Java class-loading error when the response file is unusable.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml;

namespace RalnoRa.Utils
{
    public class AutoSaftResponseArgs : EventArgs
    {
        /// <summary>
        /// The numeric code attribute of the jar's response, or -9000 for any local failure.
        /// </summary>
        public int ResponseCode { get; set; }
        public List<string> MessageList { get; set; }
    }

    public class AutoSendSaft
    {
        /// <summary>
        /// These relative names are resolved against the current working directory, both through
        /// Path.GetFullPath and in the File calls.
        /// </summary>
        private static readonly string SenderProcessName = "sendSaft.jar";
        private static readonly string JavaExecuteJarPath = "java";
        private static readonly string OutputFilePath = "saftResponse.xml";
        /// <summary>
        /// Placeholders: {0} jar path, {1} user, {2} password, {3} year, {4} month, {5} input file,
        /// {6} output file, {7} the optional "-t" flag; an empty {7} simply leaves an extra space.
        /// </summary>
        private static readonly string SenderProcessArgs = @"-jar ""{0}"" {7} -n {1} -p {2} -a {3} -m {4} -op enviar -i ""{5}"" -o ""{6}""";
        private String Password;
        private String Username;

        /// <summary>
        /// Static, so handlers receive responses from every instance; with no handler attached the
        /// result is discarded.
        /// </summary>
        public static event EventHandler<AutoSaftResponseArgs> SaftResponse;
        public static void OnSaftResponse(object sender, AutoSaftResponseArgs args)
        {
            if (SaftResponse != null)
                SaftResponse(sender, args);
        }

        private string commandOutput = "";

        /// <param name="username">AT Username/finanças NIF </param>
        /// <param name="password">AT Password to auth in web services</param>
        public AutoSendSaft(String username, String password)
        {
            this.Username = username;
            this.Password = password;
        }

        /// <summary>
        /// Sends the pretended xml SAFT document to the web services associated to the Portugal AT.
        /// </summary>
        /// <param name="year">Desired Year to send the document for</param>
        /// <param name="month">Desired Month to send the document for</param>
        /// <param name="path">File path to the CPE SAFT XML</param>
        public void SendSaft(String year, String month, String path)
        {
            /*
                Java Process:
                - send document to AT
                - outputs a file on witch to read some info from
           */

            //start -> process://default system jvm -jar app.jar args... 
            try
            {
                Process proc = new Process();
                proc.StartInfo.UseShellExecute = false;
                proc.StartInfo.RedirectStandardOutput = true;
                proc.StartInfo.RedirectStandardError = true;

                proc.StartInfo.FileName = JavaExecuteJarPath;
                // Only whether the process starts is tested here; the exit code and output are not
                // checked.
                proc.StartInfo.Arguments = "-version";
                proc.StartInfo.CreateNoWindow = true;

				proc.Start();
				// Assignment rather than append discards the output left from any earlier call on
				// this instance.
				commandOutput = proc.StandardOutput.ReadToEnd();
				commandOutput += proc.StandardError.ReadToEnd();
				proc.WaitForExit();
			}
			catch (Exception ex)
			{
				Log.Write(ex);
				AutoSaftResponseArgs errorArgs = new AutoSaftResponseArgs();
				errorArgs.ResponseCode = -9000;
				errorArgs.MessageList = new List<string> {
									  "O SAFT não foi enviado. O Java não foi encontrado no seu sistema. " +
									  "Por favor verifique se tem pelo menos a versão 6 de Java instalado e se o Java está configurado no seu PATH. " +
									  "Pode efectuar o download do java em http://www.java.com/download" };
				OnSaftResponse(this, errorArgs);
				return;
			}

			var showWindow = ""; //to show application use "-t"
			// The "-t" flag is passed to the jar only when a debugger is attached.
			if (Debugger.IsAttached)
			{
				Console.WriteLine("With debugger attach");
			    showWindow = "-t";
			}

            // Username, password, year and month are escaped by QuoteArgument; the three paths
            // rely only on the literal quotes in the format string.
            String args = String.Format(SenderProcessArgs, Path.GetFullPath(SenderProcessName), QuoteArgument(this.Username), QuoteArgument(this.Password), QuoteArgument(year), QuoteArgument(month), Path.GetFullPath(path), Path.GetFullPath(OutputFilePath), showWindow);
            // Identical to args except that the password is masked; it is written to the log only
            // when sending fails.
            String logArgs = String.Format(SenderProcessArgs, Path.GetFullPath(SenderProcessName), QuoteArgument(this.Username), "****", QuoteArgument(year), QuoteArgument(month), Path.GetFullPath(path), Path.GetFullPath(OutputFilePath), showWindow);

            //clean output file
            if (File.Exists(OutputFilePath))
                File.Delete(OutputFilePath);

            try
            {
                Process proc = new Process()
                {
                    StartInfo = {
                        UseShellExecute = false,
                        RedirectStandardOutput = true,
                        RedirectStandardError = true,

                        FileName = JavaExecuteJarPath,
                        Arguments = args,
                        CreateNoWindow = true
                    }
                };
                proc.Start();

                var standardOutput = proc.StandardOutput.ReadToEnd();
                commandOutput += standardOutput;
                var standardError = proc.StandardError.ReadToEnd();
                commandOutput += standardError;
                proc.WaitForExit();

                // CreateDirectory does nothing if the folder exists; each run logs stdout, then a
                // separator and stderr only if stderr is non-blank, then a closing separator.
                Directory.CreateDirectory(Constant.PathLog);
                File.AppendAllText(Path.Combine(Constant.PathLog, "saftOutput.log"), standardOutput);
                if (!string.IsNullOrWhiteSpace(standardError)) {
                    File.AppendAllLines(Path.Combine(Constant.PathLog, "saftOutput.log"), new[] {"================================================================"});
                    File.AppendAllText(Path.Combine(Constant.PathLog, "saftOutput.log"), standardError);
                }
                File.AppendAllLines(Path.Combine(Constant.PathLog, "saftOutput.log"), new[] { "================================================================" });

				// Runs regardless of the jar's exit code; only the response file decides the
				// result.
				var result = ParseResponse();

                AutoSaftResponseArgs args1 = new AutoSaftResponseArgs();
                args1.ResponseCode = result.Key;
                args1.MessageList = result.Value;
                OnSaftResponse(this, args1);
            }
            catch (Exception ex)
            {
                // Reached on a failed start of the jar or failed log writes, as well as on an
                // exception thrown by a SaftResponse handler during the success event.
                Log.Write("Args: " + logArgs);
                Log.Write(ex);
                var errorArgs = new AutoSaftResponseArgs();
                errorArgs.ResponseCode = -9000;
                errorArgs.MessageList = new List<string> {
                            "Erro interno. O SAFT não foi enviado. Verifique se o utilizador e password configurados estão correctos e se a sua pasta bin contém o ficheiro sendSaft.jar" };
                OnSaftResponse(this, errorArgs);
            }
            //end

        }


        /// <summary>
        /// Sends the pretended xml SAFT document to the web services associated to the Portugal AT.
        /// </summary>
        /// <param name="username">AT Username/finanças NIF to auth in web services</param>
        /// <param name="password">AT Password to auth in web services</param>
        /// <param name="year">Desired Year to send the document for</param>
        /// <param name="month">Desired Month to send the document for</param>
        /// <param name="path">File path to the CPE SAFT XML</param>
        public void SendSaft(String username, String password, String year, String month, String path)
        {
            // The credentials are stored on the instance, so later calls to the three-argument
            // overload reuse them.
            this.Username = username;
            this.Password = password;
            SendSaft(year, month, path);
        }

        /// <summary>
        /// Wraps a value in double quotes using the Windows command-line rule: backslashes are
        /// doubled only when they precede a quote or the closing quote, and are otherwise copied
        /// unchanged.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            if (value == null)
                return "\"\"";

            var quoted = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char ch in value)
            {
                if (ch == '\\')
                {
                    backslashes++;
                    continue;
                }
                if (ch == '"')
                {
                    // For example, a\"b gives one pending backslash before the quote, so 1*2+1 = 3
                    // backslashes are written and the result is "a\\\"b".
                    quoted.Append('\\', backslashes * 2 + 1);
                    quoted.Append('"');
                }
                else
                {
                    quoted.Append('\\', backslashes);
                    quoted.Append(ch);
                }
                backslashes = 0;
            }
            // Trailing backslashes are doubled so they cannot escape the closing quote; for
            // example, c:\dir\ becomes "c:\dir\\".
            quoted.Append('\\', backslashes * 2);
            quoted.Append('"');
            return quoted.ToString();
        }

        private KeyValuePair<int, List<String>> ParseResponse()
        {
            // This default is returned whenever the response file cannot be loaded or interpreted.
            var result = new KeyValuePair<int, List<String>>(
				-9000,
                new List<String> {
                    "Erro interno. O SAFT não foi enviado. Verifique se o utilizador e password configurados estão correctos"
                });

			//test if error devido à versão do java nao suportar as assinaturas do sendSaft.jar
			bool IsNoClassDefFoundError = !String.IsNullOrWhiteSpace(commandOutput) && commandOutput.Contains("java.lang.NoClassDefFoundError");

            try
            {
                XmlDocument xmlResponse = new XmlDocument();
                // With no resolver, external entities or DTDs referenced by the file are not
                // fetched while loading.
                xmlResponse.XmlResolver = null;
                xmlResponse.Load(OutputFilePath);

                // If the root element is not response, xmlResult is null, and the
                // NullReferenceException lands in the catch, leaving the default result.
                var xmlResult = xmlResponse.DocumentElement.SelectSingleNode("/response");
                var responseCode = xmlResult.Attributes["code"].InnerText;

                // For any code other than 200, the messages are read from the children of the
                // errors element instead of response.
                if (!responseCode.Equals("200"))
                {
                    //process errors
                    xmlResult = xmlResponse.DocumentElement.SelectSingleNode("/response/errors");
                }

                var msgList = new List<string>();
                foreach (XmlNode messageNode in xmlResult.ChildNodes)
                {
                    var message = messageNode.InnerText;
                    if (responseCode.Equals("200"))
                    {
                        // operation success: assume message tag of any type
                        msgList.Add(messageNode.Name+": "+message);
                    }
                    else
                    {
                        // operation error: assume that an error tag only has error messages
                        string[] errorTokenSeparated = message.Split(new char[] { ':' });
                        // For example, "E01:" splits into ["E01", ""] and is skipped, "E01: bad"
                        // is kept, and "a:b:c" has three parts and is kept whole.
                        if (errorTokenSeparated.Length == 2)
                        {
                                if (String.IsNullOrWhiteSpace(errorTokenSeparated[1]))
                                    continue;// code without message? (shouldn't happen!). we skip this iteration
                                else
                                    msgList.Add(message);
                        }
                        else
                    		msgList.Add(message);
                    }
                }

                // A non-numeric code makes Convert.ToInt32 throw, which falls to the catch and
                // leaves the default result.
                result = new KeyValuePair<int, List<string>>(Convert.ToInt32(responseCode), msgList);
            }
            catch (Exception e)
            {
                Log.Write(e);
				// The Java-compatibility message replaces the default only when parsing failed and
				// the collected process output contains NoClassDefFoundError.
				if (IsNoClassDefFoundError)
					result = new KeyValuePair<int, List<string>>(-9000, new List<string>() { "O SAFT não foi enviado. A versão do Java que existe no seu sistema não é compativel com esta funcionalidade. Por favor instale a versão 6 ou 7 do mesmo e configure-a no seu PATH." });
			}

            return result;
        }
    }
}
