using System;
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Framework
{
    /// <summary>
    /// Personal data rules (GDPR): the sensitivity level a record carries, and what must not leave
    /// the program once a person asked to be forgotten.
    /// </summary>
    public static class SensitiveDataManager
    {
        private const int AllLevels = (int)(Bitwise.Level1 | Bitwise.Level2 | Bitwise.Level3 | Bitwise.Level4
            | Bitwise.Level5 | Bitwise.Level6 | Bitwise.Level7 | Bitwise.Level8);

        /// <summary>
        /// The level stored in the database, kept to the defined levels (Level1 to Level8). A
        /// record without a level gets the first one, unless noLevelAllowed (an address may carry
        /// none).
        /// </summary>
        public static int VerifyLevelFromDB(int level, bool noLevelAllowed = false)
        {
            int verified = level & AllLevels;
            if (verified == 0 && !noLevelAllowed)
            {
                verified = (int)Bitwise.Level1;
            }
            return verified;
        }

        /// <summary>
        /// Takes the contacts that asked to be forgotten out of the entity's contact list. The list
        /// is replaced, not changed, so an entity cloned from a shared one leaves the shared list
        /// as it was.
        /// </summary>
        public static void ClearSensitiveDataToForget(Entity entity)
        {
            if (entity == null || entity.ContactList == null)
                return;

            entity.ContactList = entity.ContactList.Where(x => x.EntityConsentmentStatus != EntityConsentmentState.Forgotten).ToList();
        }
    }
}
