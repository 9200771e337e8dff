/*
 * Loads, lists, saves and deletes dashboards stored through a ConfigProvider, together with the
 * widgets they refer to by id. Reads add the owner's name from the global employee list and turn
 * the stored id list into widget objects. Writes go the other way: they rebuild the id list from
 * the widget objects, then store the dashboard and its widgets inside one transaction on the same
 * database handle the ConfigProvider was built on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.GC.Widgets;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    public class CloudDashboardProvider : IEntityProvider<CloudDashboard>, IEntityProvider<CloudDashboard, string>
    {

        /// <summary>
        /// This handle runs the transactions and is the same database the ConfigProvider below
        /// wraps.
        /// </summary>
        private DbUniversal _currentDb;
        private ConfigProvider _provider;

        public CloudDashboardProvider()
        {
            _currentDb = Db.CurrentDatabase;
            _provider = new ConfigProvider(_currentDb);
        }

        public CloudDashboardProvider(DbUniversal context)
        {
            _currentDb = context;
            _provider = new ConfigProvider(_currentDb);
        }

        /// <summary>
        /// userId must parse as an int owner id, or null is returned. A blank dashboard holding
        /// only that owner id is passed to the provider to fill, and an Id that is still empty
        /// afterwards also means null.
        /// </summary>
        public CloudDashboard Get(string userId)
        {
            int ownerId;

            if (int.TryParse(userId, out ownerId))
            {
                CloudDashboard card = new CloudDashboard { OwnerId = ownerId, Widgets = new List<DashboardWidget>() };
                _provider.Get(card);

                if (string.IsNullOrEmpty(card.Id))
                    return null;

                RalnoRa.Entities.UserBE user = GlobalVars.GlobalListEmployee.FirstOrDefault(x => x.Id == ownerId);
                if (user != null)
                    card.OwnerName = user.Name;

                // Each stored id becomes a widget holding only its Id, in the stored order, and
                // Load then fills in the rest of each widget.
                card.Widgets = card.WidgetsIds.Select(x => new DashboardWidget { Id = x }).ToList();

                _provider.Load(card.Widgets.Cast<IConfig>().ToList());

                return card;
            }

            return null;
               
        }

        /// <summary>
        /// All widgets are read once into a dictionary keyed by id, so ToDictionary throws on
        /// duplicate ids. Each dashboard then takes its widgets in WidgetsIds order and drops ids
        /// with no stored widget. For example, ids [a, x, b] with only a and b stored give [a, b].
        /// </summary>
        public List<CloudDashboard> GetAll()
        {
            Dictionary<string, DashboardWidget> allWidget = null; //variable used to optimize the associaton with widgets and cards

            List<DashboardWidget> allCards = _provider.GetAll<DashboardWidget>();
            if (allCards != null && allCards.Count > 0)
                allWidget = allCards.ToDictionary(x => x.Id, y => y);

            List<CloudDashboard> result = _provider.GetAll<CloudDashboard>();

            foreach (CloudDashboard dash in result)
            {
                Entities.UserBE user = GlobalVars.GlobalListEmployee.FirstOrDefault(x => x.Id == dash.OwnerId);
                if (user != null)
                    dash.OwnerName = user.Name;

                // When no widgets are stored at all, every dashboard ends up with an empty list.
                dash.Widgets = new List<DashboardWidget>();

                if (allWidget != null)
                {
                    foreach (string widgetId in dash.WidgetsIds)
                    {
                        if (allWidget.ContainsKey(widgetId))
                            dash.Widgets.Add(allWidget[widgetId]);
                    }
                }
            }

            return result;
        }

        public bool Save(CloudDashboard obj, bool isNew)
        {
            // The id list is rebuilt only when at least one widget is present, so an empty list
            // leaves the existing WidgetsIds as they are.
            if (obj.Widgets != null && obj.Widgets.Count > 0)
            {
                obj.WidgetsIds = obj.Widgets.Select(x => x.Id).ToList();
            }

            bool result = true;

            
            try
            {
                _currentDb.StartTransaction();
                result = _provider.InsertUpdate(obj);

                // A null Widgets list throws here, which rolls back and returns false. After the
                // first failed write the loop stops and the transaction is rolled back, so no
                // partial save is kept.
                foreach (DashboardWidget widget in obj.Widgets)
                {
                    if (!result)
                        break;

                    result = _provider.InsertUpdate(widget);
                }

                // The commit happens only when the dashboard write and every widget write
                // succeeded.
                if (result)
                    _currentDb.CommitTransaction();
                else
                    _currentDb.RollbackTransaction();
            }
            catch (Exception ex)
            {
                _currentDb.RollbackTransaction();

                result = false;
            }
            
            return result;
           
        }

        public bool Delete(CloudDashboard obj)
        {
           bool result = true;

            
            try
            {
                _currentDb.StartTransaction();
                // Only this dashboard delete sets the returned value; the widget delete results
                // below are not checked.
                result = _provider.Delete(obj);

                // Widgets are deleted only when the dashboard was. A widget no longer stored (an id
                // with no stored widget, see GetAll) is skipped, so the others are still deleted.
                foreach (DashboardWidget widget in obj.Widgets)
                {
                    if (!result)
                        break;

                    _provider.Delete(widget);
                }

                _currentDb.CommitTransaction();
            }
            catch (Exception ex)
            {
                _currentDb.RollbackTransaction();

                result = false;
            }

            return result;
        }

        public void Fill(CloudDashboard obj)
        {
        }


    }
}
