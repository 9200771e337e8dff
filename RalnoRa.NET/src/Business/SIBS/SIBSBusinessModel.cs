/*
 * Builds the working payment-account record from stored configuration. The constructor asks
 * ConfigProvider for a record and keeps it as _originalSibs. The Boolean from Get then picks the
 * working copy: the loaded object itself, a clone when it carries a token, or a new record named
 * after the licence number. Passwords are cleared on that working copy. The properties read the
 * working copy.
 */
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Entities.SIBS;
using RalnoRa.Utils;

namespace RalnoRa.Business.SIBS
{
    public class SIBSBusinessModel
    {
        private readonly SIBSPayment _sibs;
        private readonly string _userName = XDLicence.Number;
        private readonly SIBSPayment _originalSibs = new SIBSPayment();
        private readonly bool _hasAccount;

        public SIBSBusinessModel()
        {
            var repo = new ConfigProvider();
            // The Boolean result becomes HasAccount and chooses the branch below. When it is
            // false, the Token on the same object still decides between a fresh record and a
            // clone.
            _hasAccount = repo.Get(_originalSibs);
            if(_hasAccount)
            {
                _sibs = _originalSibs;
            }
            else
            {
                if (string.IsNullOrEmpty(_originalSibs.Token))
                {
                    _sibs = new SIBSPayment() { Name = _userName };
                }
                else
                {
                    _sibs = (SIBSPayment)_originalSibs.Clone();
                }

            }
            // When an account exists, _sibs and _originalSibs are the same object, so the
            // passwords are cleared on both.
            _sibs.Password = null;
            _sibs.MainPassword = null;
        }

        public bool HasAccount => _hasAccount;

        /// <summary>
        /// A user counts as logged in only when the working copy holds a non-empty token.
        /// </summary>
        public bool UserIsLogged => !string.IsNullOrEmpty(_sibs.Token);


        public string Token
        {
            get { return _sibs.Token; }
            private set { _sibs.Token = value; }
        }

        public string UserId
        {
            get { return _sibs.RowKey; }
            private set { _sibs.RowKey = value; }
        }
        public SIBSPayment SIBS => _sibs;
    }
}
