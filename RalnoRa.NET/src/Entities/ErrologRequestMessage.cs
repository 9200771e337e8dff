/*
 * Asks a terminal to gather its log files into a zip archive and store it in the database. On the
 * wire the identifier comes first, followed by optional EXTRAFILES and EXTRADIRECTORIES pairs,
 * each holding a JSON dictionary. DoWork writes errorlog.zip in the working directory from the
 * files in Constant.PathLog plus those extras. It then reads the archive back into a
 * DbErrologConfig and saves it through ConfigProvider.
 */
using Ionic.Zip;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using RalnoRa.Data;
using RalnoRa.Framework;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    public class ErrologRequestMessage : INetworkMessage
    {
        private String _messageString;
        /// <summary>
        /// Keys are source paths on disk; values are the folder names used inside the archive, as
        /// passed to AddFile and AddFiles.
        /// </summary>
        public Dictionary<String, String> ExtraFiles { get; set; }
        public Dictionary<String, String> ExtraDirectories { get; set; }

        public String ToMessageString()
        {
            return _messageString;
        }

        public DeliverableMessage MakeDeliverable()
        {
            var deliver = new DeliverableMessage();
            var builder = new StringBuilder();

            builder.Append(Grammar.ERRORLOGMESSAGE_IDENTIFIER);

            // A null dictionary leaves its parameter out entirely; an empty one is still sent.
            if (this.ExtraFiles != null)
            {
                builder.Append("[NP]");
                builder.Append(Grammar.EXTRAFILES_IDENTIFIER);
                builder.Append("[EQ]");
                builder.Append(this.ExtraFiles.ToJson());
            }

            if (this.ExtraDirectories != null)
            {
                builder.Append("[NP]");
                builder.Append(Grammar.EXTRADIRECTORIES_IDENTIFIER);
                builder.Append("[EQ]");
                builder.Append(this.ExtraDirectories.ToJson());
            }

            this._messageString = builder.ToString();
            deliver.AddMessage(typeof(ErrologRequestMessage), this);

            return deliver;
        }

        public INetworkMessage ParseMessage(String messageToParse)
        {
            var responseMessage = new ErrologRequestMessage();

            var messageParameters = Utils.NetworkMessageUtils.GetMessageParameters(messageToParse);
            // Starts at 1 because entry 0 is the bare identifier, which has no [EQ] value.
            for (int i = 1; i < messageParameters.Length; i++)
            {
                string[] valueToParse;
                try
                {
                    valueToParse = Utils.NetworkMessageUtils.GetMessageKeyValue(messageParameters[i]);
                }
                catch
                {
                    continue;
                }

                String key = valueToParse[0];

                switch (key)
                {
                    case Grammar.EXTRAFILES_IDENTIFIER:
                        // Unlike the key/value split, bad JSON here is not caught and propagates
                        // out of ParseMessage.
                        responseMessage.ExtraFiles = JsonConvert.DeserializeObject<Dictionary<String, String>>(valueToParse[1]);
                        break;

                    case Grammar.EXTRADIRECTORIES_IDENTIFIER:
                        responseMessage.ExtraDirectories = JsonConvert.DeserializeObject<Dictionary<String, String>>(valueToParse[1]);
                        break;

                    default:
                        continue;
                }
            }

            return responseMessage;
        }

        public static ErrologRequestMessage Parse(String networkMessage)
        {
            return (ErrologRequestMessage)new ErrologRequestMessage().ParseMessage(networkMessage);
        }

        public void DoWork(object sender)
        {
            // A relative path, so it resolves against the process's current working directory.
            string zipFilePath = "errorlog.zip";

            // Any earlier archive is removed first, so the saved zip holds only this run's files.
            if (File.Exists(zipFilePath))
            {
                File.Delete(zipFilePath);
            }

            using (ZipFile zip = new ZipFile())
            {
                // Directory.GetFiles is not recursive: only the top-level files of the log folder
                // go in, under the archive folder "Errorlog".
                zip.AddFiles(Directory.GetFiles(Constant.PathLog), "Errorlog");

                if (this.ExtraFiles != null)
                {
                    foreach (var item in this.ExtraFiles)
                    {
                        // Paths that do not exist are skipped silently.
                        if (File.Exists(item.Key))
                        {
                            zip.AddFile(item.Key, item.Value);
                        }
                    }
                }

                if (this.ExtraDirectories != null)
                {
                    foreach (var item in this.ExtraDirectories)
                    {
                        if (Directory.Exists(item.Key))
                        {
                            // Only the directory's top-level files are added, not its subfolders.
                            zip.AddFiles(Directory.GetFiles(item.Key), item.Value);//Serios risco aqui devido a poder ocupar muito espaco
                        }
                    }
                }

                // The zip is written to disk and released when the using block ends, before it is
                // reopened below.
                zip.Save(zipFilePath);
            }

            //Gravar o ficheiro na base de dados
            var dbconfig = new DbErrologConfig();
            // Local time of collection, not of the original errors.
            dbconfig.LogData = DateTime.Now;

            using (FileStream fs = new FileStream(zipFilePath, FileMode.Open, FileAccess.Read))
            {
                // The whole archive is loaded into one array, which Newtonsoft serializes as a
                // Base64 string when the config is saved.
                byte[] bFile = new byte[fs.Length];
                fs.Read(bFile, 0, (int)fs.Length);
                dbconfig.ZipMemoryStream = bFile;

            }

            var configProvider = new ConfigProvider();
            // The zip file stays on disk after saving, until the next request deletes it.
            configProvider.Save(dbconfig);


        }

        public static class Grammar
        {
            public const String ERRORLOGMESSAGE_IDENTIFIER = "ERRORLOGREQUESTMESSAGE";
            public const string EXTRAFILES_IDENTIFIER = "EXTRAFILES";
            public const string EXTRADIRECTORIES_IDENTIFIER = "EXTRADIRECTORIES";
        }
    }
}
