using System;
using System.Linq;
using RalnoRa.Data;
using RalnoRa.Entities.EInvoicing;
using RalnoRa.Service.FA;

namespace RalnoRa.Business.EInvoicing
{
    /// <summary>
    /// The SAFE account (qualified signature of documents) of this installation, kept in the
    /// SafeAccountConfig: one account, the one last initialized.
    /// </summary>
    public class SafeManager
    {
        private readonly SafeAccountConfig _config = new SafeAccountConfig();
        private SafeAccount _account;

        /// <summary>
        /// Loads the stored account, if any.
        /// </summary>
        public SafeManager()
        {
            if (new ConfigProvider().Get(_config) && _config.SafeAccounts != null)
            {
                _account = _config.SafeAccounts.Values.FirstOrDefault();
            }
        }

        /// <summary>
        /// NoAccount without an account; otherwise the first of its dates that has passed
        /// (account, refresh token, access token) tells how it expired, and Valid when none has.
        /// </summary>
        public SafeAccountStatus ValidateAccount()
        {
            if (_account == null)
            {
                return SafeAccountStatus.NoAccount;
            }
            DateTime now = DateTime.UtcNow;
            if (_account.AccountExpirationDate <= now)
            {
                return SafeAccountStatus.AccountExpired;
            }
            if (_account.RefreshTokenExpirationDate <= now)
            {
                return SafeAccountStatus.RefreshTokenExpired;
            }
            if (_account.AccessTokenExpirationDate <= now)
            {
                return SafeAccountStatus.AccessTokenExpired;
            }
            return SafeAccountStatus.Valid;
        }

        public string GetAccountEmail()
        {
            return _account == null ? string.Empty : _account.UserEmail;
        }

        public DateTime GetAccountExpirationDate()
        {
            return _account == null ? DateTime.MinValue : _account.AccountExpirationDate;
        }

        public int GetAccountSignatureLimit()
        {
            return _account == null ? 0 : _account.SignatureLimit;
        }

        /// <summary>
        /// Makes the account the one in use, its token expiry dates read from its tokens (which
        /// throws for a token that is not a JWT). SaveAccount stores it.
        /// </summary>
        public void InitializeAccount(SafeAccount account)
        {
            if (account == null)
            {
                throw new ArgumentNullException(nameof(account));
            }
            account.UpdateTokenExpirationDates();
            _account = account;
        }

        /// <summary>
        /// Stores the account in use in place of any stored before.
        /// </summary>
        public void SaveAccount()
        {
            _config.SafeAccounts.Clear();
            if (_account != null)
            {
                _config.SafeAccounts[_account.Identifier] = _account;
            }
            if (!new ConfigProvider().Save(_config))
            {
                throw new InvalidOperationException("The SAFE account could not be saved.");
            }
        }

        /// <summary>
        /// Forgets the account: nothing is signed with it any more.
        /// </summary>
        public void CancelAccount()
        {
            _account = null;
            SaveAccount();
        }
    }
}
