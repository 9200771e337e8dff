/*
 * Holds one function name and its password, and reports whether either has changed since
 * construction by comparing a hash of the two fields with the hash taken in the constructor.
 */
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    public class FunctionPasswordsBE
    {

        int _initialHashCode;
        private string _function;
        private string _password;

        public FunctionPasswordsBE()
        {

            // Taken while both fields are still null, so the baseline is 17*31*31 = 16337; any
            // later values giving a different hash make HasChanges return true.
            _initialHashCode = ComputeStateHash();
        }

        public string Function
        {
            get { return _function; }
            set { _function = value; }
        }
        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }

        public string InvisiblePassword
        {
            get {
                // Always the same five-dot mask, whatever the password's length or content.
                return "•••••";
            }
        }

        public FunctionPasswordsBE Clone()
        {
            // The shallow copy also carries _initialHashCode, so the clone compares against the
            // original's construction baseline, not its current values.
            return (FunctionPasswordsBE)this.MemberwiseClone();
        }

        public bool HasChanges()
        {
            if (this._initialHashCode != this.ComputeStateHash())
            {
                return true;
            }

            return false;
        }

        private int ComputeStateHash()
        {
            unchecked
            {
                int hash = 17;
                // Null fields contribute 0; unchecked lets the multiplication wrap instead of
                // throwing on overflow.
                hash = hash * 31 + (_function == null ? 0 : _function.GetHashCode());
                hash = hash * 31 + (_password == null ? 0 : _password.GetHashCode());
                return hash;
            }
        }
    }
}
