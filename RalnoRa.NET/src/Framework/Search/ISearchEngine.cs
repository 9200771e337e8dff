using System;
using System.Collections.Generic;
using RalnoRa.Framework.Search;

namespace RalnoRa.Framework.Search
{
    /// <summary>
    /// API for providing a search engine to the application.
    /// </summary>
    public interface ISearchEngine
    {
        /// <summary>
        /// Indicates if the search provides a config command.
        /// </summary>
        bool HasConfiguration { get; }

        /// <summary>
        /// Name of the search engine
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Called in the application Initialize. Should create the indexes if needed, check the implementation of the Lucene_NETAddin.
        /// </summary>
        void Initialize();

        /// <summary>
        /// Add a entity index
        /// </summary>
        /// <param name="entity">entity instance (that must have the IEntityHasGuid interface)</param>
        void AddToIndex(object entity);


        /// <summary>
        /// update an entity index
        /// </summary>
        /// <param name="entity"></param>
        void UpdateIndex(object entity);

        /// <summary>
        /// remove an entity index
        /// </summary>
        /// <param name="entity"></param>
        void RemoveFromIndex(object entity);


        /// <summary>
        /// search in the index
        /// </summary>
        /// <param name="searchTerm">to be searched in the index</param>
        /// <returns></returns>
        List<SearchResult> Search(string searchTerm);


        /// <summary>
        /// search in the index for a specified object type
        /// </summary>
        /// <param name="objectType">type of the object</param>
        /// <param name="searchTerm">to be searched in the index</param>
        /// <returns></returns>
        List<SearchResult> Search(Type objectType, string searchTerm);

        /// <summary>
        /// search in the index for a list of specified object types
        /// </summary>
        /// <param name="objectTypes">list of entity type names to be searched</param>
        /// <param name="searchTerm">to be searched in the index</param>
        /// <returns></returns>
        List<SearchResult> Search(List<Type> objectTypes, string searchTerm);

        /// <summary>
        /// used to configure the Lucene search settings
        /// </summary>
        /// <param name="param"></param>
        void OnConfigCommand(CommandParameter param);

    }
}
