using System.Collections.Generic;

using RalnoRa.Entities;

namespace RalnoRa.Data
{
    /// <summary>
    /// Shorthand for providers whose key is a string. Fill, which completes an existing instance,
    /// is not part of it: only some providers have one, and it is called on the provider itself.
    /// </summary>
    public interface IEntityProvider<T> : IEntityProvider<T, string>
    {
    }
    /// <summary>
    /// TPrimaryKey is contravariant, so a provider taking a base key type can serve a narrower one.
    /// </summary>
    public interface IEntityProvider<TEntity, in TPrimaryKey>
    {
        TEntity Get(TPrimaryKey primaryKey);
        List<TEntity> GetAll();
        bool Delete(TEntity entity);
        /// <summary>
        /// isNew selects insert versus update, so the caller must know whether the entity already
        /// exists.
        /// </summary>
        bool Save(TEntity entity, bool isNew);
    }
}
