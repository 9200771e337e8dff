using System;
using System.Collections.Generic;
using System.Linq;
using RalnoRa.Data;
using RalnoRa.Utils;

namespace RalnoRa.Framework
{
    /// <summary>
    /// Tells the registered listeners (operation log, cloud totals, open views) that an entity
    /// was created, read, updated or deleted. A listener hears only the operations it registered
    /// for and only entities of its types (or types derived from them).
    /// </summary>
    public static class DataOperationsManager
    {
        private class Registration
        {
            public IDataOperationListener Listener;
            public DataOperations Operations;
            public List<Type> Types;
        }

        private static readonly object _lock = new object();
        private static List<Registration> _registrations = new List<Registration>();

        /// <summary>
        /// Raised by OnRefreshEntityList: lists showing that type must be reloaded.
        /// </summary>
        public static event EventHandler<Type> RefreshEntityList;

        /// <summary>
        /// types: the entity types heard; null takes the listener's GetTypesToListen. Registering
        /// a listener again replaces its earlier registration.
        /// </summary>
        public static void Register(IDataOperationListener listener, DataOperations operations, IEnumerable<Type> types)
        {
            if (listener == null)
            {
                return;
            }
            var registration = new Registration
            {
                Listener = listener,
                Operations = operations,
                Types = (types ?? listener.GetTypesToListen() ?? new List<Type>()).ToList()
            };
            lock (_lock)
            {
                var list = _registrations.Where(r => r.Listener != listener).ToList();
                list.Add(registration);
                _registrations = list;
            }
        }

        public static void Register(IDataOperationListener listener)
        {
            Register(listener, DataOperations.Create | DataOperations.Read | DataOperations.Update | DataOperations.Delete, null);
        }

        public static void Unregister(IDataOperationListener listener)
        {
            lock (_lock)
            {
                _registrations = _registrations.Where(r => r.Listener != listener).ToList();
            }
        }

        public static void OnCreate(object entity)
        {
            Dispatch(entity, DataOperations.Create, l => l.OnCreate(entity));
        }

        public static void OnRead(object entity)
        {
            Dispatch(entity, DataOperations.Read, l => l.OnRead(entity));
        }

        public static void OnUpdate(object entity)
        {
            Dispatch(entity, DataOperations.Update, l => l.OnUpdate(entity));
        }

        public static void OnDelete(object entity)
        {
            Dispatch(entity, DataOperations.Delete, l => l.OnDelete(entity));
        }

        public static void OnRefreshEntityList(Type entityType)
        {
            RefreshEntityList?.Invoke(null, entityType);
        }

        /// <summary>
        /// Saves through the provider and, when it succeeds, announces the creation or update.
        /// </summary>
        public static bool Save<TEntity, TKey>(IEntityProvider<TEntity, TKey> provider, TEntity entity, bool isNew)
        {
            bool saved = provider.Save(entity, isNew);
            if (saved)
            {
                if (isNew)
                {
                    OnCreate(entity);
                }
                else
                {
                    OnUpdate(entity);
                }
            }
            return saved;
        }

        /// <summary>
        /// Deletes through the provider and, when it succeeds, announces the deletion.
        /// </summary>
        public static bool Delete<TEntity, TKey>(IEntityProvider<TEntity, TKey> provider, TEntity entity)
        {
            bool deleted = provider.Delete(entity);
            if (deleted)
            {
                OnDelete(entity);
            }
            return deleted;
        }

        /// <summary>
        /// A failing listener is logged and does not stop the others or the operation.
        /// </summary>
        private static void Dispatch(object entity, DataOperations operation, Action<IDataOperationListener> call)
        {
            if (entity == null)
            {
                return;
            }
            Type entityType = entity.GetType();
            List<Registration> registrations = _registrations;
            foreach (var registration in registrations)
            {
                if ((registration.Operations & operation) != operation)
                {
                    continue;
                }
                if (!registration.Types.Any(t => t.IsAssignableFrom(entityType)))
                {
                    continue;
                }
                try
                {
                    call(registration.Listener);
                }
                catch (Exception ex)
                {
                    Log.Write(ex);
                }
            }
        }
    }
}
