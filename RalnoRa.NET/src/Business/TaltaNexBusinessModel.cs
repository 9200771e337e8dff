/*
 * Prepares the cloud account settings for the current licence. The saved account is kept only when
 * its Account matches the licence number, and a working copy with both passwords cleared is
 * exposed for editing. Credential sending and updating go through a TaltaNexManager built from the
 * saved account. Web API service download, extraction, install, cleanup and checking delegate to
 * XDWebApiBusinessModel.
 */
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Utils;

namespace RalnoRa.Business
{
    public class TaltaNexBusinessModel
    {
        private readonly RalnoRa.Entities.TaltaNex _taltaNex;
        /// <summary>
        /// The saved account, or null when none is stored or it belongs to another licence;
        /// HasAccount reads it.
        /// </summary>
        private readonly RalnoRa.Entities.TaltaNex _originalTaltaNex;
        private readonly TaltaNexManager _taltaNexManager;
        /// <summary>
        /// Field initializers run before the constructor body, so this is already set when compared
        /// below.
        /// </summary>
        private readonly string _userName = XDLicence.Number;
        private readonly XDWebApiBusinessModel _xdWebApi = new XDWebApiBusinessModel();

        public TaltaNexBusinessModel()
        {
            _originalTaltaNex = ConfigHelper.Load<RalnoRa.Entities.TaltaNex>(RalnoRa.Entities.TaltaNex.IConfigId);
            if (_originalTaltaNex == null)
            {
                _taltaNex = new RalnoRa.Entities.TaltaNex {Account = _userName};
            }
            else if (_originalTaltaNex.Account == _userName)
            {
                _taltaNex = (RalnoRa.Entities.TaltaNex) _originalTaltaNex.Clone();
            }
            else
            {
                // An account saved for another licence is treated as no account, and a new one is
                // started.
                _originalTaltaNex = null;
                _taltaNex = new RalnoRa.Entities.TaltaNex {Account = _userName};
            }

            // Cleared in every branch, so TaltaNex never exposes the loaded passwords.
            _taltaNex.Pass = null;
            _taltaNex.MainStorePass = null;
            _taltaNexManager = new TaltaNexManager(_originalTaltaNex);
            _xdWebApi.VerifyService();
        }

        public bool HasAccount => _originalTaltaNex != null;

        public bool WebapiInstalled => _xdWebApi.Installed;

        public RalnoRa.Entities.TaltaNex TaltaNex => _taltaNex;

        public TaltaNexManager TaltaNexManager => _taltaNexManager;

        public bool SendCredentials(bool withEdit)
        {
            return _taltaNexManager.SendCredentials(_taltaNex, withEdit);
        }

        public bool UpdateCredentials(bool withEdit)
        {
            return _taltaNexManager.UpdateCredentials(_taltaNex, withEdit);
        }

        public bool DownloadWebApiServiceZip()
        {
            return _xdWebApi.DownloadZip();
        }

        public bool ExtractWebApiServiceZip()
        {
            return _xdWebApi.ExtractZip();
        }

        public bool InstallWebApiService()
        {
            return _xdWebApi.Install(-1);
        }

        public bool CleanWebApiServiceTmpfiles()
        {
            return _xdWebApi.CleanTmpfiles();
        }

        public string VerifyWebApiService()
        {
            return _xdWebApi.VerifyService();
        }
    }
}
