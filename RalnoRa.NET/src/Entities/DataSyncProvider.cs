/*
 * Attribute for classes or enums naming a Type, allowed once per target since AllowMultiple keeps
 * its default.
 */
using System;

namespace RalnoRa.Entities
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Enum)]

    public class DataSyncProvider : Attribute
    {
        private Type _type;
        public DataSyncProvider(Type type)
        {
            _type = type;
        }
        public Type Type
        {
            get { return _type; }
        }
    }
}
