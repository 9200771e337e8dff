/*
 * A Json.NET contract resolver that drops properties from serialized output either by their
 * declared property type or by their name, each kept per owning type. The two Ignore overloads
 * fill separate maps, and CreateProperty checks both maps against the property's declaring type
 * and its direct base.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json;
using System.Reflection;

namespace RalnoRa.Utils
{
    public class IgnoreTypeContractResolver : DefaultContractResolver
    {
        protected readonly Dictionary<Type, HashSet<Type>> IgnoresByType;
        protected readonly Dictionary<Type, HashSet<string>> IgnoresByName;

        public IgnoreTypeContractResolver()
        {
            IgnoresByType = new Dictionary<Type, HashSet<Type>>();
            IgnoresByName = new Dictionary<Type, HashSet<string>>();
        }

        /// <summary>
        /// Repeated types collapse in the set. An explicit empty array, new Type[0] here or new
        /// string[0] for the name overload, leaves an empty set that hides every property of the
        /// owning type.
        /// </summary>
        public void Ignore(Type type, params Type[] propertyName)
        {
            if (!IgnoresByType.ContainsKey(type))
            {
                IgnoresByType[type] = new HashSet<Type>();
            }

            foreach (var prop in propertyName)
            {
                IgnoresByType[type].Add(prop);
            }
        }

        public void Ignore(Type type, params string[] propertyName)
        {
            if (!IgnoresByName.ContainsKey(type))
            {
                IgnoresByName[type] = new HashSet<string>();
            }

            foreach (var prop in propertyName)
            {
                IgnoresByName[type].Add(prop);
            }
        }

        /// <summary>
        /// Matching uses exact Type equality, so a property typed as a subclass or an interface
        /// implementation of a registered type is not hidden.
        /// </summary>
        private bool IsIgnored(Type type, Type propertyType)
        {
            if (!IgnoresByType.ContainsKey(type))
            {
                return false;
            }

            if (IgnoresByType[type].Count == 0)
            {
                return true;
            }

            return IgnoresByType[type].Contains(propertyType);
        }

        public bool IsIgnored(Type type, string propertyName)
        {
            if (!IgnoresByName.ContainsKey(type))
            {
                return false;
            }

            if (IgnoresByName[type].Count == 0)
            {
                return true;
            }

            return IgnoresByName[type].Contains(propertyName);
        }


        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var property = base.CreateProperty(member, memberSerialization);

            // Both checks assign the same always-false delegate, so a match by type or by name is
            // enough and the order of the checks makes no difference.
            if (IsIgnored(property.DeclaringType, property.PropertyType) || IsIgnored(property.DeclaringType.BaseType, property.PropertyType))
            {
                property.ShouldSerialize = instance => { return false; };
            }

            if (IsIgnored(property.DeclaringType, property.PropertyName) || IsIgnored(property.DeclaringType.BaseType, property.PropertyName))
            {
                property.ShouldSerialize = instance => { return false; };
            }

            return property;
        }
    }
}
