using RalnoRa.Utils;

namespace RalnoRa.Business
{
    /// <summary>
    /// Stand-in for the cloud account service: it would send the cloud account's credentials (account, password,
    /// main store) to the cloud when the account is created or changed. The service, its address and its protocol
    /// are not part of this program, so nothing is sent and both calls answer false (not accepted); the account
    /// already stored is kept as it was.
    /// </summary>
    public class TaltaNexManager
    {
        private readonly RalnoRa.Entities.TaltaNex _current;

        public TaltaNexManager(RalnoRa.Entities.TaltaNex current)
        {
            _current = current;
        }

        public bool SendCredentials(RalnoRa.Entities.TaltaNex taltaNex, bool withEdit)
        {
            Log.Write("Cloud account: the account service is not part of this build; credentials of " + taltaNex?.Account + " not sent.");
            return false;
        }

        public bool UpdateCredentials(RalnoRa.Entities.TaltaNex taltaNex, bool withEdit)
        {
            Log.Write("Cloud account: the account service is not part of this build; credentials of " + (taltaNex ?? _current)?.Account + " not updated.");
            return false;
        }
    }
}
