using System;
using System.Collections.Generic;

namespace RalnoRa.Framework.Search {
    using RalnoRa.Framework.Search;

    /// <summary>
    /// Defines an entity provider for the search engine. An instance of ISearchEngine must implement this to be used by the Lucene.NET add-on. The Lucene_NETAddin instance will lookup for the providers.
    /// </summary>
    public interface ILuceneSearchEntityProvider
    {
        /// <summary>
        /// The object Type (ex: typeof(Customer) )
        /// </summary>
        Type Id { get; }

        /// <summary>
        /// Used by the AddIndex method. Gets a class with information about the index. Ex: Customer.GetIndexData
        /// </summary>
        /// <param name="Entity"></param>
        /// <returns></returns>
        EntityIndexData GetIndexData(object Entity);

        /// <summary>
        /// Get the object guid.
        /// </summary>
        /// <param name="Entity"></param>
        /// <returns></returns>
        string GetEntityId(object Entity);

        /// <summary>
        /// Converts from a IndexedEntities result to the specified object. ex: Customer.Convert
        /// </summary>
        /// <param name="Values"></param>
        /// <returns></returns>
        object ConvertToEntity(EntityIndexData Values);

        /// <summary>
        /// List of entities to index in initialization (usually used if the index is created first time)
        /// </summary>
        /// <returns></returns>
        List<EntityIndexData> GetIndexData();

        /// <summary>
        /// Indicates if this provider creates the index in the application startup initialization, only if the index doesn't exist.
        /// </summary>
        bool BuildOnStartup { get; }
    }
}
