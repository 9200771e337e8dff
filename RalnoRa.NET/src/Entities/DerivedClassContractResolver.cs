using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace RalnoRa.Entities
{
    /// <summary>
    ///     Esta clase permite que se pueda serializar un objeto derivado con todas sus propiedades ya que
    ///     los serializadores, crean un objeto de la clase base y por lo cual no se serializan las
    ///     propiedades de la clase derivada. https://stackoverflow.com/questions/45403375/serializing-an-object-with-newtonsoft-json-and-ignore-the-baseclass-properties
    /// </summary>
    public class DerivedClassContractResolver : DefaultContractResolver
    {
        /// <summary>
        /// Type where the walk up the hierarchy stops; its properties and those of its bases are
        /// left out. With null, nothing stops the walk and every level is kept.
        /// </summary>
        private readonly Type _stopAtBaseType;

        public DerivedClassContractResolver(Type stopAtBaseType)
        {
            _stopAtBaseType = stopAtBaseType;
        }


        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            var allProps = base.CreateProperties(type, memberSerialization);
            var includedProperties = GetPropertyNames(type);

            // Matching on UnderlyingName, the member's own name, keeps properties that carry a
            // different JSON name. Anything from the stop type or above is dropped even though the
            // base resolver listed it.
            return allProps.Where(p => includedProperties.Contains(p.UnderlyingName)).ToList();
        }


        /// <summary>
        ///     Este método entrega una lista con los nombres de las propiedades de la clase en cuestión y sus clases base hasta
        ///     llegar a la base que se definió.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private List<string> GetPropertyNames(Type type)
        {
            var propertyNames = new List<string>();

            // Passing the stop type itself gives an empty list, so such an object serializes with
            // no properties at all.
            if (type == null || type == _stopAtBaseType)
                return propertyNames;

            var currentType = type;
            do
            {
                // DeclaredOnly reads one level at a time; a name already added by a more derived
                // type is skipped, so overridden or hidden members appear once.
                var props = currentType.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);

                foreach (var prop in props)
                    if (!propertyNames.Contains(prop.Name)) propertyNames.Add(prop.Name);
                currentType = currentType.BaseType;
            } while (currentType != null && currentType != _stopAtBaseType);

            return propertyNames;
        }
    }
}
