namespace RalnoRa.Business
{
    /// <summary>
    /// Checks an unlock code that lifts a licence restriction (e.g. code -9999, the offline-days
    /// limit of MyXD.VerifyDateWork). An unlock code can only be checked against the maker's key,
    /// which this program does not hold, and nothing here asks for or keeps a code: every check is
    /// refused, so the restriction stays in force.
    /// </summary>
    public class CodeVerificationManager
    {
        /// <summary>True when a valid unlock code for <paramref name="code"/> was given; never here.</summary>
        public bool Verify(int code)
        {
            return false;
        }
    }
}
