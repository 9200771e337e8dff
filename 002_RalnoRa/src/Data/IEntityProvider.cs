using System.Collections.Generic;

using RalnoRa.Entities;

namespace RalnoRa.Data
{
    /// <summary>
    /// Shorthand for providers whose key is a string; Fill completes an existing instance.
    /// </summary>
    public interface IEntityProvider<T> : IEntityProvider<T, string>
    {
        void Fill(T Entity);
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
