/*
 * Finds exports in a CompositionContainer's catalog by contract name and export metadata, and
 * builds an instance for each match. The catalog's parts are scanned directly instead of being
 * requested from the container. Each match gets a new part object from CreatePart.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;

namespace RalnoRa.Utils
{
    public static class MefExtensions
    {
        public static IEnumerable<T> GetExportedValues<T>(this CompositionContainer container,
        Func<IDictionary<string, object>, bool> predicate)
        {
            var output = new List<T>();
            foreach (var part in container.Catalog.Parts)
            {
                foreach (var definition in part.ExportDefinitions)
                {
                    // An export matches only when its contract name equals the full type name of
                    // T; only then is the predicate given the export's metadata.
                    if (definition.ContractName == typeof(T).FullName && predicate(definition.Metadata))
                    {
                        output.Add((T)part.CreatePart().GetExportedValue(definition));
                    }
                }
            }
            return output;
        }

        public static IDictionary<object, T> GetKeyedExportedValues<T>(this CompositionContainer container,
        string metadataKey, Func<IDictionary<string, object>, bool> predicate)
        {
            var output = new Dictionary<object, T>();
            foreach (var part in container.Catalog.Parts)
            {
                foreach (var definition in part.ExportDefinitions)
                {
                    if (definition.ContractName == typeof(T).FullName && predicate(definition.Metadata))
                    {
                        // Dictionary.Add throws when two matching exports share the same metadata
                        // value, and the metadata indexer throws when an export lacks the key.
                        output.Add(definition.Metadata[metadataKey], (T)part.CreatePart().GetExportedValue(definition));
                    }
                }
            }
            return output;
        }


        public static IDictionary<object, T> GetKeyedExportedValues<T>(this CompositionContainer container,
        string metadataKey)
        {
            // An always-true predicate keys every export of T.
            return container.GetKeyedExportedValues<T>(metadataKey, metadata => true);
        }
    }

}
