/*
 * Turns the shared global entity list into records for mobile clients. Only suppliers and
 * customers are kept, and each one is cloned and has its sensitive data cleared before its
 * contact, address, flag and coordinate fields are copied into a new MobileEntity. GetList reads
 * GlobalVars.GlobalListEntity each time it is called and returns a fresh list.
 */
using RalnoRa.Entities;
using RalnoRa.Framework;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RalnoRa.Utils;

namespace RalnoRa.DataSync.Syncers
{
    public class MobileEntitySynchronizer : InMemoryOperationProvider
    {
        public void Delete(object entity)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// If the global list is null, the method returns an empty list, so callers never get null
        /// from it.
        /// </summary>
        public IEnumerable GetList()
        {
            var list = new List<MobileEntity>();

            if (GlobalVars.GlobalListEntity != null)
            {
                // ToList reads the whole filtered set before the loop starts. An entity that is
                // both supplier and customer still appears once.
                foreach (var item in GlobalVars.GlobalListEntity.Where(x => x.IsSuplier || x.IsCustomer).ToList())
                {
                    var entity = item.Clone();

                    // Sensitive data is cleared on the clone, so the mapping below copies the
                    // values that remain after clearing.
                    SensitiveDataManager.ClearSensitiveDataToForget(entity);

                    MobileEntity me = new MobileEntity()
                    {
                        KeyId = entity.KeyId,
                        Name = entity.Name,
                        Vat = entity.Vat,
                        Phone = entity.ContactPhone,
                        MobilePhone = entity.MobilePhone1,
                        Email = entity.ContactEmail,
                        Address = new Address()
                        {
                            Line1 = entity.Address,
                            City = entity.City,
                            Country = entity.Country,
                            PostalCode = entity.PostalCode,
                            StateOrProvince = entity.State
                        },
                        IsSupplier = entity.IsSuplier,
                        IsCustomer = entity.IsCustomer,
                        Latitude = entity.Latitude,
                        Longitude = entity.Longitude
                    };

                    // Typed Coordinates are built only when both strings are non-empty. If either
                    // is missing, Address.Coordinates stays unset, although the raw Latitude and
                    // Longitude strings are still copied above.
                    if (!string.IsNullOrEmpty(entity.Latitude) && !string.IsNullOrEmpty(entity.Longitude))
                    {
                        me.Address.Coordinates = new GPSCoordinates();

                        StringUtils.TryGetDouble(entity.Latitude, out double latitude);
                        me.Address.Coordinates.Latitude = latitude;

                        StringUtils.TryGetDouble(entity.Longitude, out double longitude);
                        me.Address.Coordinates.Longitude = longitude;
                    }

                    list.Add(me);
                }
            }

            return list;
        }

        public void ReloadList()
        {
            throw new NotImplementedException();
        }

        public void Save(object entity)
        {
            throw new NotImplementedException();
        }

        public void Update(object entity)
        {
            throw new NotImplementedException();
        }
    }
}
