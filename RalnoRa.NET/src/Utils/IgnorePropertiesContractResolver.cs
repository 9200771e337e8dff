/*
 * A Json.NET contract resolver that leaves chosen properties out of serialized output: Ignore
 * records property names per type, and CreateProperty gives each matching property a
 * ShouldSerialize that returns false.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using RalnoRa.Entities;
using System.Reflection;

namespace RalnoRa.Utils
{
    public class IgnorePropertiesContractResolver : DefaultContractResolver
    {
        private readonly System.Collections.Generic.Dictionary<Type, System.Collections.Generic.HashSet<string>> _ignores;

        public IgnorePropertiesContractResolver()
        {
            _ignores = new Dictionary<Type, HashSet<string>>();
        }

        public void Ignore(Type type, params string[] propertyName)
        {
            if (!_ignores.ContainsKey(type))
            {
                _ignores[type] = new HashSet<string>();
            }
 
            foreach (var prop in propertyName)
            {
                _ignores[type].Add(prop);
            }
        }

        /// <summary>
        /// A type registered with no names has an empty set, which hides all its properties. Names
        /// are compared case-sensitively, so "Id" does not hide "ID".
        /// </summary>
        public bool IsIgnored(Type type, string propertyName)
        {
            if (!_ignores.ContainsKey(type))
            {
                return false;
            }

            if (_ignores[type].Count == 0)
            {
                return true;
            }
 
            return _ignores[type].Contains(propertyName);
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var property = base.CreateProperty(member, memberSerialization);

            // Rules on the declaring type or its direct base apply, but a rule on a grandparent
            // class has no effect.
            if (IsIgnored(property.DeclaringType, property.PropertyName) || IsIgnored(property.DeclaringType.BaseType, property.PropertyName))
            {
                property.ShouldSerialize = instance => { return false; };
            }
 
            return property;
        }
    }
}
