/*
 * Two listeners turn every create, update and delete of an entity into a SetNeedUpdate call on a
 * CloudAccumulatedSyncProvider, passing the entity's creation date. The first listens to
 * SalesDocument and the second to DocumentHeaderBE, each naming its one type through
 * GetTypesToListen. Reads and edition checks are ignored. Each listener owns its own provider
 * instance. Unregister removes the listener from DataOperationsManager. Dispose does nothing, so
 * disposing a listener does not unregister it.
 */
using System;
using System.Collections.Generic;
using RalnoRa.Data.Providers;
using RalnoRa.Entities;
using RalnoRa.Framework;

namespace RalnoRa.Utils
{
    public class AccumulatedTotalSalesDocumentOperationListener : IDataOperationListener
    {
        /// <summary>
        /// Created by the field initializer, so every listener instance gets its own provider, and
        /// no provider is shared between the two listener classes.
        /// </summary>
        private CloudAccumulatedSyncProvider provider = new CloudAccumulatedSyncProvider();

        /// <summary>
        /// Empty on purpose for this type: Unregister must be called separately to stop
        /// notifications.
        /// </summary>
        public void Dispose()
        {
        }

        public void Unregister()
        {
            DataOperationsManager.Unregister(this);
        }

        /// <summary>
        /// Explicit interface implementation, so this is only callable through
        /// IDataOperationListener; the casts in the On* methods below depend on this list naming
        /// only SalesDocument.
        /// </summary>
        List<Type> IDataOperationListener.GetTypesToListen()
        {
            return new List<Type> { typeof(RalnoRa.Entities.SalesDocument) };
        }

        public void OnCheckEdition(EntityCheckMessage message)
        {
        }

        public void OnCreate(object entity)
        {
            // The direct cast throws InvalidCastException for any other type, so this list of
            // types and this cast must stay in step.
            var docSales = (RalnoRa.Entities.SalesDocument)entity;
            this.provider.SetNeedUpdate(docSales.CreateDate);
        }

        public void OnDelete(object entity)
        {
            // A delete flags the deleted document's own creation date, so the period it belonged
            // to is flagged as well.
            var docSales = (RalnoRa.Entities.SalesDocument)entity;
            this.provider.SetNeedUpdate(docSales.CreateDate);
        }

        public void OnRead(object entity)
        {
        }

        public void OnUpdate(object entity)
        {
            var docSales = (RalnoRa.Entities.SalesDocument)entity;
            this.provider.SetNeedUpdate(docSales.CreateDate);
        }
    }

    public class AccumulatedTotalDocumentHeaderBEOperationListener : IDataOperationListener
    {
        private CloudAccumulatedSyncProvider provider = new CloudAccumulatedSyncProvider();

        public void Dispose()
        {
        }

        public void Unregister()
        {
            DataOperationsManager.Unregister(this);
        }

        List<Type> IDataOperationListener.GetTypesToListen()
        {
            return new List<Type> { typeof(RalnoRa.Entities.DocumentHeaderBE) };
        }

        public void OnCheckEdition(EntityCheckMessage message)
        {
        }

        public void OnCreate(object entity)
        {
            // DocumentHeaderBE exposes its date as CreationDate, not CreateDate; otherwise this
            // follows the same pattern as the sales listener.
            var docBE = (RalnoRa.Entities.DocumentHeaderBE)entity;
            this.provider.SetNeedUpdate(docBE.CreationDate);
        }

        public void OnDelete(object entity)
        {
            var docBE = (RalnoRa.Entities.DocumentHeaderBE)entity;
            this.provider.SetNeedUpdate(docBE.CreationDate);
        }

        public void OnRead(object entity)
        {
        }

        public void OnUpdate(object entity)
        {
            var docBE = (RalnoRa.Entities.DocumentHeaderBE)entity;
            this.provider.SetNeedUpdate(docBE.CreationDate);
        }
    }
}
