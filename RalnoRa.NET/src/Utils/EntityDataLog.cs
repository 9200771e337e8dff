/*
 * Defines the log definitions for users and business entities. Each names its entity type through
 * DataOperationLogBase and supplies how to read a record key from an instance.
 */
using System;
using RalnoRa.Entities;

namespace RalnoRa.Utils
{
    [ClassTranslation("DATA_OPERATION_LOG.USER")]
    public class UserDataLog : DataOperationLogBase<UserBE>
    {
        #region Properties

        /// <summary>
        /// The type test is an exact match, so a derived type yields an empty key. A null argument
        /// throws at GetType.
        /// </summary>
        public override Func<object, string> GetKeyId => new Func<object, string>((u) =>
        {
            if (u.GetType() == typeof(UserBE))
            {
                return (u as UserBE).Id.ToString();
            }
            return string.Empty;
        });
        #endregion

    }

    [ClassTranslation("DATA_OPERATION_LOG.ENTITY")]
    public class EntityDataLog : DataOperationLogBase<RalnoRa.Entities.Entity>
    {
        #region Properties

        /// <summary>
        /// Uses the entity's own KeyId; any other runtime type gives an empty string.
        /// </summary>
        public override Func<object, string> GetKeyId => new Func<object, string>((u) =>
        {
            if (u.GetType() == typeof(RalnoRa.Entities.Entity))
            {
                return (u as RalnoRa.Entities.Entity).KeyId;
            }
            return string.Empty;
        });
        #endregion
    }
}
