/*
 * Resolves the current version number for a script interface type. A fixed table, which gives
 * IEntityScript version 3, is checked first, then a table filled at run time by AppendInterface.
 * Any other type gets version 1.
 */
using System;
using System.Collections.Generic;

namespace RalnoRa.Entities
{
    public static class ScriptInterface
    {
        private static readonly Dictionary<Type , int> interfaceDictionary = new Dictionary<Type, int>()
        {
            { typeof(RalnoRa.Entities.IEntityScript), 3 }
        };

        private static Dictionary<Type, int> customInterfaceDictionary = new Dictionary<Type, int>();


        /// <summary>
        /// Adds the version or overwrites an existing one. An entry for IEntityScript is stored but
        /// never returned, because CurrentVersion reads the fixed table first.
        /// </summary>
        public static void AppendInterface(Type interfaceType, int version)
        {
            if (!ScriptInterface.customInterfaceDictionary.ContainsKey(interfaceType))
            {
                ScriptInterface.customInterfaceDictionary.Add(interfaceType, version);
            }
            else
            {
                ScriptInterface.customInterfaceDictionary[interfaceType] = version;
            }
        }

        public static int CurrentVersion(Type t)
        {
            if (ScriptInterface.interfaceDictionary.ContainsKey(t))
            {
                return ScriptInterface.interfaceDictionary[t];
            }

            if (ScriptInterface.customInterfaceDictionary.ContainsKey(t))
            {
                return ScriptInterface.customInterfaceDictionary[t];
            }

            return 1;
        }
    }
}
