/*
 * Moves a database onto an IVA tax setup for country 244 and switches every item to a chosen tax
 * regime. Execute does this inside one transaction on the shared _currentDb. It saves new document
 * series, repoints default-series references, seeds the NS, RT and RG regions with their tax
 * codes, taxes and groups, then updates items, prices and the global configuration. The private
 * helpers compute next free ids or look up region, tax code and rate on that same _currentDb.
 * CreateSimplifiedTaxRegime_v2 seeds the separate RS region, and MigrationNeeded reports whether
 * the IVA tax type is absent.
 */
using System;
using System.Data;
using System.Data.Common;

using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data.Providers
{
    public class UpdateAODataProvider
    {
        /// <summary>
        /// Database handle shared by every query in this class and handed to the series and config
        /// providers, so their writes go through the same transaction that Execute starts.
        /// </summary>
        private DbUniversal _currentDb;

        /// <summary>
        /// Uses the process-wide current database.
        /// </summary>
        public UpdateAODataProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        /// <summary>
        /// Runs against a caller-supplied database instead of the global one.
        /// </summary>
        public UpdateAODataProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// Returns one above the highest tax id. Execute calls it separately for each tax insert,
        /// after the previous insert has run, so consecutive taxes get consecutive ids.
        /// </summary>
        private int GetNextFreeTaxId()
        {
            return Convert.ToInt32(_currentDb.ExecuteScalarCommand("select max(ifnull(id, 0)) + 1 from xconfigtaxes;"));
        }

        /// <summary>
        /// Returns the highest id whose description matches the LIKE pattern, or the next free id
        /// when none matches. Example: with rows 1 'Normal' and 2 'Outro', "Normal" gives 1 and
        /// "Isento" gives 3. On an empty table the ifnull in the fallback gives 1. Nothing is
        /// inserted here.
        /// </summary>
        private int GetNextFreeTaxCodeId(string description)
        {
            int taxCodeId = Convert.ToInt32(_currentDb.ExecuteScalarCommand("select ifnull(max(ifnull(id, 0)),0) from xconfigtaxescodes where description like @p_description;",
                _currentDb.CreateParameter("@p_description", description)));

            if (taxCodeId == 0)
            {
                return Convert.ToInt32(_currentDb.ExecuteScalarCommand("select ifnull(max(id), 0) + 1 from xconfigtaxescodes;"));
            }
            return taxCodeId;
        }

        /// <summary>
        /// Same lookup as GetNextFreeTaxCodeId, but when no row matches it inserts a new code at
        /// max(id)+1 with this description and returns that id.
        /// </summary>
        private int GetOrCreateTaxCodeId(string description)
        {
            int taxCodeId = Convert.ToInt32(_currentDb.ExecuteScalarCommand("select ifnull(max(ifnull(id, 0)),0) from xconfigtaxescodes where description like @p_description;",
                _currentDb.CreateParameter("@p_description", description)));

            if (taxCodeId == 0)
            {
                string query = @"INSERT INTO xconfigtaxescodes(id, description) values(@p_taxCodeId1, @p_taxCodeDescription);";

                taxCodeId = Convert.ToInt32(_currentDb.ExecuteScalarCommand("select ifnull(max(id), 0) + 1 from xconfigtaxescodes;"));

                _currentDb.ExecuteCommand(query
                    , _currentDb.CreateParameter("@p_taxCodeId1", taxCodeId)
                    , _currentDb.CreateParameter("@p_taxCodeDescription", description));
            }

            return taxCodeId;
        }

        /// <summary>
        /// Next region id is one above the current highest. The regions inserted after it take this
        /// value and the following ones.
        /// </summary>
        private int GetNextFreeTaxRegion()
        {
            return Convert.ToInt32(_currentDb.ExecuteScalarCommand("select max(ifnull(id, 0)) + 1 from xconfigregions;"));
        }

        /// <summary>
        /// Finds the tax code id linked through an IVA tax group to a tax with this type, code and
        /// rate in the given region. The ifnull maps a group whose code row is missing to 0, and
        /// Execute treats 0 as failure.
        /// </summary>
        private int GetTaxCodeId(string taxType, string taxCode, decimal tax, int regionId)
        {
            string query = @"SELECT 
                           ifnull(xconfigtaxescodes.Id, 0) as Id
                        FROM
                            XConfigTaxes
                                LEFT JOIN
                            XConfigTaxesGroups ON XConfigTaxes.Id = XConfigTaxesGroups.TaxId
                            left join xconfigtaxescodes 
                            on xconfigtaxescodes.Id = XConfigTaxesGroups.TaxCodeId
                        WHERE
                        XConfigTaxesGroups.TaxTypeKeyId = 'IVA' and XConfigTaxesGroups.RegionId = @p_regionId and
                            XConfigTaxes.TaxType = @p_taxType and XConfigTaxes.TaxCode = @p_taxCode and XConfigTaxes.Tax = @p_tax;";

            return Convert.ToInt32(_currentDb.ExecuteScalarCommand(query
                , _currentDb.CreateParameter("@p_taxType", taxType)
                , _currentDb.CreateParameter("@p_taxCode", taxCode)
                , _currentDb.CreateParameter("@p_tax", tax)
                , _currentDb.CreateParameter("@p_regionId", regionId)));
        }

        /// <summary>
        /// Looks up the first region with the given key in the given country. Execute uses it to
        /// turn a regime key such as "RG" into a region id.
        /// </summary>
        private int GetCorrectTaxRegionId(string countryCode, string keyid)
        {
            string query = @"select ifnull(id,1) as Id from xconfigregions where keyid = @p_keyId and countryId = @p_countryCode limit 1;";

            return Convert.ToInt32(_currentDb.ExecuteScalarCommand(query,
                   _currentDb.CreateParameter("@p_keyId", keyid),
                   _currentDb.CreateParameter("@p_countryCode", countryCode)));
        }

        /// <summary>
        /// Reads the rate of the tax that the IVA group for this region and tax code points at.
        /// Execute divides or multiplies item prices by it.
        /// </summary>
        private decimal GetCorrectTaxValue(int region, int taxcode)
        {
            string query = @"SELECT 
                            xconfigtaxes.tax
                        FROM
                            xconfigtaxesgroups
                                LEFT JOIN
                            xconfigtaxes ON xconfigtaxesgroups.taxid = xconfigtaxes.id
                        WHERE
                            xconfigtaxesgroups.taxtypekeyid = 'IVA'
                                AND xconfigtaxesgroups.regionid = @p_regionId
                                AND xconfigtaxesgroups.taxcodeid = @p_taxCode;";

            return Convert.ToDecimal(_currentDb.ExecuteScalarCommand(query, 
                _currentDb.CreateParameter("@p_regionId", region),
                _currentDb.CreateParameter("@p_taxCode", taxcode)));
        }

        /// <summary>
        /// Runs the whole migration in one transaction and returns true after commit. Any exception
        /// rolls everything back and is rethrown, so this method never returns false.
        /// </summary>
        public bool Execute(UpdateAOData updateAOData)
        {
            _currentDb.StartTransaction();

            try
            {
                // gravar series 
                DocumentSeriesProvider seriesProvider = new DocumentSeriesProvider(_currentDb);
                // Each pair in Series holds the save argument in Item1 and the series in Item2. A
                // series without a positive id aborts the migration before anything else is
                // written.
                foreach (var ee in updateAOData.Series)
                {
                    if (ee.Item2.Id <= 0) {
                        throw new Exception("New Serie Id cannot be null!");
                    }
                    seriesProvider.Save(ee.Item2, ee.Item1);
                }

                //gravar referência de series antiga para a actual, a users e docpool 
                string query = string.Empty;
                // Builds one batched command for all series matches. Each match uses two parameter
                // slots, and the parameter names carry the slot index. Example: two matches give
                // an array of 4 holding @p_serie0, @p_oldserieid0, @p_serie2 and @p_oldserieid2.
                var parameter = new DbParameter[updateAOData.SeriesMatch.Count*2];

                int index = 0;
                foreach (var ee in updateAOData.SeriesMatch)
                {
                    parameter[index] = _currentDb.CreateParameter("@p_serie" + index, ee.Value);
                    parameter[index + 1] = _currentDb.CreateParameter("@p_oldserieid" + index, ee.Key);

                    // Every old series id (the key) is replaced by its new id (the value) in
                    // terminals, users and sale zone area objects.
                    query += string.Format("update xconfigterminals set defaultserieid = @p_serie{0} where defaultserieid = @p_oldserieid{0};", index);
                    query += string.Format("update users set defaultserieid = @p_serie{0} where defaultserieid = @p_oldserieid{0};", index);
                    query += string.Format("update xconfigsalezonesareaobjects set defaultserieid = @p_serie{0} where defaultserieid = @p_oldserieid{0};", index );

                    index += 2;
                }
                _currentDb.ExecuteCommand(query, parameter);

                //taxes and regions ids
                int normalTaxCodeId = GetNextFreeTaxCodeId("Normal");
                // Both codes may fall back to the same next free id when neither description
                // exists. Example: with max id 2, both become 3, and the exempt code is bumped to
                // 4 so the two stay distinct.
                int exemptTaxCodeId = GetNextFreeTaxCodeId("Isento");
                if (exemptTaxCodeId == normalTaxCodeId)
                {
                    exemptTaxCodeId++;
                }

                // The three regions take nregion, nregion+1 and nregion+2, in the order NS, RT,
                // RG. The tax groups below rely on that mapping.
                int nregion = GetNextFreeTaxRegion();

                // INSERT IGNORE skips a region whose id already exists instead of failing. The
                // SQLite branch below uses SQLite's INSERT OR IGNORE spelling of the same thing.
                query = @"
                                    INSERT IGNORE INTO xconfigregions (Id,KeyId,CountryId,Description) VALUES (@p_regionId0,'NS',244,'Não sujeito');
                                    INSERT IGNORE INTO xconfigregions (Id,KeyId,CountryId,Description) VALUES (@p_regionId1,'RT',244,'Regime Transitório');
                                    INSERT IGNORE INTO xconfigregions (Id,KeyId,CountryId,Description) VALUES (@p_regionId2,'RG',244,'Regime Geral');";

                if (IniFile.DbType == (int)IniFile.DatabaseType.SQLite)
                {
                    query = @"
                                    INSERT OR IGNORE INTO xconfigregions (Id,KeyId,CountryId,Description) VALUES (@p_regionId0,'NS',244,'Não sujeito');
                                    INSERT OR IGNORE INTO xconfigregions (Id,KeyId,CountryId,Description) VALUES (@p_regionId1,'RT',244,'Regime Transitório');
                                    INSERT OR IGNORE INTO xconfigregions (Id,KeyId,CountryId,Description) VALUES (@p_regionId2,'RG',244,'Regime Geral');";
                }

                _currentDb.ExecuteCommand(query,
                        _currentDb.CreateParameter("@p_regionId0", nregion),
                        _currentDb.CreateParameter("@p_regionId1", nregion + 1),
                        _currentDb.CreateParameter("@p_regionId2", nregion + 2));

                // One template adds a tax code, the IVA tax type, a tax and a group. The group
                // insert selects from xconfigtaxes filtered on the tax's code, type, rate and
                // exemption key, so a group row is written only when a matching tax row exists.
                query = @"INSERT IGNORE INTO xconfigtaxescodes(id, description) values(@p_taxCodeId1, @p_taxCodeDescription);
                                    INSERT IGNORE INTO XConfigTaxesTypes(KeyId, Description) values ('IVA','Imposto Valor Acrescentado');                                    
                                    INSERT IGNORE INTO XConfigTaxes (Id, Description, Tax, DocumentDescription, TaxCode, TaxType, ExemptionKeyId)
                                    VALUES (@p_taxId1, @p_taxDescription, @p_tax, @p_taxExemptionDescription, @p_taxCode, @p_taxType, @p_taxExemptionKeyId);                                    
                                    INSERT IGNORE INTO xconfigtaxesgroups(taxcodeid, taxtypekeyid, regionid, taxid)
                                    select @p_taxCodeId1, 'IVA', @p_regionId, @p_taxId1 from xconfigtaxes
                                    where TaxCode = @p_taxCode and taxtype = @p_taxType and tax = @p_tax and ExemptionKeyId = @p_taxExemptionKeyId limit 1;";
                if (IniFile.DbType == (int)IniFile.DatabaseType.SQLite)
                {
                    query = @"INSERT OR IGNORE INTO xconfigtaxescodes(id, description) values(@p_taxCodeId1, @p_taxCodeDescription);
                                INSERT OR IGNORE INTO XConfigTaxesTypes(KeyId, Description) values ('IVA','Imposto Valor Acrescentado');                                    
                                INSERT OR IGNORE INTO XConfigTaxes (Id, Description, Tax, DocumentDescription, TaxCode, TaxType, ExemptionKeyId)
                                VALUES (@p_taxId1, @p_taxDescription, @p_tax, @p_taxExemptionDescription, @p_taxCode, @p_taxType, @p_taxExemptionKeyId);                                    
                                INSERT OR IGNORE INTO xconfigtaxesgroups(taxcodeid, taxtypekeyid, regionid, taxid)
                                select @p_taxCodeId1, 'IVA', @p_regionId, @p_taxId1 from xconfigtaxes
                                where TaxCode = @p_taxCode and taxtype = @p_taxType and tax = @p_tax and ExemptionKeyId = @p_taxExemptionKeyId limit 1;";
                }

                // Region NS (nregion) gets a 0% "NS" tax of type NS with exemption M04, grouped
                // under both the exempt and the normal code.
                _currentDb.ExecuteCommand(query,
                    _currentDb.CreateParameter("@p_taxCodeId1", exemptTaxCodeId),
                    _currentDb.CreateParameter("@p_taxCodeDescription", "Isento"),
                    _currentDb.CreateParameter("@p_taxId1", GetNextFreeTaxId()),
                    _currentDb.CreateParameter("@p_taxDescription", "Não Sujeito"),
                    _currentDb.CreateParameter("@p_tax", 0),
                    _currentDb.CreateParameter("@p_taxExemptionDescription", "IVA-Regime de não sujeição"),
                    _currentDb.CreateParameter("@p_taxCode", "NS"),
                    _currentDb.CreateParameter("@p_taxType", "NS"),
                    _currentDb.CreateParameter("@p_taxExemptionKeyId", "M04"),
                    _currentDb.CreateParameter("@p_regionId", nregion));

                _currentDb.ExecuteCommand(query,
                    _currentDb.CreateParameter("@p_taxCodeId1", normalTaxCodeId),
                    _currentDb.CreateParameter("@p_taxCodeDescription", "Normal"),
                    _currentDb.CreateParameter("@p_taxId1", GetNextFreeTaxId()),
                    _currentDb.CreateParameter("@p_taxDescription", "Não Sujeito"),
                    _currentDb.CreateParameter("@p_tax", 0),
                    _currentDb.CreateParameter("@p_taxExemptionDescription", "IVA-Regime de não sujeição"),
                    _currentDb.CreateParameter("@p_taxCode", "NS"),
                    _currentDb.CreateParameter("@p_taxType", "NS"),
                    _currentDb.CreateParameter("@p_taxExemptionKeyId", "M04"),
                    _currentDb.CreateParameter("@p_regionId", nregion));

                // Region RT (nregion+1) gets a 0% exempt "ISE" IVA tax with exemption M00, again
                // under both codes.
                _currentDb.ExecuteCommand(query, 
                    _currentDb.CreateParameter("@p_taxCodeId1", exemptTaxCodeId),
                    _currentDb.CreateParameter("@p_taxCodeDescription", "Isento"),
                    _currentDb.CreateParameter("@p_taxId1", GetNextFreeTaxId()),
                    _currentDb.CreateParameter("@p_taxDescription", "Transitório"),
                    _currentDb.CreateParameter("@p_tax", 0),
                    _currentDb.CreateParameter("@p_taxExemptionDescription", "Regime transitório"),
                    _currentDb.CreateParameter("@p_taxCode", "ISE"),
                    _currentDb.CreateParameter("@p_taxType", "IVA"),
                    _currentDb.CreateParameter("@p_taxExemptionKeyId", "M00"),
                    _currentDb.CreateParameter("@p_regionId", nregion + 1));

                _currentDb.ExecuteCommand(query,
                    _currentDb.CreateParameter("@p_taxCodeId1", normalTaxCodeId),
                    _currentDb.CreateParameter("@p_taxCodeDescription", "Normal"),
                    _currentDb.CreateParameter("@p_taxId1", GetNextFreeTaxId()),
                    _currentDb.CreateParameter("@p_taxDescription", "Transitório"),
                    _currentDb.CreateParameter("@p_tax", 0),
                    _currentDb.CreateParameter("@p_taxExemptionDescription", "Regime transitório"),
                    _currentDb.CreateParameter("@p_taxCode", "ISE"),
                    _currentDb.CreateParameter("@p_taxType", "IVA"),
                    _currentDb.CreateParameter("@p_taxExemptionKeyId", "M00"),
                    _currentDb.CreateParameter("@p_regionId", nregion + 1));

                // Region RG (nregion+2) gets a 0% exempt tax with exemption M02 under the exempt
                // code. The next call adds the 14% "NOR" IVA tax under the normal code.
                _currentDb.ExecuteCommand(query,
                    _currentDb.CreateParameter("@p_taxCodeId1", exemptTaxCodeId),
                    _currentDb.CreateParameter("@p_taxCodeDescription", "Isento"),
                    _currentDb.CreateParameter("@p_taxId1", GetNextFreeTaxId()),
                    _currentDb.CreateParameter("@p_taxDescription", "Isento"),
                    _currentDb.CreateParameter("@p_tax", 0),
                    _currentDb.CreateParameter("@p_taxExemptionDescription", "Transmissão de bens e serviço não sujeita"),
                    _currentDb.CreateParameter("@p_taxCode", "ISE"),
                    _currentDb.CreateParameter("@p_taxType", "IVA"),
                    _currentDb.CreateParameter("@p_taxExemptionKeyId", "M02"),
                    _currentDb.CreateParameter("@p_regionId", nregion + 2));

                _currentDb.ExecuteCommand(query,
                    _currentDb.CreateParameter("@p_taxCodeId1", normalTaxCodeId),
                    _currentDb.CreateParameter("@p_taxCodeDescription", "Normal"),
                    _currentDb.CreateParameter("@p_taxId1", GetNextFreeTaxId()),
                    _currentDb.CreateParameter("@p_taxDescription", "Normal"),
                    _currentDb.CreateParameter("@p_tax", 14),
                    _currentDb.CreateParameter("@p_taxExemptionDescription", string.Empty),
                    _currentDb.CreateParameter("@p_taxCode", "NOR"),
                    _currentDb.CreateParameter("@p_taxType", "IVA"),
                    _currentDb.CreateParameter("@p_taxExemptionKeyId", string.Empty),
                    _currentDb.CreateParameter("@p_regionId", nregion + 2));

                // Maps the chosen regime to a region key: NS to "NS", Transitory to "RT",
                // Simplified to "RS", and anything else to "RG". It then resolves that key to a
                // region id in country 244.
                int countryRegionId = GetCorrectTaxRegionId("244",
                    (updateAOData.Tax == AOTaxRegime.NS) ? "NS" : (updateAOData.Tax == AOTaxRegime.Transitory) ? "RT" : (updateAOData.Tax == AOTaxRegime.Simplified) ? "RS" : "RG");
                // The switch picks the tax signature to look up in the chosen region. NS and the
                // default use the NS/NS 0% tax, Transitory and Simplified the IVA/ISE 0% tax, and
                // General the IVA/NOR 14% tax.
                int ntax = 0;
                
                // Simplified looks up the exempt IVA 0% tax that CreateSimplifiedTaxRegime_v2
                // adds to its region.
                switch (updateAOData.Tax)
                {
                    case AOTaxRegime.Simplified:
                        ntax = GetTaxCodeId("IVA", "ISE", 0, countryRegionId);
                        break;
                    case AOTaxRegime.NS:
                        ntax = GetTaxCodeId("NS", "NS", 0, countryRegionId);
                        break;
                    case AOTaxRegime.Transitory:
                        ntax = GetTaxCodeId("IVA", "ISE", 0, countryRegionId);
                        break;
                    case AOTaxRegime.General:
                        ntax = GetTaxCodeId("IVA", "NOR", 14, countryRegionId);
                        break;
                    default:
                        ntax = GetTaxCodeId("NS", "NS", 0, countryRegionId);
                        break;
                }

                // Stops here when no matching group was found, for example when the region key
                // resolved to a region without these taxes. The rollback then undoes the series
                // and seed data as well.
                if (ntax == 0)
                {
                    throw new Exception("Grupo de taxas não encontrado");
                }

                // Every item gets the same tax code id in all five tax slots.
                query = "update items set tax1 = @p_newtax, tax2 = @p_newtax, tax3 = @p_newtax, tax4 = @p_newtax, tax5 = @p_newtax";

                _currentDb.ExecuteCommand(query, _currentDb.CreateParameter("@p_newtax", ntax));

                // Reads the rate back from the group data, so price recalculation uses the stored
                // rate rather than a constant.
                decimal ncorrecttax = GetCorrectTaxValue(countryRegionId, ntax);

                query = string.Empty;

                // With tax included, the retail and purchase prices are kept and net prices are
                // derived from them. Example at 14%: 114 / 1.14 gives 100, rounded to the
                // currency's item decimal places. The 100.00 literal keeps the rate division from
                // being integer division.
                if (updateAOData.CalculateWithTaxIncluded)
                {
                    query +=
                        $@"update items set purchasenetprice = round(purchaseprice / (1 + (@p_tax / 100.00)), {GlobalVars.GlobalActualCurrency.DecimalItemPlaces});
                            update items set netprice1 = round(retailprice1 / (1 + (@p_tax / 100.00)), {GlobalVars.GlobalActualCurrency.DecimalItemPlaces});
                            update items set netprice2 = round(retailprice2 / (1 + (@p_tax / 100.00)), {GlobalVars.GlobalActualCurrency.DecimalItemPlaces});
                            update items set netprice3 = round(retailprice3 / (1 + (@p_tax / 100.00)), {GlobalVars.GlobalActualCurrency.DecimalItemPlaces});
                            update items set netprice4 = round(retailprice4 / (1 + (@p_tax / 100.00)), {GlobalVars.GlobalActualCurrency.DecimalItemPlaces});
                            update items set netprice5 = round(retailprice5 / (1 + (@p_tax / 100.00)), {GlobalVars.GlobalActualCurrency.DecimalItemPlaces});";
                }
                else
                {
                    // Otherwise net prices are kept and gross prices are rebuilt from them.
                    // Example at 14%: 100 * 1.14 gives 114.
                    query +=
                        $@"update items set purchaseprice = round(purchasenetprice * (1 + (@p_tax / 100.00)), {GlobalVars.GlobalActualCurrency.DecimalItemPlaces});
                            update items set retailprice1 = round(netprice1 * (1 + (@p_tax / 100.00)), {GlobalVars.GlobalActualCurrency.DecimalItemPlaces});
                            update items set retailprice2 = round(netprice2 * (1 + (@p_tax / 100.00)), {GlobalVars.GlobalActualCurrency.DecimalItemPlaces});
                            update items set retailprice3 = round(netprice3 * (1 + (@p_tax / 100.00)), {GlobalVars.GlobalActualCurrency.DecimalItemPlaces});
                            update items set retailprice4 = round(netprice4 * (1 + (@p_tax / 100.00)), {GlobalVars.GlobalActualCurrency.DecimalItemPlaces});
                            update items set retailprice5 = round(netprice5 * (1 + (@p_tax / 100.00)), {GlobalVars.GlobalActualCurrency.DecimalItemPlaces});";
                }

                _currentDb.ExecuteCommand(query, _currentDb.CreateParameter("@p_tax", ncorrecttax));

                // Get reports whether a config row was loaded. The flag tells Save whether to
                // insert a new row or update the existing one.
                ConfigProvider cp = new ConfigProvider(_currentDb);
                XConfigMisc configMisc = new XConfigMisc();
                bool isNew = false;

                if (cp.Get(configMisc))
                {
                    isNew = false;
                }
                else
                {
                    isNew = true;
                }

                // Deductible tax is 0 for NS and 4 for Transitory. Both General and Simplified get
                // 14.
                configMisc.DeductibleTax = (updateAOData.Tax == AOTaxRegime.NS) ? 0 : (updateAOData.Tax == AOTaxRegime.Transitory) ? 4 : 14;
                configMisc.AOTaxRegime = updateAOData.Tax;
                cp.Save(configMisc, isNew);

                // Points the global configuration at the chosen regime's region.
                query = "update xconfig set regionid = @p_regionId";

                _currentDb.ExecuteCommand(query,
                    _currentDb.CreateParameter("@p_regionId", countryRegionId));

                // Clears the region on every entity by setting it to 0.
                query = "update entities set regionid = @p_regionId";

                _currentDb.ExecuteCommand(query,
                    _currentDb.CreateParameter("@p_regionId", 0));

                _currentDb.CommitTransaction();

                return true;
            }
            catch (Exception err)
            {
                // Undoes all writes since StartTransaction, including the series saved through the
                // shared handle, and passes the error on to the caller.
                _currentDb.RollbackTransaction();
                throw err;
            }
        }

        /// <summary>
        /// The true argument makes any call to this method a compile error.
        /// </summary>
        [Obsolete("Is not used", true)]
        public void CreateSimplifiedTaxRegime()
        {
        }

        /// <summary>
        /// Seeds the simplified regime. It adds an RS region at the next free region id and makes
        /// sure the IVA tax type exists. It then adds a 0% exempt ISE IVA tax with exemption M00,
        /// grouped under the "Simplificado" tax code.
        /// </summary>
        public void CreateSimplifiedTaxRegime_v2()
        {
            // Reuses an existing "Simplificado" code or inserts one, so this code id exists before
            // the group row refers to it.
            var ntaxsimplified = GetOrCreateTaxCodeId("Simplificado");

            int nregion = GetNextFreeTaxRegion();
            // Inserted before IGNORE, this turns the statement into INSERT OR IGNORE on SQLite and
            // leaves INSERT IGNORE elsewhere.
            string onconflict = IniFile.DbType == (int)IniFile.DatabaseType.SQLite ? "OR" : string.Empty;
            string query = $"INSERT {onconflict} IGNORE INTO xconfigregions (Id,KeyId,CountryId,Description) VALUES (@p_regionId0,'RS',244,'Regime Simplificado');\r\n" +
                $"                                   INSERT {onconflict} IGNORE INTO XConfigTaxesTypes(KeyId, Description) values ('IVA','Imposto Valor Acrescentado');";

            _currentDb.ExecuteCommand(query,
                _currentDb.CreateParameter("@p_regionId0", nregion));

            // As in Execute, the group row is inserted only when a tax matching code, type, rate
            // and exemption key is already present in xconfigtaxes.
            query = $"INSERT {onconflict} IGNORE INTO XConfigTaxes (Id, Description, Tax, DocumentDescription, TaxCode, TaxType, ExemptionKeyId) VALUES (@p_taxId1, @p_taxDescription, @p_tax, @p_taxExemptionDescription, @p_taxCode, @p_taxType, @p_taxExemptionKeyId);                                    \r\n" +
            $"                                 INSERT {onconflict} IGNORE INTO xconfigtaxesgroups(taxcodeid, taxtypekeyid, regionid, taxid)\r\n" +
            $"                                 SELECT @p_taxCodeId1, 'IVA', @p_regionId, @p_taxId1 from xconfigtaxes\r\n" +
            $"                                    where TaxCode = @p_taxCode and taxtype = @p_taxType and tax = @p_tax and ExemptionKeyId = @p_taxExemptionKeyId limit 1;";

            _currentDb.ExecuteCommand(query
                , _currentDb.CreateParameter("@p_taxCodeId1", ntaxsimplified)
                , _currentDb.CreateParameter("@p_taxCodeDescription", "Simplificado")
                , _currentDb.CreateParameter("@p_taxId1", GetNextFreeTaxId())
                , _currentDb.CreateParameter("@p_taxDescription", "Simplificado")
                , _currentDb.CreateParameter("@p_tax", 0)
                , _currentDb.CreateParameter("@p_taxExemptionDescription", "M00 - Regime Simplificado")
                , _currentDb.CreateParameter("@p_taxCode", "ISE")
                , _currentDb.CreateParameter("@p_taxType", "IVA")
                , _currentDb.CreateParameter("@p_taxExemptionKeyId", "M00")
                , _currentDb.CreateParameter("@p_regionId", nregion));

        }

        /// <summary>
        /// Reports that migration is needed when no IVA tax type exists yet.
        /// </summary>
        public bool MigrationNeeded()
        {
            string query = "select count(*) as count from xconfigtaxestypes where keyid = 'IVA';";

            try
            {
                // A zero count means Execute has not yet seeded the IVA type.
                return Convert.ToInt32(_currentDb.ExecuteScalarCommand(query)) == 0;
            }
            catch (Exception err)
            {
                // A failed query is logged and treated as needing migration.
                Log.Write(err);
                return true;
            }
        }
    }
}
