namespace RalnoRa.Business
{
    /// <summary>
    /// Stand-in for the installer of the web-API service, a Windows service the program downloads as a zip,
    /// extracts and installs on the host. Neither the package nor the host service is part of this program, so
    /// the service is never installed: each step answers false and the check reports it missing.
    /// </summary>
    public class XDWebApiBusinessModel
    {
        public bool Installed { get; private set; }

        public string VerifyService()
        {
            Installed = false;
            return "The web-API service is not installed.";
        }

        public bool DownloadZip()
        {
            return false;
        }

        public bool ExtractZip()
        {
            return false;
        }

        public bool Install(int port)
        {
            return false;
        }

        public bool CleanTmpfiles()
        {
            return false;
        }
    }
}
