/*
 * Maps service orders loaded through ServiceOrderProvider into MobileServiceOrder objects for
 * devices, either for all orders or only those returned for one user. Both GetList overloads apply
 * the same field mapping, so a change to one projection has to be repeated in the other to keep
 * the output consistent. Dates go through ToUnix, and lookups such as status, priority and
 * assistance type are reduced to their descriptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Utils;

namespace RalnoRa.DataSync.Syncers
{
    public class MobileServiceOrderSynchronizer : InMemoryOperationProvider
    {
        public void Delete(object entity)
        {
            throw new NotImplementedException();
        }

        public IEnumerable GetList()
        {
            try
            {
                // The List constructor enumerates the Select at once, so any exception raised
                // while mapping an order occurs inside this try and reaches the catch.
                ServiceOrderProvider objServiceOrderProvider = new ServiceOrderProvider();
                // Null handling differs per field. Status and User are dereferenced directly, so
                // an order missing either one throws. A missing Equipment or UserResponsible gives
                // id 0, and a missing Equipment, Priority or AssistanceType gives a null
                // description. Guid is sent in its string form.
                return new List<MobileServiceOrder>(objServiceOrderProvider.GetAll().Select(c =>
                    new MobileServiceOrder()
                    {
                        Guid = c.Guid.ToString(),
                        Number = c.Number,
                        SerieId = c.SerieId,
                        Designation = c.Designation,
                        Status = c.Status.Description,
                        CreationDate = c.CreationDate.ToUnix(c.CreationDate),
                        UserId = c.User.Id,
                        EntityKeyId = c.EntityKeyId,
                        EquipmentId = c.Equipment?.Id ?? 0,
                        EquipmentDescription = c.Equipment?.Description,
                        FormatEquipment = c.FormatEquipment,
                        BackupEquipment = c.BackupEquipment,
                        UserResponsibleId = c.UserResponsible?.Id ?? 0,
                        Priority = c.Priority?.Description,
                        DeliveryForecast = c.DeliveryForecast.ToUnix(c.DeliveryForecast),
                        BreakdownDescription = c.BreakdownDescription,
                        TechnicalReport = c.TechnicalReport,
                        AdditionalObs = c.AdditionalObs,
                        AssistanceType = c.AssistanceType?.Description,
                        Deleted = c.Deleted
                    }
                ))
                .ToList();
            }
            catch (Exception)
            {
                // Rethrows the caught exception unchanged, keeping its original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Uses the same projection as GetList, but the orders come from GetAllForUser with the
        /// given user id. Which orders belong to that user is decided by the provider.
        /// </summary>
        public IEnumerable GetList(int userId)
        {
            try
            {
                ServiceOrderProvider objServiceOrderProvider = new ServiceOrderProvider();
                return new List<MobileServiceOrder>(objServiceOrderProvider.GetAllForUser(userId).Select(c =>
                    new MobileServiceOrder()
                    {
                        Guid = c.Guid.ToString(),
                        Number = c.Number,
                        SerieId = c.SerieId,
                        Designation = c.Designation,
                        Status = c.Status.Description,
                        CreationDate = c.CreationDate.ToUnix(c.CreationDate),
                        UserId = c.User.Id,
                        EntityKeyId =  c.EntityKeyId,
                        EquipmentId = c.Equipment?.Id ?? 0,
                        EquipmentDescription =c.Equipment?.Description,
                        FormatEquipment = c.FormatEquipment,
                        BackupEquipment = c.BackupEquipment,
                        UserResponsibleId = c.UserResponsible?.Id ?? 0,
                        Priority = c.Priority?.Description,
                        DeliveryForecast = c.DeliveryForecast.ToUnix(c.DeliveryForecast),
                        BreakdownDescription = c.BreakdownDescription,
                        TechnicalReport = c.TechnicalReport,
                        AdditionalObs = c.AdditionalObs,
                        AssistanceType = c.AssistanceType?.Description,
                        Deleted = c.Deleted
                    }
                ))
                .ToList();
            }
            catch (Exception)
            {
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
