/*
 * Part of the static GlobalVars class: it upgrades stored pictures to JPEG and keeps the shared
 * in-memory customer ("entity") caches in step with each other. The entity list, the two
 * key-indexed dictionaries and the global contact list all live in static fields and are read and
 * written directly, with no locking. BuildEntitiesDictionary must run before the contact, address
 * and account loaders, because those attach records only to entities already in
 * GlobalDictionaryEntities. The Add, Update and Delete methods then change the list and both
 * dictionaries together so that lookups by key and by position agree. Most loaders swallow
 * provider errors and fall back to empty lists.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using RalnoRa.Business;
using RalnoRa.Data;
using RalnoRa.Data.Providers;
using RalnoRa.Entities;

namespace RalnoRa.Utils
{
    public static partial class GlobalVars
    {
        /// <summary>
        /// Runs a one-time upgrade that re-encodes every stored picture as an 80-quality JPEG. It
        /// covers entities, employees, items, payment bank details, account categories and the
        /// company logo. It runs only while the stored resource manager version is 0, then saves
        /// version 1 so later calls do nothing. Each picture is handled in its own try/catch, so
        /// one unreadable or unconvertible image is logged and skipped while the rest carry on.
        /// </summary>
        public static void ConvertBitmapsToJpgStreams()
        {
            // SQLite databases are never converted; the method returns before reading any
            // configuration.
            if (IniFile.DbType == (int)IniFile.DatabaseType.SQLite)
                return;
            // One args object is reused for both splash messages, the start one and the
            // "Completed" one.
            var args = new IncrementSplashArgs();
            var prov = new ConfigProvider();
            try
            {
                // Fills GlobalResourceManagerConfiguration from storage only if a saved copy
                // exists. Any error is swallowed, leaving the in-memory values, so the version
                // test below then decides on those.
                if (prov.ConfigExists(GlobalResourceManagerConfiguration))
                    prov.Get(GlobalResourceManagerConfiguration);
            }
            catch 
            {
            }
            // Version 0 means not yet converted. If GlobalListEntity is null the whole conversion,
            // including the version bump at the end, is skipped and will be tried again on the
            // next call.
            if (GlobalResourceManagerConfiguration.ResourceManagerVersion == 0 && GlobalListEntity != null) //here we need to convert
            {
                // Raised through OnIncrementedSplash with a null sender so a splash screen can
                // show progress.
                args.Message = "Converting pictures to new system...";
                OnIncrementedSplash(null, args);
                // Each entity may own a full picture and a thumbnail, and each is converted
                // independently by the same steps.
                foreach (var c in GlobalListEntity)
                {
                    // Guid.Empty means no picture is stored, so there is nothing to load.
                    if (c.PictureId != System.Guid.Empty)
                    {
                        try
                        {
                            // Loads the stored resource as a Bitmap; the save below then
                            // overwrites it under the same Id with JPEG bytes.
                            var man = new DatabaseResourceManager();
                            var bmp = man.Get<System.Drawing.Bitmap>(c.PictureId);
                            byte[] file;

                            var stream = new MemoryStream();
                            // A single encoder parameter sets JPEG quality to 80 on the 0 to 100
                            // scale GDI+ uses.
                            var jpgEncoder = new EncoderParameters(1);
                            jpgEncoder.Param[0] = new EncoderParameter(Encoder.Quality, (long)80);
                            // Searches the installed GDI+ encoders for the one whose MIME type is
                            // image/jpeg; i is left at its index when the loop breaks.
                            var bitEncoder = ImageCodecInfo.GetImageEncoders();
                            int i = 0;
                            for (i = 0; i < bitEncoder.Length; i++)
                            {
                                if (bitEncoder[i].MimeType == "image/jpeg")
                                    break; 
                            }

                            // Encodes the bitmap into the in-memory stream using the encoder found
                            // above.
                            bmp.Save(stream, bitEncoder[i], jpgEncoder);

                            // ToArray copies the whole stream content regardless of the current
                            // position, so no rewind is needed.
                            file = stream.ToArray();

                            var res = new RalnoRa.Entities.Resource<byte[]>();
                            res.Id = c.PictureId;
                            res.Content = file;
                            // This block only runs when the version is 0, so this evaluates to 0 +
                            // 1 = 1, the same value written to configuration at the end.
                            res.ManagerVersion = GlobalResourceManagerConfiguration.ResourceManagerVersion + 1; //so it is saved directly as version 2

                            var dbMan = new DatabaseResourceManager();
                            // Saves under the picture's existing Id, so records that refer to that
                            // Id now point at the JPEG content.
                            dbMan.Save(res, false);
                        }
                        catch (System.Exception x)
                        {
                            // Logs the failure and moves on. The picture keeps its old content,
                            // but it will not be retried, because the version is still raised to 1
                            // below.
                            Log.Write(x);
                        }
                    }

                    // Thumbnails go through the same re-encoding at the same quality; they are not
                    // resized here.
                    if (c.ThumbId != System.Guid.Empty)
                    {
                        try
                        {
                            var man = new DatabaseResourceManager();
                            var bmp = man.Get<System.Drawing.Bitmap>(c.ThumbId);
                            byte[] file;

                            var stream = new MemoryStream();
                            var jpgEncoder = new EncoderParameters(1);
                            jpgEncoder.Param[0] = new EncoderParameter(Encoder.Quality, (long)80);
                            var bitEncoder = ImageCodecInfo.GetImageEncoders();
                            int i = 0;
                            for (i = 0; i < bitEncoder.Length; i++)
                            {
                                if (bitEncoder[i].MimeType == "image/jpeg")
                                    break;
                            }

                            bmp.Save(stream, bitEncoder[i], jpgEncoder);

                            file = stream.ToArray();

                            var res = new RalnoRa.Entities.Resource<byte[]>();
                            res.Id = c.ThumbId;
                            res.Content = file;
                            res.ManagerVersion = GlobalResourceManagerConfiguration.ResourceManagerVersion + 1; //so it is saved directly as version 2

                            var dbMan = new DatabaseResourceManager();
                            dbMan.Save(res, false);
                        }
                        catch (System.Exception x)
                        {
                            Log.Write(x);
                        }
                    }
                }

                // Employees are converted the same way, picture first and then thumbnail. Unlike
                // GlobalListEntity, this list is not checked for null before the loop.
                foreach (var employee in GlobalListEmployee)
                {
                    if (employee.PictureId != System.Guid.Empty)
                    {
                        try
                        {
                            var man = new DatabaseResourceManager();
                            var bmp = man.Get<System.Drawing.Bitmap>(employee.PictureId);
                            byte[] file;

                            var stream = new MemoryStream();
                            var jpgEncoder = new EncoderParameters(1);
                            jpgEncoder.Param[0] = new EncoderParameter(Encoder.Quality, (long)80);
                            var bitEncoder = ImageCodecInfo.GetImageEncoders();
                            int i = 0;
                            for (i = 0; i < bitEncoder.Length; i++)
                            {
                                if (bitEncoder[i].MimeType == "image/jpeg")
                                    break;
                            }

                            bmp.Save(stream, bitEncoder[i], jpgEncoder);

                            file = stream.ToArray();

                            var res = new RalnoRa.Entities.Resource<byte[]>();
                            res.Id = employee.PictureId;
                            res.Content = file;
                            res.ManagerVersion = GlobalResourceManagerConfiguration.ResourceManagerVersion + 1; //so it is saved directly as version 2

                            var dbMan = new DatabaseResourceManager();
                            dbMan.Save(res, false);
                        }
                        catch (System.Exception x)
                        {
                            Log.Write(x);
                        }
                    }
                    if (employee.ThumbId != System.Guid.Empty)
                    {
                        try
                        {
                            var man = new DatabaseResourceManager();
                            var bmp = man.Get<System.Drawing.Bitmap>(employee.ThumbId);
                            byte[] file;

                            var stream = new MemoryStream();
                            var jpgEncoder = new EncoderParameters(1);
                            jpgEncoder.Param[0] = new EncoderParameter(Encoder.Quality, (long)80);
                            var bitEncoder = ImageCodecInfo.GetImageEncoders();
                            int i = 0;
                            for (i = 0; i < bitEncoder.Length; i++)
                            {
                                if (bitEncoder[i].MimeType == "image/jpeg")
                                    break;
                            }

                            bmp.Save(stream, bitEncoder[i], jpgEncoder);

                            file = stream.ToArray();

                            var res = new RalnoRa.Entities.Resource<byte[]>();
                            res.Id = employee.ThumbId;
                            res.Content = file;
                            res.ManagerVersion = GlobalResourceManagerConfiguration.ResourceManagerVersion + 1; //so it is saved directly as version 2

                            var dbMan = new DatabaseResourceManager();
                            dbMan.Save(res, false);
                        }
                        catch (System.Exception x)
                        {
                            Log.Write(x);
                        }
                    }
                }

                // Items in GlobalListItemBE get the same picture and thumbnail conversion.
                foreach (var item in GlobalListItemBE)
                {
                    if (item.PictureId != System.Guid.Empty)
                    {
                        try
                        {
                            var man = new DatabaseResourceManager();
                            var bmp = man.Get<System.Drawing.Bitmap>(item.PictureId);
                            byte[] file;

                            var stream = new MemoryStream();
                            var jpgEncoder = new EncoderParameters(1);
                            jpgEncoder.Param[0] = new EncoderParameter(Encoder.Quality, (long)80);
                            var bitEncoder = ImageCodecInfo.GetImageEncoders();
                            int i = 0;
                            for (i = 0; i < bitEncoder.Length; i++)
                            {
                                if (bitEncoder[i].MimeType == "image/jpeg")
                                    break;
                            }

                            bmp.Save(stream, bitEncoder[i], jpgEncoder);

                            file = stream.ToArray();

                            var res = new RalnoRa.Entities.Resource<byte[]>();
                            res.Id = item.PictureId;
                            res.Content = file;
                            res.ManagerVersion = GlobalResourceManagerConfiguration.ResourceManagerVersion + 1; //so it is saved directly as version 2

                            var dbMan = new DatabaseResourceManager();
                            dbMan.Save(res, false);
                        }
                        catch (System.Exception x)
                        {
                            Log.Write(x);
                        }
                    }
                    if (item.ThumbId != System.Guid.Empty)
                    {
                        try
                        {
                            var man = new DatabaseResourceManager();
                            var bmp = man.Get<System.Drawing.Bitmap>(item.ThumbId);
                            byte[] file;

                            var stream = new MemoryStream();
                            var jpgEncoder = new EncoderParameters(1);
                            jpgEncoder.Param[0] = new EncoderParameter(Encoder.Quality, (long)80);
                            var bitEncoder = ImageCodecInfo.GetImageEncoders();
                            int i = 0;
                            for (i = 0; i < bitEncoder.Length; i++)
                            {
                                if (bitEncoder[i].MimeType == "image/jpeg")
                                    break;
                            }

                            bmp.Save(stream, bitEncoder[i], jpgEncoder);

                            file = stream.ToArray();

                            var res = new RalnoRa.Entities.Resource<byte[]>();
                            res.Id = item.ThumbId;
                            res.Content = file;
                            res.ManagerVersion = GlobalResourceManagerConfiguration.ResourceManagerVersion + 1; //so it is saved directly as version 2

                            var dbMan = new DatabaseResourceManager();
                            dbMan.Save(res, false);
                        }
                        catch (System.Exception x)
                        {
                            Log.Write(x);
                        }
                    }
                }

                // Bank details are read straight from the database here rather than from a cached
                // global list. Each has at most one image, under ImageGuid.
                var prov2 = new PaymentBankDetailsProvider();
                var banks = prov2.PaymentBankDetailSelectAll();
                foreach (var bank in banks)
                {
                    if (bank.ImageGuid != System.Guid.Empty)
                    {
                        try
                        {
                            var man = new DatabaseResourceManager();
                            var bmp = man.Get<System.Drawing.Bitmap>(bank.ImageGuid);
                            byte[] file;

                            var stream = new MemoryStream();
                            var jpgEncoder = new EncoderParameters(1);
                            jpgEncoder.Param[0] = new EncoderParameter(Encoder.Quality, (long)80);
                            var bitEncoder = ImageCodecInfo.GetImageEncoders();
                            int i = 0;
                            for (i = 0; i < bitEncoder.Length; i++)
                            {
                                if (bitEncoder[i].MimeType == "image/jpeg")
                                    break;
                            }

                            bmp.Save(stream, bitEncoder[i], jpgEncoder);

                            file = stream.ToArray();

                            var res = new RalnoRa.Entities.Resource<byte[]>();
                            res.Id = bank.ImageGuid;
                            res.Content = file;
                            res.ManagerVersion = GlobalResourceManagerConfiguration.ResourceManagerVersion + 1; //so it is saved directly as version 2

                            var dbMan = new DatabaseResourceManager();
                            dbMan.Save(res, false);
                        }
                        catch (System.Exception x)
                        {
                            Log.Write(x);
                        }
                    }
                }

                // Account categories carry both a picture and a thumbnail, converted like the
                // entities.
                foreach (var cat in GlobalListAccountCategories)
                {
                    if (cat.PictureId != System.Guid.Empty)
                    {
                        try
                        {
                            var man = new DatabaseResourceManager();
                            var bmp = man.Get<System.Drawing.Bitmap>(cat.PictureId);
                            byte[] file;

                            var stream = new MemoryStream();
                            var jpgEncoder = new EncoderParameters(1);
                            jpgEncoder.Param[0] = new EncoderParameter(Encoder.Quality, (long)80);
                            var bitEncoder = ImageCodecInfo.GetImageEncoders();
                            int i = 0;
                            for (i = 0; i < bitEncoder.Length; i++)
                            {
                                if (bitEncoder[i].MimeType == "image/jpeg")
                                    break;
                            }

                            bmp.Save(stream, bitEncoder[i], jpgEncoder);

                            file = stream.ToArray();

                            var res = new RalnoRa.Entities.Resource<byte[]>();
                            res.Id = cat.PictureId;
                            res.Content = file;
                            res.ManagerVersion = GlobalResourceManagerConfiguration.ResourceManagerVersion + 1; //so it is saved directly as version 2

                            var dbMan = new DatabaseResourceManager();
                            dbMan.Save(res, false);
                        }
                        catch (System.Exception x)
                        {
                            Log.Write(x);
                        }
                    }
                    if (cat.ThumbId != System.Guid.Empty)
                    {
                        try
                        {
                            var man = new DatabaseResourceManager();
                            var bmp = man.Get<System.Drawing.Bitmap>(cat.ThumbId);
                            byte[] file;

                            var stream = new MemoryStream();
                            var jpgEncoder = new EncoderParameters(1);
                            jpgEncoder.Param[0] = new EncoderParameter(Encoder.Quality, (long)80);
                            var bitEncoder = ImageCodecInfo.GetImageEncoders();
                            int i = 0;
                            for (i = 0; i < bitEncoder.Length; i++)
                            {
                                if (bitEncoder[i].MimeType == "image/jpeg")
                                    break;
                            }

                            bmp.Save(stream, bitEncoder[i], jpgEncoder);

                            file = stream.ToArray();

                            var res = new RalnoRa.Entities.Resource<byte[]>();
                            res.Id = cat.ThumbId;
                            res.Content = file;
                            res.ManagerVersion = GlobalResourceManagerConfiguration.ResourceManagerVersion + 1; //so it is saved directly as version 2

                            var dbMan = new DatabaseResourceManager();
                            dbMan.Save(res, false);
                        }
                        catch (System.Exception x)
                        {
                            Log.Write(x);
                        }
                    }
                }

                // The company logo is read through the same ConfigProvider. A read failure leaves
                // LogoId at its default, so the logo step below is skipped.
                var compInfo = new CompanyInfo();
                try
                {
                    prov.Get(compInfo);
                }
                catch 
                {
                }
                // A single logo, so no loop; the same encode-and-save steps as above.
                if (compInfo.LogoId != System.Guid.Empty)
                {
                    try
                    {
                        var man = new DatabaseResourceManager();
                        var bmp = man.Get<System.Drawing.Bitmap>(compInfo.LogoId);
                        byte[] file;

                        var stream = new MemoryStream();
                        var jpgEncoder = new EncoderParameters(1);
                        jpgEncoder.Param[0] = new EncoderParameter(Encoder.Quality, (long)80);
                        var bitEncoder = ImageCodecInfo.GetImageEncoders();
                        int i = 0;
                        for (i = 0; i < bitEncoder.Length; i++)
                        {
                            if (bitEncoder[i].MimeType == "image/jpeg")
                                break;
                        }

                        bmp.Save(stream, bitEncoder[i], jpgEncoder);

                        file = stream.ToArray();

                        var res = new RalnoRa.Entities.Resource<byte[]>();
                        res.Id = compInfo.LogoId;
                        res.Content = file;
                        res.ManagerVersion = GlobalResourceManagerConfiguration.ResourceManagerVersion + 1; //so it is saved directly as version 2

                        var dbMan = new DatabaseResourceManager();
                        dbMan.Save(res, false);
                    }
                    catch (System.Exception x)
                    {
                        Log.Write(x);
                    }
                }

                // Set after every image has been tried, even when some failed, which marks the
                // conversion as finished for good.
                GlobalResourceManagerConfiguration.ResourceManagerVersion = 1; //converting done

                // Persists the new version. Without this save the whole conversion would run again
                // at the next start.
                prov.Save(GlobalResourceManagerConfiguration); //we need to save it

                //that's it, the pictures are now saved as jpegs..

                args.Message = "Converting pictures to new system...Completed";
                // Sends the completion message through the same args object.
                OnIncrementedSplash(null, args);
            }
        }

        /// <summary>
        /// Loads every contact into GlobalListAllEntityContacts and appends each one to the
        /// ContactList of its owning entity. It must run after BuildEntitiesDictionary and should
        /// run only once per load, since calling it twice would add each contact to ContactList
        /// again.
        /// </summary>
        public static void LoadListCustomerContacts()
        {
            var prov = new EntityContactsProvider();
            try
            {
                // On any provider error the global list becomes empty rather than null, so later
                // loops over it still work.
                GlobalListAllEntityContacts = prov.GetAll();
            }
            catch
            {
                GlobalListAllEntityContacts = new List<EntityContactsBE>();
            }
            // Contacts whose EntityKeyId matches no loaded entity stay in the global list but are
            // attached to nothing.
            foreach (var c in GlobalListAllEntityContacts)
            {
                Entity cust;
                // The dictionary ignores case, so a contact with key "ab1" attaches to the entity
                // keyed "AB1".
                if (GlobalDictionaryEntities.TryGetValue(c.EntityKeyId, out cust))
                {
                    cust.ContactList.Add(c);
                }
            }
        }

        /// <summary>
        /// Loads all addresses into GlobalListAllEntityAddresses and appends each to its entity's
        /// AddressList, matching case-insensitively on EntityKeyId. The same order rules apply as
        /// for contacts.
        /// </summary>
        public static void LoadListCustomerAddresses()
        {
            var prov = new EntityAddressProvider();
            try
            {
                GlobalListAllEntityAddresses = prov.GetAll();
            }
            catch
            {
                GlobalListAllEntityAddresses = new List<EntityAddress>();
            }
            // Each address is attached in its own try/catch, so a failure on one, such as a null
            // EntityKeyId making ContainsKey throw, skips just that address.
            foreach (var a in GlobalListAllEntityAddresses)
            {
                try
                {
                    // Addresses for unknown keys are ignored here but remain in the global list.
                    if (GlobalDictionaryEntities.ContainsKey(a.EntityKeyId))
                    {
                        GlobalDictionaryEntities[a.EntityKeyId].AddressList.Add(a);
                    }
                }
                catch 
                {
                }
            }
        }

        /// <summary>
        /// Loads bank accounts and attaches them to their entities. Unlike contacts and addresses,
        /// the full list is kept only in a local variable, so accounts not attached here are not
        /// held anywhere in memory afterwards.
        /// </summary>
        public static void LoadListCustomerAccounts()
        {
            var prov = new BankAccountProvider();
            List<BankAccount> accounts;
            try
            {
                accounts = prov.GetAll();
            }
            catch
            {
                // A provider failure gives an empty list, which leaves every AccountList
                // unchanged.
                accounts = new List<BankAccount>();
            }

            foreach (var a in accounts)
            {
                try
                {
                    // Both conditions must hold: the owner must be a loaded entity and the account
                    // type must be Entity. Accounts of other types are skipped even when the key
                    // matches.
                    if (GlobalDictionaryEntities.ContainsKey(a.EntityKeyId))
                    {
                        if (a.BankAccountType == BankAccountType.Entity)
                            GlobalDictionaryEntities[a.EntityKeyId].AccountList.Add(a);
                    }
                }
                catch 
                {
                }
            }
        }

        /// <summary>
        /// Rebuilds both key-indexed dictionaries from GlobalListEntity and then lets the
        /// extendable-object provider fill the extra data for every entity. It replaces the
        /// dictionary instances, so any reference to the old ones held elsewhere goes stale.
        /// </summary>
        private static void BuildEntitiesDictionary()
        {
            // Both dictionaries compare keys with the invariant culture ignoring case, so "abc"
            // and "ABC" are the same key.
            GlobalDictionaryEntities = new Dictionary<string, Entity>(StringComparer.InvariantCultureIgnoreCase);
            GlobalDictionaryEntitiesId = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);

            for (int i = 0; i < GlobalListEntity.Count; i++)
            {
                try
                {
                    var entity = GlobalListEntity[i];
                    // If a key is already present, or is null, Add throws, the catch skips this
                    // entity, and the first entity with that key wins. The name map therefore
                    // matches the entity map for every key that was added.
                    GlobalDictionaryEntities.Add(entity.KeyId, entity);
                    GlobalDictionaryEntitiesId.Add(entity.KeyId, entity.Name);
                }
                catch 
                {
                }
            }

            // Runs after the dictionaries are complete, so it sees every entity that was added.
            var prov = new ExtendableObjectDataProvider<Entity>();
            prov.FillAll(GlobalDictionaryEntities);
        }

        /// <summary>
        /// Registers a new entity in the list and both dictionaries. Its KeyId must not already be
        /// present, ignoring case: otherwise Add throws after the entity is already in
        /// GlobalListEntity.
        /// </summary>
        public static void AddEntityToMemory(Entity entity)
        {
            // The list is updated first, before the dictionary checks that can throw.
            GlobalListEntity.Add(entity);
            GlobalDictionaryEntities.Add(entity.KeyId, entity);
            GlobalDictionaryEntitiesId.Add(entity.KeyId, entity.Name);
        }

        /// <summary>
        /// Replaces a customer in the caches. When doNotSet is given it holds the customer's
        /// previous key, and everything stored under it is moved to customer.KeyId. Example:
        /// doNotSet "100" and a new KeyId "200" replace the list entry found under "100", remove
        /// "100" from both dictionaries, add "200", and repoint the customer's contacts to "200".
        /// </summary>
        public static void UpdateCustomerInMemory(Entity customer, string doNotSet = null)
        {
            // Key-change path. The else branch below handles an update where the key stays the
            // same.
            if (doNotSet != null)
            {
                // The list search uses ordinal string equality, while the dictionaries below
                // ignore case.
                var i = GlobalListEntity.FindIndex(x => x.KeyId == doNotSet);
                if (i != -1)
                {
                    GlobalListEntity[i] = customer;
                }
                // The old key is removed first, so a new key that differs only in case is then
                // found missing and added fresh.
                GlobalDictionaryEntities.Remove(doNotSet);
                if (GlobalDictionaryEntities.ContainsKey(customer.KeyId))
                {
                    GlobalDictionaryEntities[customer.KeyId] = customer;
                }
                else
                {
                    GlobalDictionaryEntities.Add(customer.KeyId, customer);
                }

                // The name map is moved the same way, so the customer appears once under the new
                // key with its current name.
                GlobalDictionaryEntitiesId.Remove(doNotSet);
                if (GlobalDictionaryEntitiesId.ContainsKey(customer.KeyId))
                {
                    GlobalDictionaryEntitiesId[customer.KeyId] = customer.Name;
                }
                else
                {
                    GlobalDictionaryEntitiesId.Add(customer.KeyId, customer.Name);
                }

                // Stamps the new key on each of the customer's contacts, then on the matching
                // entries (by Id) in the global contact list.
                for (int j = 0; j < customer.ContactList.Count; j++)
                {
                    var c = customer.ContactList[j];
                    c.EntityKeyId = customer.KeyId;
                    // A linear scan of all contacts for each of the customer's contacts: for c
                    // customer contacts and n global contacts this is c times n comparisons.
                    for (int ii = 0; ii < GlobalListAllEntityContacts.Count; ii++)
                    {
                        var c2 = GlobalListAllEntityContacts[ii];
                        if (c2.Id == c.Id)
                            c2.EntityKeyId = c.EntityKeyId; //so we don't need to re-read all contacts from the database
                    }
                }

                // Only when keys are to be sorted as numbers is the name map rebuilt in numeric
                // key order, so "2" comes before "10".
                if (GlobalXConfigBE.SortConfiguration.SortCustomerKeyIdAsNumber)
                {
                    //re-sort the Dictionary
                    var newDic = new Dictionary<string, string>();
                    try
                    {
                        // If any key is not a valid Int32, for example "A12", Convert throws, the
                        // catch keeps the map unsorted, and the copy below still runs.
                        GlobalDictionaryEntitiesId = GlobalDictionaryEntitiesId.OrderBy(x => Convert.ToInt32(x.Key)).ToDictionary(keyItem => keyItem.Key, valueItem => valueItem.Value);
                    }
                    catch 
                    {
                    }
                    // Copies the entries in their current order into newDic. newDic is created
                    // without a comparer, so this map compares keys case-sensitively from here on.
                    foreach (var c in GlobalDictionaryEntitiesId)
                    {
                        newDic.Add(c.Key, c.Value);
                    }
                    GlobalDictionaryEntitiesId = newDic;
                }
            }
            else
            {
                // Same-key update: the list entry is found by KeyId and replaced in place. If it
                // is not found, the list is left unchanged.
                var i = GlobalListEntity.FindIndex(x => x.KeyId == customer.KeyId);
                if (i != -1)
                {
                    GlobalListEntity[i] = customer;
                }
                // The indexer adds or overwrites, so this works whether or not the key is already
                // cached.
                GlobalDictionaryEntities[customer.KeyId] = customer;
                GlobalDictionaryEntitiesId[customer.KeyId] = customer.Name;

            }
        }

        /// <summary>
        /// Removes a customer from the list and both dictionaries. Deleting a customer that is not
        /// cached does nothing and does not throw.
        /// </summary>
        public static void DeleteCustomerInMemory(Entity customer)
        {
            // The list is matched by Id while the dictionaries below are matched by KeyId.
            var i = GlobalListEntity.FindIndex(x => x.Id == customer.Id);
            if (i != -1)
                GlobalListEntity.RemoveAt(i);
            // Dictionary.Remove on a missing key just returns false, so a partial cache state is
            // tolerated.
            GlobalDictionaryEntities.Remove(customer.KeyId);
            GlobalDictionaryEntitiesId.Remove(customer.KeyId);
        }

        /// <summary>
        /// Loads all item groups, fills their extendable-object data and then reloads favorite
        /// items.
        /// </summary>
        public static void LoadListItemGroups()
        {
            var prov = new ItemGroupProvider();
            // This load is not wrapped in try/catch, so a provider failure propagates to the
            // caller and the two following steps are skipped.
            GlobalListItemGroups = prov.GetAll();
            var prov2 = new ExtendableObjectDataProvider<ItemGroupBE>();
            prov2.FillAll(GlobalListItemGroups);
            // Called only after the groups have been loaded and filled.
            LoadFavoriteItems();
        }
    }
}
