/*
 * Turns the stored equipment records into MobileEquipment objects for mobile sync by loading all
 * of them through EquipmentProvider and copying the Id, Description, SerialNumber, Imei and
 * Address fields. Delete, ReloadList, Save and Update all throw NotImplementedException, so
 * callers can only read from it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Data;

namespace RalnoRa.DataSync.Syncers
{
    /// <summary>
    /// Read-only source of equipment for mobile sync; only GetList returns data.
    /// </summary>
    public class MobileEquipmentSynchronizer : InMemoryOperationProvider
    {
        public void Delete(object entity)
        {
            throw new NotImplementedException();
        }

        public IEnumerable GetList()
        {
            try
            {
                // A new provider is created on every call, so each call reads current data.
                var prov = new EquipmentProvider();

                // Loads every record with no filter.
                var equipments = prov.GetAll();

                var items = equipments.Select(c =>
                new MobileEquipment()
                {
                    Id = c.Id,
                    Description = c.Description,
                    SerialNumber = c.SerialNumber,
                    Imei = c.Imei,
                    Address = c.Address
                }
                );

                // Forces the lazy projection here, so mapping errors are thrown inside the try.
                return new List<MobileEquipment>(items).ToList();
            }
            catch (Exception)
            {
                // A bare throw keeps the original stack trace.
                throw;
            }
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
