/*
 * Asynchronous create, read, update and delete contract; FindAllAsync yields an IQueryable, so
 * callers can add query operators before enumerating.
 */
using System.Linq;
using System.Threading.Tasks;

namespace RalnoRa.Data.Repository
{
    public interface IRepository<TEntity, in TPrimaryKey>
    {
        Task<IQueryable<TEntity>> FindAllAsync();
        Task<TEntity> FindByIdAsync(TPrimaryKey id);
        Task<bool> CreateAsync(TEntity entity);
        Task<bool> UpdateAsync(TEntity entity);
        Task<bool> DeleteAsync(TEntity entity);
    }
}
