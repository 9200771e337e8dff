/*
 * In-memory store contract: save, update or delete objects, read the list and reload it.
 */
using System.Collections;

namespace RalnoRa.Framework
{
    public interface InMemoryOperationProvider
    {
        void Save(object entity);
        void Update(object entity);
        void Delete(object entity);
        IEnumerable GetList();
        void ReloadList();
    }
}
