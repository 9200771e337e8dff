using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RalnoRa.Data.Providers;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    /// <summary>
    /// Tax codes of each tax type (table XConfigTaxesCodes).
    /// </summary>
    public class TaxCodeProvider
    {
        private readonly DbUniversal _currentDb;

        public TaxCodeProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public TaxCodeProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        public List<XConfigTaxCodeBE> GetAll()
        {
            return DataRowMapper.FillAll<XConfigTaxCodeBE>(_currentDb.GetDataTable("SELECT * FROM XConfigTaxesCodes ORDER BY TypeKeyId, KeyId;"));
        }

        /// <summary>
        /// The tax codes the region uses: those that a tax group of the region (XConfigTaxesGroups)
        /// gives a tax to.
        /// </summary>
        public List<XConfigTaxCodeBE> GetListByRegion(int regionId)
        {
            const string sql = @"SELECT DISTINCT XConfigTaxesCodes.*
                FROM XConfigTaxesCodes
                    INNER JOIN XConfigTaxesGroups ON
                        XConfigTaxesGroups.TaxCodeKeyId = XConfigTaxesCodes.KeyId and
                        XConfigTaxesGroups.TaxTypeKeyId = XConfigTaxesCodes.TypeKeyId
                WHERE XConfigTaxesGroups.RegionId = @p_regionId
                ORDER BY XConfigTaxesCodes.TypeKeyId, XConfigTaxesCodes.KeyId;";

            return DataRowMapper.FillAll<XConfigTaxCodeBE>(_currentDb.GetDataTable(sql, _currentDb.CreateParameter("@p_regionId", regionId)));
        }

        /// <summary>
        /// The tax that an item's tax (an XConfigTaxesLinks id: a tax code of a tax type) stands
        /// for in the region, through XConfigTaxesGroups; null when the region has none.
        /// </summary>
        public XConfigTaxesBE GetPrimaryTax(int taxLinkId, int regionId)
        {
            const string sql = @"SELECT XConfigTaxes.*
                FROM XConfigTaxesLinks
                    INNER JOIN XConfigTaxesGroups ON
                        XConfigTaxesGroups.TaxCodeKeyId = XConfigTaxesLinks.TaxCodeKeyId and
                        XConfigTaxesGroups.TaxTypeKeyId = XConfigTaxesLinks.TaxTypeKeyId and
                        XConfigTaxesGroups.RegionId = @p_regionId
                    INNER JOIN XConfigTaxes ON XConfigTaxes.Id = XConfigTaxesGroups.TaxId
                WHERE XConfigTaxesLinks.Id = @p_linkId;";

            IDbDataParameter[] parameters =
            {
                _currentDb.CreateParameter("@p_linkId", taxLinkId),
                _currentDb.CreateParameter("@p_regionId", regionId)
            };

            DataRow row = _currentDb.GetDataRow(sql, parameters);
            if (row == null)
                return null;

            return DataRowMapper.Fill(new XConfigTaxesBE(), row);
        }
    }
}
