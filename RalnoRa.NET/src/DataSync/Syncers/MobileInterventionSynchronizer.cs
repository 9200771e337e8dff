/*
 * Builds mobile-facing copies of intervention records for synchronization: each GetList creates a
 * new InterventionProvider, fetches interventions (all of them, or those of one user) and projects
 * every record into a MobileIntervention. Guids become strings, date fields go through the ToUnix
 * extension, and SpentHours is carried over as DiscountTime. The result is built eagerly, so the
 * provider is queried when GetList is called, not when the caller enumerates the list. No state is
 * kept between calls.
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
    public class MobileInterventionSynchronizer : InMemoryOperationProvider
    {
        public void Delete(object entity)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns every intervention yielded by the provider's GetAll, mapped one-to-one into
        /// MobileIntervention objects; an empty source gives an empty list.
        /// </summary>
        public IEnumerable GetList()
        {
            try
            {
                InterventionProvider objInterventionProvider = new InterventionProvider();
                // Any exception from the provider or from the mapping reaches the catch below and
                // is rethrown unchanged.
                return new List<MobileIntervention>(objInterventionProvider.GetAll().Select(c =>
                    new MobileIntervention()
                    {
                        Id = c.Id,
                        Guid = c.Guid.ToString(),
                        ServiceOrderGuid = c.ServiceOrderGuid.ToString(),
                        ServiceOrderNumber = c.ServiceOrderNumber,
                        ServiceOrderSerie = c.ServiceOrderSerie,
                        Urgent = c.Urgent,
                        UserId = c.UserId,
                        EntityKeyId = c.EntityKeyId,
                        EquipmentId = c.EquipmentId,
                        Type = c.Type,
                        Description = c.Description,
                        EstimatedConclusion = c.EstimatedConclusion.ToUnix(c.EstimatedConclusion),
                        OpeningTime = c.OpeningTime.ToUnix(),
                        ClosureTime = c.ClosureTime.ToUnix(),
                        DiscountTime = c.SpentHours,
                        Concluded = c.Concluded,
                        External = c.External,
                        Problem = c.Problem,
                        Status = c.Status
                    }
                ))
                .ToList();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Same projection as the parameterless GetList, but limited to GetAllForUser(userId).
        /// Under C# overload resolution, a call with no argument binds to the parameterless
        /// overload, so this one runs only when a user id is passed explicitly.
        /// </summary>
        public IEnumerable GetList(int userId = 1)
        {
            try
            {
                InterventionProvider objInterventionProvider = new InterventionProvider();
                // In this projection every date field, including OpeningTime and ClosureTime, is
                // passed to ToUnix together with its own value.
                return new List<MobileIntervention>(objInterventionProvider.GetAllForUser(userId).Select(c =>
                    new MobileIntervention()
                    {
                        Id = c.Id,
                        Guid = c.Guid.ToString(),
                        ServiceOrderGuid = c.ServiceOrderGuid.ToString(),
                        ServiceOrderNumber = c.ServiceOrderNumber,
                        ServiceOrderSerie = c.ServiceOrderSerie,
                        Urgent = c.Urgent,
                        UserId = c.UserId,
                        EntityKeyId = c.EntityKeyId,
                        EquipmentId = c.EquipmentId,
                        Type = c.Type,
                        Description = c.Description,
                        EstimatedConclusion = c.EstimatedConclusion.ToUnix(c.EstimatedConclusion),
                        OpeningTime = c.OpeningTime.ToUnix(c.OpeningTime),
                        ClosureTime = c.ClosureTime.ToUnix(c.ClosureTime),
                        DiscountTime = c.SpentHours,
                        Concluded = c.Concluded,
                        External = c.External,
                        Problem = c.Problem,
                        Status = c.Status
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
