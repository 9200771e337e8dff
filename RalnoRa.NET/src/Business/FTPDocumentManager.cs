using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Business
{
    /// <summary>
    /// The documents archived on the FTP server of the FTPRepositoryConfig (address, user and
    /// password as the user set them): lists the files of the server's folder and downloads one.
    /// </summary>
    public class FTPDocumentManager
    {
        private readonly FTPRepositoryConfig _config;

        public FTPDocumentManager()
        {
            _config = new FTPRepositoryConfig();
            new ConfigProvider().Get(_config);
        }

        /// <summary>
        /// The names of the files in the server's folder with one of the extensions (any case);
        /// empty when the repository is not set up or cannot be reached (the error is logged).
        /// </summary>
        public List<string> GetDocumentList(string[] extensions)
        {
            var result = new List<string>();
            if (string.IsNullOrWhiteSpace(_config.ServerAddress))
            {
                return result;
            }

            try
            {
                FtpWebRequest request = CreateRequest(string.Empty, WebRequestMethods.Ftp.ListDirectory);
                using (var response = (FtpWebResponse)request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        string name = Path.GetFileName(line.Trim());
                        if (name.Length > 0 && (extensions == null || extensions.Any(e => name.EndsWith(e, StringComparison.OrdinalIgnoreCase))))
                        {
                            result.Add(name);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
            return result;
        }

        /// <summary>
        /// Downloads the file into the current folder under its own name; false when it could not
        /// be downloaded (the error is logged and no partial file is left).
        /// </summary>
        public bool DownloadDocument(string filename)
        {
            if (string.IsNullOrWhiteSpace(_config.ServerAddress) || string.IsNullOrEmpty(filename))
            {
                return false;
            }

            string localFile = Path.GetFileName(filename);
            try
            {
                FtpWebRequest request = CreateRequest(localFile, WebRequestMethods.Ftp.DownloadFile);
                using (var response = (FtpWebResponse)request.GetResponse())
                using (Stream source = response.GetResponseStream())
                using (var target = File.Create(localFile))
                {
                    source.CopyTo(target);
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                if (File.Exists(localFile))
                {
                    File.Delete(localFile);
                }
                return false;
            }
        }

        /// <summary>
        /// A request for a file of the server's folder (or the folder itself for an empty name).
        /// An address without a scheme is taken as ftp://.
        /// </summary>
        private FtpWebRequest CreateRequest(string fileName, string method)
        {
            string address = _config.ServerAddress.Trim();
            if (!address.StartsWith("ftp://", StringComparison.OrdinalIgnoreCase))
            {
                address = "ftp://" + address;
            }
            if (!address.EndsWith("/"))
            {
                address += "/";
            }

            var request = (FtpWebRequest)WebRequest.Create(new Uri(address + Uri.EscapeDataString(fileName)));
            request.Method = method;
            request.Credentials = new NetworkCredential(_config.ServerUser ?? string.Empty, _config.ServerPassword ?? string.Empty);
            return request;
        }
    }
}
