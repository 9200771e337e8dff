/*
 * Loads and saves the per-field settings of a dynamic grid configuration through ConfigProvider.
 * Each field also has a group-permission set in AssetsGroupsPermissionsProvider, keyed by the
 * string form of the field's DynamicField Guid. Saving a whole configuration walks its
 * DynamicFields and, for each one, writes the field row first and then replaces its permissions.
 * Deleting follows the same two-step order. Every operation reports success as a bool and stops at
 * the first step that returns false.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    public class DynamicGridFieldsConfigProvider
    {
        private readonly ConfigProvider _configProvider;

        public DynamicGridFieldsConfigProvider()
        {
            _configProvider = new ConfigProvider(Db.CurrentDatabase);
        }

        public DynamicGridFieldsConfigProvider(DbUniversal context)
        {
            _configProvider = new ConfigProvider(context);
        }

        public bool Get(DynamicGridFieldsConfiguration config)
        {
            // Fields are looked up by the owner user id and the configuration id. A null result
            // returns false and leaves DynamicFields exactly as it was.
            List<DynamicGridFieldConfiguration> listFields = _configProvider.GetAll<DynamicGridFieldConfiguration>(config.OwnerUserId, config.Id);

            if (listFields == null)
                return false;

            foreach (DynamicGridFieldConfiguration field in listFields)
            {
                // Each loaded field takes its EntityType from the parent configuration, which the
                // stored field rows are not relied on to carry.
                field.EntityType = config.EntityType;
            }

            config.DynamicFields.Clear();
            config.DynamicFields.AddRange(listFields);

            return true;
        }

        public bool Delete(DynamicGridFieldConfiguration configuration)
        {
            // Returns true only when both the field row and its permissions are deleted. If the
            // row delete fails, the permissions are not touched.
            if (_configProvider.Delete(configuration))
            {
                if (AssetsGroupsPermissionsProvider.Delete(configuration.DynamicField.Guid.ToString()))
                    return true;
            }

            return false;
        }

        public bool Save(IConfig config, bool isNew)
        {
            return Save((DynamicGridFieldsConfiguration)config);
        }

        public bool Save(DynamicGridFieldsConfiguration configuration)
        {
            return Save(configuration.DynamicFields);
        }

        public bool Save(DynamicGridFieldConfiguration configuration)
        {
            if (_configProvider.InsertUpdate(configuration))
            {
                if (SaveGroupsPermissions(configuration))
                    return true;
            }

            return false;
        }

        public bool Save(List<DynamicGridFieldConfiguration> listFields)
        {
            foreach (DynamicGridFieldConfiguration field in listFields)
            {
                // Stops at the first field that fails. Fields earlier in the list have already
                // been written by then.
                if (!Save(field))
                    return false;
            }

            return true;
        }

        private bool SaveGroupsPermissions(DynamicGridFieldConfiguration field)
        {
            string key = field.DynamicField.Guid.ToString();

            // Replaces rather than merges: existing permissions for the key are removed before
            // GroupsId is written. A failed delete skips the save.
            if (!AssetsGroupsPermissionsProvider.Delete(key))
                return false;

            if (AssetsGroupsPermissionsProvider.Save(key, field.GroupsId))
                return true;

            return false;
        }

        public ObservableCollection<UserGroupBE> GetGroups(DynamicGridFieldConfiguration field)
        {
            List<UserGroupBE> listGroups = AssetsGroupsPermissionsProvider.GetGroups(field.DynamicField.Guid.ToString());

            return new ObservableCollection<UserGroupBE>(listGroups);
        }
    }
}
