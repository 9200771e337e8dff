/*
 * Lists geo-locatable entities, updates one entity's coordinates and requests a data list reload.
 */
using System.Collections.Generic;
using RalnoRa.Entities;

namespace RalnoRa.Framework
{
    public interface IGeoLocalize
    {
        List<IEntityGeoLocalize> AllEntities { get; }
        void UpdateGeoCoordinates(IEntityGeoLocalize entity);
        void SendReloadDataListMessage();
    }
}
