using System;
using RalnoRa.Framework;

namespace RalnoRa.Utils
{
    /// <summary>
    /// Unlocks an operation the licence rules refuse (e.g. -9999: working past the offline limit)
    /// with the verification code the licensing service issued for this licence, which the user
    /// obtains from support and types in. Without a code from the service, or without a screen to
    /// ask on, nothing is unlocked.
    /// </summary>
    public class CodeVerificationManager
    {
        public bool Verify(int operation)
        {
            string expected;
            try
            {
                expected = new MyXD().GetVerificationCode();
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return false;
            }

            if (string.IsNullOrWhiteSpace(expected))
            {
                return false;
            }

            string typed = MessageDispatcher.ValidatePassword("Código de verificação", "Operação " + operation);
            return !string.IsNullOrWhiteSpace(typed)
                && string.Equals(typed.Trim(), expected.Trim(), StringComparison.OrdinalIgnoreCase);
        }
    }
}
