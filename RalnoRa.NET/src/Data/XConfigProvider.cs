/*
 * Maps one XConfig table row, chosen by integer Id, to an XConfigBE and back, and assembles the
 * parts attached to it. Get calls GetXConfig to copy the columns into a new entity. It then loads
 * resource, sort and miscellaneous configurations, terminal e-mail settings, barcode masks and
 * company information, replacing most failed parts with defaults. Save writes the non-null parts,
 * then runs Insert or Update; Delete removes the parts, then calls DeleteXConfig. All SQL goes
 * through the DbUniversal kept in _currentDb. The remaining methods read or change single values:
 * version, update script, order counter, sync counts, terminal count and latest invoice.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using RalnoRa.Entities;
using RalnoRa.Utils;
using RalnoRa.Business;
using RalnoRa.Data.Providers;



namespace RalnoRa.Data
{
    /// <summary>
    /// Serves XConfigBE entities by integer Id. The string-keyed Get, GetAll and Fill throw
    /// NotSupportedException, so only Get(int) and the extra public methods do work. Instances
    /// cache no entity: each Get builds a new XConfigBE from the database, and Save writes whatever
    /// object the caller passes in.
    /// </summary>
    public class XConfigProvider : IEntityProvider<XConfigBE>, IEntityProvider<XConfigBE, string>
    {

        /// <summary>
        /// Database that every SQL statement in this class runs against. It is also handed to the
        /// e-mail usage provider and to every ExtendableObjectDataProvider created here, so those
        /// reads and writes hit the same database.
        /// </summary>
        DbUniversal _currentDb;
        /// <summary>
        /// Reads, saves, checks and deletes the sub-configuration objects and lists barcode masks.
        /// It is created once per instance and reused by Get, Save and Delete.
        /// </summary>
        private ConfigProvider _configProvider;

        /// <summary>
        /// Takes the object held by Db.CurrentDatabase at construction; reassigning
        /// Db.CurrentDatabase later does not change which object this instance uses. ConfigProvider
        /// is built with its parameterless constructor here, so its database choice is made inside
        /// ConfigProvider.
        /// </summary>
        public XConfigProvider()
        {

            _currentDb = Db.CurrentDatabase;
            _configProvider = new ConfigProvider();

        }

        /// <summary>
        /// Uses the given DbUniversal both for this provider's own SQL and for the ConfigProvider.
        /// Reads and writes of the row and of its sub-configurations therefore go to the same
        /// database.
        /// </summary>
        public XConfigProvider(DbUniversal context)
        {
            _currentDb = context;
            _configProvider = new ConfigProvider(context);

        }


        #region IEntityProvider<XConfig,string> Members

        /// <summary>
        /// String keys are not supported for XConfig. Any call throws, so callers must use
        /// Get(int).
        /// </summary>
        public XConfigBE Get(string KeyId)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region IEntityProvider<XConfig,int> Members

        /// <summary>
        /// Returns null when no XConfig row has the Id; otherwise returns the row's values plus the
        /// attached parts. Exceptions from GetXConfig propagate. Each attached part is loaded in
        /// its own try block, so a failing part does not stop the others: resource, sort and
        /// miscellaneous configs fall back to fresh objects, e-mail configs and barcode masks to
        /// empty lists, and company information is left unassigned by this method.
        /// </summary>
        public XConfigBE Get(int xconfId)
        {
            // Created before the row is known to exist, so it is built even when the method ends
            // up returning null.
            EmailConfigurationUsageProvider emailProvider = new EmailConfigurationUsageProvider(_currentDb);

            // Throws on database or mapping errors after logging them, and returns null for a
            // missing row.
            XConfigBE xconfig = GetXConfig(xconfId);

            // Everything below runs only for an existing row; a null result is returned untouched.
            if (xconfig != null)
            {

                // A new object is assigned before the read. If ConfigProvider.Get throws and the
                // empty catch swallows it, DbResourceConfig is still non-null, so a later Save,
                // which skips only null parts, will save it.
                xconfig.DbResourceConfig = new DatabaseResourcesConfig();
                try { _configProvider.Get(xconfig.DbResourceConfig); } catch { }

                // Same pattern as above: a failed read leaves a default SortConfig in place, with
                // nothing logged.
                xconfig.SortConfiguration = new SortConfig();
                try { _configProvider.Get(xconfig.SortConfiguration); } catch { }

                // Unlike the two previous parts, a failure here is written to the log. The default
                // XConfigMisc still stays on the entity.
                xconfig.OtherConfigurations = new XConfigMisc();
                try { _configProvider.Get(xconfig.OtherConfigurations); } catch (Exception ex) { Log.Write(ex); }

                // Picks which terminal's e-mail settings to load. Any exception from either
                // branch, including one from reading IniFile.Terminal, is replaced by an empty
                // list.
                try
                {
                    // When XDLicence.DefaultXDProg equals License.XDProg.PC, the terminal key is
                    // the fixed string "0". Otherwise it is the terminal value from IniFile turned
                    // into text, for example 3 becomes "3".
                    if (XDLicence.DefaultXDProg == License.XDProg.PC)
                    {
                        xconfig.EmailConfigs = emailProvider.GetAll(EmailEntityType.Terminal, "0");
                    }
                    else
                    {
                        xconfig.EmailConfigs = emailProvider.GetAll(EmailEntityType.Terminal, IniFile.Terminal.ToString());
                    }
                }
                catch { xconfig.EmailConfigs = new List<EmailConfigurationUsage>(); }

                // Barcode masks come from ConfigProvider.GetAll; a failure yields an empty list
                // instead of an exception.
                try { xconfig.BarcodeMasks = _configProvider.GetAll<BarcodeMaskBE>(); } catch { xconfig.BarcodeMasks = new List<BarcodeMaskBE>(); }

                // Filled in place: ConfigProvider.Get populates ci. On SQLite only,
                // ExtendableObjectDataProvider.Fill then runs on the same object through its ref
                // parameter.
                CompanyInfo ci = new CompanyInfo();
                try
                {
                    _configProvider.Get(ci);
                    // The extra Fill step runs only when _currentDb.DbType equals the SQLite value
                    // of IniFile.DatabaseType. Save and Delete apply the same SQLite-only test to
                    // company information.
                    if (_currentDb.DbType == (int)IniFile.DatabaseType.SQLite)
                    {
                        new ExtendableObjectDataProvider<CompanyInfo>(_currentDb).Fill(ref ci);
                    }

                    // Assigned only after both reads succeed. If either throws, the empty catch
                    // leaves CompanyInformation as it was on the new XConfigBE, and the
                    // half-filled ci is dropped.
                    xconfig.CompanyInformation = ci;
                }
                catch { }

                // The logo is fetched only when company information was loaded, its LogoId is not
                // Guid.Empty and it has no Logo yet. object.Equals compares the boxed Guid values,
                // so an empty LogoId skips the fetch.
                if (xconfig.CompanyInformation != null && !object.Equals(xconfig.CompanyInformation.LogoId, Guid.Empty) && xconfig.CompanyInformation.Logo == null)
                {
                    // A failed bitmap load is logged and leaves Logo null; the rest of the entity
                    // is still returned.
                    try { xconfig.CompanyInformation.Logo = PictureResourceManager.GetBitmap(xconfig.CompanyInformation.LogoId); }
                    catch (Exception ex) { Log.Write(ex); }
                }
            }


            // Null when GetXConfig found no row, otherwise the assembled entity.
            return xconfig;
        }

        /// <summary>
        /// Reads the XConfig row with the given Id column by column into a new XConfigBE, and
        /// returns null when the reader is null or has no rows. Any exception is logged and
        /// rethrown, including a column missing from the table or a value its getter cannot read.
        /// The finally block closes the reader if it is still open.
        /// </summary>
        internal XConfigBE GetXConfig(int xconfId)
        {
            XConfigBE xconf;
            DbDataReader reader = null;
            DbParameter[] parameter = new DbParameter[1];

            // select * takes the column set from the table. The mapping below looks columns up by
            // name, so their order in the table does not matter, but every name passed to
            // GetOrdinal must exist.
            string sql = @"
				select
					*
					from XConfig
					where
						Id = @p_id";

            try
            {
                // The Id is passed as a parameter, not concatenated into the SQL text.
                parameter[0] = _currentDb.CreateParameter("@p_id", xconfId);

                // The using block disposes the reader on every exit from it, including the return
                // statements inside.
                using (reader = _currentDb.GetDataReader(sql, parameter))
                {

                    // A null reader from GetDataReader is treated the same as an empty result and
                    // yields null.
                    if (reader != null && reader.HasRows)
                    {
                        // Only the first row is read; any further rows with the same Id are
                        // ignored.
                        reader.Read();
                        // Reused for each column. The pattern is: look up the ordinal by name,
                        // skip the column if it is DBNull, otherwise read it with the getter for
                        // the property's type. A null column therefore leaves the property at the
                        // value XConfigBE gives it on construction.
                        int ordinal = -1;
                        xconf = new XConfigBE();

                        // Id is taken from the argument, not read from the row, because the WHERE
                        // clause already matched it.
                        xconf.Id = xconfId;

                        ordinal = reader.GetOrdinal("Session");
                        if (!reader.IsDBNull(ordinal))
                        {
                            // Typed getters such as GetInt32 throw when the stored value cannot be
                            // read as that type. Such an exception aborts the whole load through
                            // the catch below.
                            xconf.Session = reader.GetInt32(ordinal);
                        }

                        ordinal = reader.GetOrdinal("SessionDate");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.SessionDate = reader.GetDateTime(ordinal);
                        }

                        ordinal = reader.GetOrdinal("OsDate");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.OsDate = reader.GetDateTime(ordinal);
                        }

                        ordinal = reader.GetOrdinal("InvoiceCounter");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.InvoiceCounter = reader.GetInt32(ordinal);
                        }

                        ordinal = reader.GetOrdinal("DefaultSerie");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.DefaultSerie = reader.GetInt32(ordinal);
                        }

                        ordinal = reader.GetOrdinal("DefaultPaymentType");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.DefaultPaymentType = reader.GetInt32(ordinal);
                        }

                        ordinal = reader.GetOrdinal("DefaultCurrency");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.DefaultCurrency = reader.GetInt32(ordinal);
                        }

                        ordinal = reader.GetOrdinal("SalePoint1");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.SalePoint1 = reader.GetString(ordinal);
                        }

                        ordinal = reader.GetOrdinal("SalePoint2");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.SalePoint2 = reader.GetString(ordinal);
                        }

                        ordinal = reader.GetOrdinal("SalePoint3");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.SalePoint3 = reader.GetString(ordinal);
                        }

                        ordinal = reader.GetOrdinal("SalePoint4");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.SalePoint4 = reader.GetString(ordinal);
                        }

                        ordinal = reader.GetOrdinal("SalePoint5");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.SalePoint5 = reader.GetString(ordinal);
                        }

                        ordinal = reader.GetOrdinal("Printer1");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.Printer1 = reader.GetString(ordinal);
                        }

                        ordinal = reader.GetOrdinal("Printer2");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.Printer2 = reader.GetString(ordinal);
                        }

                        ordinal = reader.GetOrdinal("Printer3");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.Printer3 = reader.GetString(ordinal);
                        }

                        ordinal = reader.GetOrdinal("Printer4");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.Printer4 = reader.GetString(ordinal);
                        }

                        ordinal = reader.GetOrdinal("Printer5");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.Printer5 = reader.GetString(ordinal);
                        }

                        ordinal = reader.GetOrdinal("Printer6");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.Printer6 = reader.GetString(ordinal);
                        }

                        ordinal = reader.GetOrdinal("Printer7");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.Printer7 = reader.GetString(ordinal);
                        }

                        ordinal = reader.GetOrdinal("Printer8");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.Printer8 = reader.GetString(ordinal);
                        }

                        ordinal = reader.GetOrdinal("Printer9");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.Printer9 = reader.GetString(ordinal);
                        }

                        ordinal = reader.GetOrdinal("Printer10");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.Printer10 = reader.GetString(ordinal);
                        }

                        ordinal = reader.GetOrdinal("Printer11");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.Printer11 = reader.GetString(ordinal);
                        }

                        ordinal = reader.GetOrdinal("Printer12");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.Printer12 = reader.GetString(ordinal);
                        }

                        ordinal = reader.GetOrdinal("Printer13");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.Printer13 = reader.GetString(ordinal);
                        }

                        ordinal = reader.GetOrdinal("Printer14");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.Printer14 = reader.GetString(ordinal);
                        }

                        ordinal = reader.GetOrdinal("Printer15");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.Printer15 = reader.GetString(ordinal);
                        }

                        ordinal = reader.GetOrdinal("Printer16");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.Printer16 = reader.GetString(ordinal);
                        }

                        ordinal = reader.GetOrdinal("Printer17");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.Printer17 = reader.GetString(ordinal);
                        }

                        ordinal = reader.GetOrdinal("Printer18");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.Printer18 = reader.GetString(ordinal);
                        }

                        ordinal = reader.GetOrdinal("Printer19");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.Printer19 = reader.GetString(ordinal);
                        }

                        ordinal = reader.GetOrdinal("Printer20");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.Printer20 = reader.GetString(ordinal);
                        }

                        ordinal = reader.GetOrdinal("Printer21");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.Printer21 = reader.GetString(ordinal);
                        }

                        ordinal = reader.GetOrdinal("Printer22");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.Printer22 = reader.GetString(ordinal);
                        }

                        ordinal = reader.GetOrdinal("Printer23");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.Printer23 = reader.GetString(ordinal);
                        }

                        // Language names and icons come in five numbered pairs, read pair by pair.
                        // Insert and Update write the same ten columns.
                        ordinal = reader.GetOrdinal("Language1");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.Language1 = reader.GetString(ordinal);
                        }

                        ordinal = reader.GetOrdinal("LanguageIcon1");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.LanguageIcon1 = reader.GetString(ordinal);
                        }

                        ordinal = reader.GetOrdinal("Language2");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.Language2 = reader.GetString(ordinal);
                        }

                        ordinal = reader.GetOrdinal("LanguageIcon2");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.LanguageIcon2 = reader.GetString(ordinal);
                        }

                        ordinal = reader.GetOrdinal("Language3");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.Language3 = reader.GetString(ordinal);
                        }

                        ordinal = reader.GetOrdinal("LanguageIcon3");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.LanguageIcon3 = reader.GetString(ordinal);
                        }

                        ordinal = reader.GetOrdinal("Language4");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.Language4 = reader.GetString(ordinal);
                        }

                        ordinal = reader.GetOrdinal("LanguageIcon4");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.LanguageIcon4 = reader.GetString(ordinal);
                        }

                        ordinal = reader.GetOrdinal("Language5");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.Language5 = reader.GetString(ordinal);
                        }

                        ordinal = reader.GetOrdinal("LanguageIcon5");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.LanguageIcon5 = reader.GetString(ordinal);
                        }


                        ordinal = reader.GetOrdinal("SignatureHashPT");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.SignatureHashPT = reader.GetString(ordinal);
                        }


                        ordinal = reader.GetOrdinal("SignatureVersionPT");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.SignatureVersionPT = reader.GetInt32(ordinal);
                        }

                        ordinal = reader.GetOrdinal("OrderCounter");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.OrderCounter = reader.GetInt32(ordinal);
                        }

                        ordinal = reader.GetOrdinal("SubTotalCounter");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.SubTotalCounter = reader.GetInt32(ordinal);
                        }

                        ordinal = reader.GetOrdinal("UpdateScript");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.UpdateScript = reader.GetInt32(ordinal);
                        }

                        ordinal = reader.GetOrdinal("SignatureHashSubPT");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.SignatureHashSubPT = reader.GetString(ordinal);
                        }

                        ordinal = reader.GetOrdinal("Shift");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.Shift = reader.GetInt32(ordinal);
                        }

                        ordinal = reader.GetOrdinal("ClosedMondays");
                        if (!reader.IsDBNull(ordinal))
                        {
                            // The seven weekday flags, Monday through Sunday, are read as
                            // booleans; a null column leaves that flag at its default.
                            xconf.ClosedMondays = reader.GetBoolean(ordinal);
                        }

                        ordinal = reader.GetOrdinal("ClosedTuesdays");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.ClosedTuesdays = reader.GetBoolean(ordinal);
                        }

                        ordinal = reader.GetOrdinal("ClosedWednesdays");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.ClosedWednesdays = reader.GetBoolean(ordinal);
                        }

                        ordinal = reader.GetOrdinal("ClosedThursdays");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.ClosedThursdays = reader.GetBoolean(ordinal);
                        }

                        ordinal = reader.GetOrdinal("ClosedFridays");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.ClosedFridays = reader.GetBoolean(ordinal);
                        }

                        ordinal = reader.GetOrdinal("ClosedSaturdays");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.ClosedSaturdays = reader.GetBoolean(ordinal);
                        }

                        ordinal = reader.GetOrdinal("ClosedSundays");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.ClosedSundays = reader.GetBoolean(ordinal);
                        }

                        ordinal = reader.GetOrdinal("CloseDayCashier");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.CloseDayCashier = reader.GetBoolean(ordinal);
                        }

                        ordinal = reader.GetOrdinal("CloseDaySendEmail");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.CloseDaySendEmail = reader.GetBoolean(ordinal);
                        }

                        ordinal = reader.GetOrdinal("SignatureHashManualPT");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.SignatureHashManualPT = reader.GetString(ordinal);
                        }

                        ordinal = reader.GetOrdinal("ManualInvoiceCounter");
                        if (!reader.IsDBNull(ordinal))
                        {
                            // ManualInvoiceCounter is read as text and parsed with int.Parse,
                            // unlike the other counters, so "12" becomes 12. A non-numeric value
                            // such as "12a" throws FormatException, which the catch below logs and
                            // rethrows, and Get fails.
                            xconf.ManualInvoiceCounter = int.Parse(reader.GetString(ordinal));
                        }


                        ordinal = reader.GetOrdinal("LastSessionClose");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.LastSessionClose = reader.GetDateTime(ordinal);
                        }

                        ordinal = reader.GetOrdinal("AutoCloseSession");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.AutoCloseSession = reader.GetBoolean(ordinal);
                        }

                        ordinal = reader.GetOrdinal("AutoCloseTime");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.AutoCloseTime = reader.GetDateTime(ordinal);
                        }

                        ordinal = reader.GetOrdinal("FamiXAlphaSort");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.FamixAlphaSort = reader.GetBoolean(ordinal);
                        }

                        ordinal = reader.GetOrdinal("CustomerFields");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.CustomerFields = reader.GetBoolean(ordinal);
                        }

                        ordinal = reader.GetOrdinal("BusinessDataGlobal");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.BusinessDataGlobal = reader.GetString(ordinal);
                        }

                        ordinal = reader.GetOrdinal("UserPasswordRequired");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.UserPasswordRequired = reader.GetBoolean(ordinal);
                        }

                        ordinal = reader.GetOrdinal("ChangeCustomerData");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.ChangeCustomerData = reader.GetBoolean(ordinal);
                        }

                        ordinal = reader.GetOrdinal("ServiceTxtTax");
                        if (!reader.IsDBNull(ordinal))
                        {
                            // ServiceTxtTax, and Version further down, are read as decimals.
                            xconf.ServiceTxtTax = reader.GetDecimal(ordinal);
                        }

                        ordinal = reader.GetOrdinal("SalesManLine");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.SalesManLine = reader.GetBoolean(ordinal);
                        }

                        ordinal = reader.GetOrdinal("SearchByGlassButton");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.SearchByGlassButton = reader.GetBoolean(ordinal);
                        }

                        ordinal = reader.GetOrdinal("CardPrefix");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.CardPrefix = reader.GetString(ordinal);
                        }

                        ordinal = reader.GetOrdinal("ItemPrefix");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.ItemPrefix = reader.GetString(ordinal);
                        }

                        ordinal = reader.GetOrdinal("TransactionHistory");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.TransactionHistory = reader.GetBoolean(ordinal);
                        }

                        ordinal = reader.GetOrdinal("SerieCardsOnly");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.SerieCardsOnly = reader.GetBoolean(ordinal);
                        }

                        ordinal = reader.GetOrdinal("CustomerLineDiscount");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.CustomerLineDiscount = reader.GetBoolean(ordinal);
                        }

                        ordinal = reader.GetOrdinal("FixOffer");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.FixOffer = reader.GetInt32(ordinal);
                        }

                        ordinal = reader.GetOrdinal("MaxOfferQty");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.MaxOfferQty = reader.GetInt32(ordinal);
                        }

                        ordinal = reader.GetOrdinal("DeliveryTaxesGroupId");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.DeliveryTaxesGroupId = reader.GetInt32(ordinal);
                        }

                        ordinal = reader.GetOrdinal("TaxCountryRegion");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.TaxCountryRegion = reader.GetString(ordinal);
                        }

                        ordinal = reader.GetOrdinal("BusinessModel");
                        if (!reader.IsDBNull(ordinal))
                        {
                            // The stored integer is cast straight to the BusinessModel enum. C#
                            // allows any int in such a cast, so a value with no named member is
                            // kept as that number.
                            xconf.BizModel = (BusinessModel)reader.GetInt32(ordinal);
                        }


                        ordinal = reader.GetOrdinal("ResetOrderCounter");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.ResetOrderCounter = reader.GetBoolean(ordinal);
                        }

                        ordinal = reader.GetOrdinal("AskNumberPersons");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.AskNumberPersons = reader.GetBoolean(ordinal);
                        }

                        ordinal = reader.GetOrdinal("HoldingTax");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.HoldingTax = reader.GetBoolean(ordinal);
                        }

                        ordinal = reader.GetOrdinal("OrdersById");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.OrdersById = reader.GetBoolean(ordinal);
                        }

                        ordinal = reader.GetOrdinal("Version");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.Version = reader.GetDecimal(ordinal);
                        }

                        ordinal = reader.GetOrdinal("ExclusiveBoards");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.ExclusiveBoards = reader.GetBoolean(ordinal);
                        }

                        ordinal = reader.GetOrdinal("UsernameAT");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.UsernameAT = reader.GetString(ordinal);
                        }

                        ordinal = reader.GetOrdinal("PasswordAT");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.PasswordAT = reader.GetString(ordinal);
                        }

                        ordinal = reader.GetOrdinal("UseTransportationWS");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.UseTransportationWS = reader.GetBoolean(ordinal);
                        }

                        ordinal = reader.GetOrdinal("LockAfterSCONTA");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.LockAfterSCONTA = reader.GetBoolean(ordinal);
                        }

                        ordinal = reader.GetOrdinal("CompanyID");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.CompanyID = reader.GetString(ordinal);
                        }

                        ordinal = reader.GetOrdinal("UpdateLocation");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.UpdateLocation = reader.GetString(ordinal);
                        }

                        ordinal = reader.GetOrdinal("UpdateUser");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.UpdateUser = reader.GetString(ordinal);
                        }

                        ordinal = reader.GetOrdinal("UpdatePass");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.UpdatePass = reader.GetString(ordinal);
                        }

                        ordinal = reader.GetOrdinal("CloakIni");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.CloakIni = reader.GetInt32(ordinal);
                        }

                        ordinal = reader.GetOrdinal("CloakEnd");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.CloakEnd = reader.GetInt32(ordinal);
                        }

                        ordinal = reader.GetOrdinal("CloakIsExtra");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.CloakIsExtra = reader.GetBoolean(ordinal);
                        }

                        ordinal = reader.GetOrdinal("CancelRequestByBar");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.CancelRequestByBar = reader.GetBoolean(ordinal);
                        }

                        ordinal = reader.GetOrdinal("OnlineStock");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.OnlineStock = reader.GetBoolean(ordinal);
                        }

                        ordinal = reader.GetOrdinal("ServiceTxTaxesId");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.ServiceTxTaxesId = reader.GetInt32(ordinal);
                        }

                        ordinal = reader.GetOrdinal("CashVatRegime");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.CashVatRegime = reader.GetBoolean(ordinal);
                        }

                        ordinal = reader.GetOrdinal("DeliveryServiceTax");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.DeliveryServiceTax = reader.GetBoolean(ordinal);
                        }

                        ordinal = reader.GetOrdinal("RegionId");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.RegionId = reader.GetInt32(ordinal);
                        }

                        ordinal = reader.GetOrdinal("UpdateNetwork");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.UpdateNetwork = reader.GetString(ordinal);
                        }

                        ordinal = reader.GetOrdinal("ServiceTaxAfterDiscount");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.ServiceTaxAfterDiscount = reader.GetBoolean(ordinal);
                        }

                        ordinal = reader.GetOrdinal("UsingServiceTax");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.UsingServiceTax = reader.GetBoolean(ordinal);
                        }

                        ordinal = reader.GetOrdinal("ServiceTaxType");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.ServiceTaxType = reader.GetBoolean(ordinal);
                        }

                        ordinal = reader.GetOrdinal("ServiceTaxRule");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.ServiceTaxRule = reader.GetInt32(ordinal);
                        }

                        ordinal = reader.GetOrdinal("ICDocumentTypeId");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.ICDocumentTypeId = reader.GetInt32(ordinal);
                        }

                        ordinal = reader.GetOrdinal("ICPriceLine");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.ICPriceLine = reader.GetInt32(ordinal);
                        }

                        ordinal = reader.GetOrdinal("ICPaymentTypeId");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.ICPaymentTypeId = reader.GetInt32(ordinal);
                        }

                        ordinal = reader.GetOrdinal("UpdateNetwork");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.UpdateNetwork = reader.GetString(ordinal);
                        }

                        ordinal = reader.GetOrdinal("ManualMovementsCashier");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.ManualMovementsCashier = reader.GetBoolean(ordinal);
                        }

                        ordinal = reader.GetOrdinal("SecoundDefaultCurrency");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.SecoundDefaultCurrency = reader.GetInt32(ordinal);
                        }

                        ordinal = reader.GetOrdinal("PrintByFiles");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.PrintByFiles = reader.GetBoolean(ordinal);
                        }

                        ordinal = reader.GetOrdinal("OrderCounterDelivery");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.OrderCounterDelivery = reader.GetInt32(ordinal);
                        }

                        ordinal = reader.GetOrdinal("PrintFreePass");
                        if (!reader.IsDBNull(ordinal))
                        {
                            xconf.PrintFreePass = reader.GetBoolean(ordinal);
                        }

                        // DatabaseIdentifier is the only column looked up with GetOrdinalIfExists,
                        // so a table without it still loads. The value is used only when the
                        // returned ordinal is greater than zero and the column is not null.
                        ordinal = reader.GetOrdinalIfExists("DatabaseIdentifier");
                        if (ordinal > 0 && !reader.IsDBNull(ordinal))
                        {
                            // Stored as text and parsed with the Guid(string) constructor. Text
                            // that is not a valid Guid throws FormatException, which the catch
                            // below logs and rethrows. Insert and Update write the value back with
                            // ToString, the form this constructor accepts.
                            xconf.DatabaseIdentifier = new Guid(reader.GetString(ordinal));
                        }



                        // Returning from inside the using and the try still runs the finally
                        // block, which then finds the reader already closed by the using disposal.
                        return xconf;

                    }
                    else return null;
                }

            }
            catch (Exception ex)
            {
                // Logs before rethrowing, so a log entry exists even if Get's caller swallows the
                // exception.
                Log.Write(ex);
                throw ex;
            }
            finally
            {
                // Skipped when reader is null, that is, when GetDataReader threw or returned null.
                if (reader != null && !reader.IsClosed)
                    reader.Close();
            }

        }

        /// <summary>
        /// Counts XConfig rows by cloud sync state across the whole table, not for one Id. Item1
        /// counts rows whose SyncStamp equals CloudSyncStamp; Item2 counts rows where they differ
        /// or CloudSyncStamp is null. Returns (0, 0) when no row comes back.
        /// </summary>
        public Tuple<int, int> GetCloudSyncStatus()
        {
            // Insert and Update set SyncStamp to the local time of each save, so a saved row stops
            // matching CloudSyncStamp and counts as NotSync until CloudSyncStamp holds the same
            // value. A SQL comparison with null is null, so a row with a null SyncStamp and a set
            // CloudSyncStamp adds 0 to both sums. Example: two rows with equal stamps and one with
            // CloudSyncStamp null give Sync 2 and NotSync 1.
            string sql = @"select
                sum(case when SyncStamp = CloudSyncStamp THEN 1 ELSE 0 END) AS Sync,
                sum(case when SyncStamp != CloudSyncStamp or cloudsyncstamp is null THEN 1 ELSE 0 END) as NotSync
            from xconfig;";

            // The aggregate query yields one row; over an empty table both sums are null, which is
            // handled below.
            DataRow syncStatusRow = _currentDb.GetDataRow(sql);

            if(syncStatusRow != null)
            {

                // Null sums become 0. Other values are turned to text and parsed, which works for
                // whatever numeric type the provider returns, for example a 64-bit 2 becomes "2"
                // and then 2.
                return new Tuple<int, int>(
                    syncStatusRow.IsNull("Sync") ? 0 : Convert.ToInt32(syncStatusRow["Sync"].ToString()),
                    syncStatusRow.IsNull("NotSync") ? 0 : Convert.ToInt32(syncStatusRow["NotSync"].ToString()));

            } else
            {
                // No row at all is reported as nothing synced and nothing pending.
                return new Tuple<int, int>(0, 0);
            }
        }

        /// <summary>
        /// Listing all XConfig rows is not supported and always throws.
        /// </summary>
        public List<XConfigBE> GetAll()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Reads Version and UpdateScript for one Id and returns the version, or -1 when the row
        /// cannot be read. updateScriptVersion is set to -1 first and only overwritten when
        /// UpdateScript holds a value. Example: Version 2.5 and UpdateScript 14 return 2.5 and set
        /// updateScriptVersion to 14. A missing row makes the indexing fail, the catch returns -1,
        /// and updateScriptVersion stays -1.
        /// </summary>
        public decimal GetVersion(int xconfigid, ref int updateScriptVersion)
        {
            // -1 marks an unknown version and is also what the catch returns.
            decimal configVersion = -1;
            string sql = @"Select Version, UpdateScript from XConfig where Id = @p_id;";

            DbParameter[] parameter = new DbParameter[1];
            parameter[0] = _currentDb.CreateParameter("@p_id", xconfigid);

            // Assigned before the try, so the ref argument is -1 on every failure path inside it.
            updateScriptVersion = -1;

            try
            {
                DataRow xrow = _currentDb.GetDataRow(sql, parameter);

                // This check compares only with null; what a DBNull value turns into is decided by
                // StringUtils.StringToDecimal.
                if (xrow["Version"] != null)
                {
                    configVersion = StringUtils.StringToDecimal(xrow["Version"]);
                }
                // Converted only when the value is neither null nor DBNull, because
                // Convert.ToInt32 throws on DBNull.
                if (xrow["UpdateScript"] != null && xrow["UpdateScript"] != DBNull.Value)
                {
                    updateScriptVersion = Convert.ToInt32(xrow["UpdateScript"]);
                }

                return configVersion;

            }
            catch
            {

                // Any error, including a missing row or an unconvertible value, is swallowed
                // without logging and reported as -1.
                return -1;
            }

        }


        /// <summary>
        /// Writes only the Version column of the given row. SyncStamp is not touched, so the counts
        /// from GetCloudSyncStatus do not change. Exceptions from ExecuteCommand propagate
        /// unlogged, and an Id with no row updates nothing.
        /// </summary>
        public void UpdateVersion(int xconfigid, decimal version)
        {
            string sql = "UPDATE XConfig SET Version = @p_version WHERE Id=@p_id;";

            DbParameter[] parameter = new DbParameter[2];
            parameter[0] = _currentDb.CreateParameter("@p_version", version);
            parameter[1] = _currentDb.CreateParameter("@p_id", xconfigid);

            _currentDb.ExecuteCommand(sql, parameter);


        }

        /// <summary>
        /// Removes the entity's sub-configurations, then, on SQLite, its company information, then
        /// the XConfig row. Steps already done are not undone if a later step throws, and the only
        /// result other than an exception is true. xconf must be non-null because its parts are
        /// read before anything else.
        /// </summary>
        public bool Delete(XConfigBE xconf)
        {
            // Each sub-configuration is deleted only when ConfigProvider reports that it exists,
            // so parts that were never saved are not passed to Delete.
            if (_configProvider.ConfigExists(xconf.DbResourceConfig))
                _configProvider.Delete(xconf.DbResourceConfig);

            if (_configProvider.ConfigExists(xconf.SortConfiguration))
                _configProvider.Delete(xconf.SortConfiguration);

            if (_configProvider.ConfigExists(xconf.OtherConfigurations))
                _configProvider.Delete(xconf.OtherConfigurations);

            // Company information is deleted through ExtendableObjectDataProvider only on SQLite,
            // the same condition under which Get fills it and Save saves it.
            if (_currentDb.DbType == (int)IniFile.DatabaseType.SQLite)
            {
                new ExtendableObjectDataProvider<CompanyInfo>(_currentDb).Delete(xconf.CompanyInformation);
            }

            try
            {
                // The row itself is deleted last, after its parts.
                DeleteXConfig(xconf);

                return true;
            }
            catch (Exception ex)
            {
                // Rethrown as is; DeleteXConfig has already logged it.
                throw ex;
            }
        }

        /// <summary>
        /// Deletes by xconf.Id; when no row matches, nothing is deleted. Errors are logged and
        /// rethrown to Delete.
        /// </summary>
        private void DeleteXConfig(XConfigBE xconf)
        {
            DbParameter[] parameter = new DbParameter[1];
            string deleteCommand = @"Delete from XConfig
                                    Where
                                        Id = @p_id;";

            try
            {
                parameter[0] = _currentDb.CreateParameter("@p_id", xconf.Id);
                _currentDb.ExecuteCommand(deleteCommand, parameter);

            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Saves the sub-configurations that are not null, inserts or updates the XConfig row
        /// depending on isNew, then saves company information on SQLite. isNew must match whether a
        /// row with xconf.Id exists: an Update for a missing Id matches no row, and an Insert for
        /// an existing one depends on the table's constraints. Any exception is logged and
        /// rethrown; otherwise the result is true. Earlier steps are not undone when a later one
        /// fails.
        /// </summary>
        public bool Save(XConfigBE xconf, bool isNew)
        {

            try
            {
                // Null parts are skipped rather than saved. An entity returned by Get carries
                // non-null resource, sort and miscellaneous objects, so all three are saved for
                // it.
                if (xconf.DbResourceConfig != null)
                    _configProvider.Save(xconf.DbResourceConfig);

                if (xconf.SortConfiguration != null)
                    _configProvider.Save(xconf.SortConfiguration);

                if (xconf.OtherConfigurations != null)
                    _configProvider.Save(xconf.OtherConfigurations);


                // Insert and Update bind the same 125 values; only the SQL differs, and Update
                // uses Id only in its WHERE clause.
                if (isNew)
                {
                    Insert(xconf);
                }
                else
                {
                    Update(xconf);
                }

                // Runs after the row is written, so a failure here leaves the row saved and is
                // then logged and rethrown like the others.
                if (_currentDb.DbType == (int)IniFile.DatabaseType.SQLite)
                    new ExtendableObjectDataProvider<CompanyInfo>(_currentDb).Save(xconf.CompanyInformation, false);


                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Inserts a new XConfig row from every mapped property of xconf, plus three values that do
        /// not come from the entity: OpenTablesOnce and InitializedCardsOnly fixed to false, and
        /// SyncStamp set to the current local time. To add a column, extend the column list and the
        /// values list at the same position, enlarge the parameter array, add a matching parameter,
        /// and mirror the change in Update and GetXConfig.
        /// </summary>
        private void Insert(XConfigBE xconf)
        {
            // Sized for indices 0 to 124; the size must equal the number of assignments below.
            DbParameter[] parameter = new DbParameter[125];

            // Columns and placeholders pair up by position within this statement, so the two lists
            // must stay in the same order. The C# parameter array is tied to placeholders by name
            // and may follow a different order.
            string insertCommand = @"Insert into XConfig
                                    (
                                    Id,
                                    Session,
                                    SessionDate,
                                    OsDate,
                                    InvoiceCounter,
                                    SubTotalCounter,
                                    DefaultSerie,
                                    DefaultPaymentType,
                                    DefaultCurrency,
                                    SalePoint1,
                                    SalePoint2,
                                    SalePoint3,
                                    SalePoint4,
                                    SalePoint5,
                                    Printer1,
                                    Printer2,
                                    Printer3,
                                    Printer4,
                                    Printer5,
                                    Printer6,
                                    Printer7,
                                    Printer8,
                                    Printer9,
                                    Printer10,
                                    Printer11,
                                    Printer12,
                                    Printer13,
                                    Printer14,
                                    Printer15,
                                    Printer16,
                                    Printer17,
                                    Printer18,
                                    Printer19,
                                    Printer20,
                                    Language1,
                                    LanguageIcon1,
                                    Language2,
                                    LanguageIcon2,
                                    Language3,
                                    LanguageIcon3,
                                    Language4,
                                    LanguageIcon4,
                                    Language5,
                                    LanguageIcon5,
                                    SignatureHashPT,
                                    SignatureVersionPT,
                                    OrderCounter,
                                    UpdateScript,
                                    SignatureHashSubPT,
                                    Shift,
                                    ClosedMondays,
                                    ClosedTuesdays,
                                    ClosedWednesdays,
                                    ClosedThursdays,
                                    ClosedFridays,
                                    ClosedSaturdays,
                                    ClosedSundays,
                                    CloseDayCashier,
                                    CloseDaySendEmail,
                                    SignatureHashManualPT,
                                    ManualInvoiceCounter,
                                    LastSessionClose,
                                    AutoCloseSession,
                                    AutoCloseTime,
                                    FamiXAlphaSort,
                                    CustomerFields,
                                    BusinessDataGlobal,
                                    UserPasswordRequired,
                                    ChangeCustomerData,
                                    ServiceTxtTax,
                                    SalesManLine,
                                    CardPrefix,
                                    ItemPrefix,
                                    TransactionHistory,
                                    OpenTablesOnce 	,
                                    InitializedCardsOnly 	,
                                    SerieCardsOnly,
                                    CustomerLineDiscount,
                                    FixOffer,
                                    MaxOfferQty,
                                    DeliveryTaxesGroupId,
                                    TaxCountryRegion,
                                    BusinessModel,
                                    ResetOrderCounter,
                                    AskNumberPersons,
                                    HoldingTax,
                                    OrdersById,
                                    Version,
                                    ExclusiveBoards,
                                    SyncStamp,
                                    UsernameAT,
                                    PasswordAT,
                                    UseTransportationWS,
                                    LockAfterSCONTA,
                                    CompanyID,
                                    UpdateLocation,
                                    UpdateUser,
                                    UpdatePass,
                                    CloakIni,
                                    CloakEnd,
                                    CloakIsExtra,
                                    CancelRequestByBar,
                                    OnlineStock,
                                    SearchByGlassButton,
                                    ServiceTxTaxesId,
                                    CashVatRegime,
                                    DeliveryServiceTax,
                                    RegionId,
                                    UpdateNetwork ,
                                    Printer21,
                                    Printer22,
                                    Printer23,
                                    ServiceTaxAfterDiscount,
                                    UsingServiceTax,
                                    ServiceTaxType,
                                    ServiceTaxRule,
                                    ICDocumentTypeId,
                                    ICPriceLine,
                                    ICPaymentTypeId,
                                    ManualMovementsCashier ,
                                    SecoundDefaultCurrency,
                                    PrintByFiles,
                                    OrderCounterDelivery,
                                    PrintFreePass,
                                    DatabaseIdentifier )

                                    values(
                                    @p_id,
                                    @p_session,
                                    @p_sessionDate,
                                    @p_osDate,
                                    @p_invoiceCounter,
                                    @p_subtotalCounter,
                                    @p_defaultSerie,
                                    @p_defaultPaymentType,
                                    @p_defaultCurrency,
                                    @p_salePoint1,
                                    @p_salePoint2,
                                    @p_salePoint3,
                                    @p_salePoint4,
                                    @p_salePoint5,
                                    @p_printer1,
                                    @p_printer2,
                                    @p_printer3,
                                    @p_printer4,
                                    @p_printer5,
                                    @p_printer6,
                                    @p_printer7,
                                    @p_printer8,
                                    @p_printer9,
                                    @p_printer10,
                                    @p_printer11,
                                    @p_printer12,
                                    @p_printer13,
                                    @p_printer14,
                                    @p_printer15,
                                    @p_printer16,
                                    @p_printer17,
                                    @p_printer18,
                                    @p_printer19,
                                    @p_printer20,
                                    @p_language1,
                                    @p_languageIcon1,
                                    @p_language2,
                                    @p_languageIcon2,
                                    @p_language3,
                                    @p_languageIcon3,
                                    @p_language4,
                                    @p_languageIcon4,
                                    @p_language5,
                                    @p_languageIcon5,
                                    @p_signatureHashPT,
                                    @p_signatureVersionPT,
                                    @p_orderCounter,
                                    @p_updateScript,
                                    @p_signatureHashSubPT,
                                    @p_shift,
                                    @p_closedMondays,
                                    @p_closedTuesdays,
                                    @p_closedWednesdays,
                                    @p_closedThursdays,
                                    @p_closedFridays,
                                    @p_closedSaturdays,
                                    @p_closedSundays,
                                    @p_closeDayCashier,
                                    @p_closeDaySendEmail,
                                    @p_signatureHashManualPT,
                                    @p_manualInvoiceCounter,
                                    @p_lastSessionClose,
                                    @p_autoCloseSession,
                                    @p_autoCloseTime,
                                    @p_famiXAlphaSort,
                                    @p_customerFields,
                                    @p_businessDataGlobal,
                                    @p_userPasswordRequired,
                                    @p_changeCustomerData,
                                    @p_serviceTxtTax,
                                    @p_salesManLine,
                                    @p_cardPrefix,
                                    @p_itemPrefix,
                                    @p_transactionHistory,
                                    @p_openTablesOnce,
                                    @p_initializedCardsOnly,
                                    @p_serieCardsOnly,
                                    @p_customerLineDiscount,
                                    @p_fixOffer,
                                    @p_maxOfferQty,
                                    @p_deliveryTaxesGroupId,
                                    @p_taxCountryRegion,
                                    @p_businessModel,
                                    @p_resetOrderCounter,
                                    @p_askNumberPersons,
                                    @p_holdingTax,
                                    @p_ordersById,
                                    @p_version,
                                    @p_exclusiveBoards,
                                    @p_syncStamp,
                                    @p_usernameAT,
                                    @p_passwordAT,
                                    @p_useTransportationWS,
                                    @p_lockAfterSCONTA,
                                    @p_companyID,
                                    @p_updateLocation,
                                    @p_updateUser,
                                    @p_updatePass,
                                    @p_cloakIni,
                                    @p_cloakEnd,
                                    @p_cloakIsExtra,
                                    @p_cancelRequestByBar,
                                    @p_onlineStock,
                                    @p_searchByGlassButton,
                                    @p_serviceTxTaxesId,
                                    @p_cashVatRegime,
                                    @p_deliveryServiceTax,
                                    @p_regionId,
                                    @p_updateNetwork ,
                                    @p_printer21,
                                    @p_printer22,
                                    @p_printer23,
                                    @p_serviceTaxAfterDiscount,
                                    @p_usingServiceTax,
                                    @p_serviceTaxType,
                                    @p_serviceTaxRule,
                                    @p_iCDocumentTypeId,
                                    @p_iCPriceLine,
                                    @p_iCPaymentTypeId,
                                    @p_manualMovementsCashier ,
                                    @p_secoundDefaultCurrency,
                                    @p_printbyfiles,
                                    @p_orderCounterDelivery,
                                    @p_printFreePass,
                                    @p_databaseIdentifier
                                    );";




            try
            {
                // Each parameter carries the @p_ name of its placeholder in the SQL text. For
                // example, index 41 holds @p_osDate although OsDate is the fourth column.
                parameter[0] = _currentDb.CreateParameter("@p_id", xconf.Id);
                parameter[1] = _currentDb.CreateParameter("@p_session", xconf.Session);
                parameter[2] = _currentDb.CreateParameter("@p_sessionDate", xconf.SessionDate);
                parameter[3] = _currentDb.CreateParameter("@p_invoiceCounter", xconf.InvoiceCounter);
                parameter[4] = _currentDb.CreateParameter("@p_defaultSerie", xconf.DefaultSerie);
                parameter[5] = _currentDb.CreateParameter("@p_defaultPaymentType", xconf.DefaultPaymentType);
                parameter[6] = _currentDb.CreateParameter("@p_salePoint1", xconf.SalePoint1);
                parameter[7] = _currentDb.CreateParameter("@p_salePoint2", xconf.SalePoint2);
                parameter[8] = _currentDb.CreateParameter("@p_salePoint3", xconf.SalePoint3);
                parameter[9] = _currentDb.CreateParameter("@p_salePoint4", xconf.SalePoint4);
                parameter[10] = _currentDb.CreateParameter("@p_salePoint5", xconf.SalePoint5);
                parameter[11] = _currentDb.CreateParameter("@p_printer1", xconf.Printer1);
                parameter[12] = _currentDb.CreateParameter("@p_printer2", xconf.Printer2);
                parameter[13] = _currentDb.CreateParameter("@p_printer3", xconf.Printer3);
                parameter[14] = _currentDb.CreateParameter("@p_printer4", xconf.Printer4);
                parameter[15] = _currentDb.CreateParameter("@p_printer5", xconf.Printer5);
                parameter[16] = _currentDb.CreateParameter("@p_printer6", xconf.Printer6);
                parameter[17] = _currentDb.CreateParameter("@p_printer7", xconf.Printer7);
                parameter[18] = _currentDb.CreateParameter("@p_printer8", xconf.Printer8);
                parameter[19] = _currentDb.CreateParameter("@p_printer9", xconf.Printer9);
                parameter[20] = _currentDb.CreateParameter("@p_printer10", xconf.Printer10);
                parameter[21] = _currentDb.CreateParameter("@p_printer11", xconf.Printer11);
                parameter[22] = _currentDb.CreateParameter("@p_printer12", xconf.Printer12);
                parameter[23] = _currentDb.CreateParameter("@p_printer13", xconf.Printer13);
                parameter[24] = _currentDb.CreateParameter("@p_printer14", xconf.Printer14);
                parameter[25] = _currentDb.CreateParameter("@p_printer15", xconf.Printer15);
                parameter[26] = _currentDb.CreateParameter("@p_printer16", xconf.Printer16);
                parameter[27] = _currentDb.CreateParameter("@p_printer17", xconf.Printer17);
                parameter[28] = _currentDb.CreateParameter("@p_printer18", xconf.Printer18);
                parameter[29] = _currentDb.CreateParameter("@p_printer19", xconf.Printer19);
                parameter[30] = _currentDb.CreateParameter("@p_printer20", xconf.Printer20);
                parameter[31] = _currentDb.CreateParameter("@p_language1", xconf.Language1);
                parameter[32] = _currentDb.CreateParameter("@p_languageIcon1", xconf.LanguageIcon1);
                parameter[33] = _currentDb.CreateParameter("@p_language2", xconf.Language2);
                parameter[34] = _currentDb.CreateParameter("@p_languageIcon2", xconf.LanguageIcon2);
                parameter[35] = _currentDb.CreateParameter("@p_language3", xconf.Language3);
                parameter[36] = _currentDb.CreateParameter("@p_languageIcon3", xconf.LanguageIcon3);
                parameter[37] = _currentDb.CreateParameter("@p_language4", xconf.Language4);
                parameter[38] = _currentDb.CreateParameter("@p_languageIcon4", xconf.LanguageIcon4);
                parameter[39] = _currentDb.CreateParameter("@p_language5", xconf.Language5);
                parameter[40] = _currentDb.CreateParameter("@p_languageIcon5", xconf.LanguageIcon5);
                parameter[41] = _currentDb.CreateParameter("@p_osDate", xconf.OsDate);
                parameter[42] = _currentDb.CreateParameter("@p_defaultCurrency", xconf.DefaultCurrency);
                parameter[43] = _currentDb.CreateParameter("@p_signatureHashPT", xconf.SignatureHashPT);
                parameter[44] = _currentDb.CreateParameter("@p_signatureVersionPT", xconf.SignatureVersionPT);
                parameter[45] = _currentDb.CreateParameter("@p_orderCounter", xconf.OrderCounter);
                parameter[46] = _currentDb.CreateParameter("@p_subtotalCounter", xconf.SubTotalCounter);
                parameter[47] = _currentDb.CreateParameter("@p_updateScript", xconf.UpdateScript);
                parameter[48] = _currentDb.CreateParameter("@p_signatureHashSubPT", xconf.SignatureHashSubPT);
                parameter[49] = _currentDb.CreateParameter("@p_shift", xconf.Shift);
                parameter[50] = _currentDb.CreateParameter("@p_closedMondays", xconf.ClosedMondays);
                parameter[51] = _currentDb.CreateParameter("@p_closedTuesdays", xconf.ClosedTuesdays);
                parameter[52] = _currentDb.CreateParameter("@p_closedWednesdays", xconf.ClosedWednesdays);
                parameter[53] = _currentDb.CreateParameter("@p_closedThursdays", xconf.ClosedThursdays);
                parameter[54] = _currentDb.CreateParameter("@p_closedFridays", xconf.ClosedFridays);
                parameter[55] = _currentDb.CreateParameter("@p_closedSaturdays", xconf.ClosedSaturdays);
                parameter[56] = _currentDb.CreateParameter("@p_closedSundays", xconf.ClosedSundays);
                parameter[57] = _currentDb.CreateParameter("@p_closeDayCashier", xconf.CloseDayCashier);
                parameter[58] = _currentDb.CreateParameter("@p_closeDaySendEmail", xconf.CloseDaySendEmail);
                parameter[59] = _currentDb.CreateParameter("@p_signatureHashManualPT", xconf.SignatureHashManualPT);
                parameter[60] = _currentDb.CreateParameter("@p_manualInvoiceCounter", xconf.ManualInvoiceCounter);
                parameter[61] = _currentDb.CreateParameter("@p_lastSessionClose", xconf.LastSessionClose);
                parameter[62] = _currentDb.CreateParameter("@p_autoCloseSession", xconf.AutoCloseSession);
                parameter[63] = _currentDb.CreateParameter("@p_autoCloseTime", xconf.AutoCloseTime);
                parameter[64] = _currentDb.CreateParameter("@p_famiXAlphaSort", xconf.FamixAlphaSort);
                parameter[65] = _currentDb.CreateParameter("@p_customerFields", xconf.CustomerFields);
                parameter[66] = _currentDb.CreateParameter("@p_businessDataGlobal", xconf.BusinessDataGlobal);
                parameter[67] = _currentDb.CreateParameter("@p_userPasswordRequired", xconf.UserPasswordRequired);
                parameter[68] = _currentDb.CreateParameter("@p_changeCustomerData", xconf.ChangeCustomerData);
                parameter[69] = _currentDb.CreateParameter("@p_serviceTxtTax", xconf.ServiceTxtTax);
                parameter[70] = _currentDb.CreateParameter("@p_salesManLine", xconf.SalesManLine);
                parameter[71] = _currentDb.CreateParameter("@p_cardPrefix", xconf.CardPrefix);
                parameter[72] = _currentDb.CreateParameter("@p_itemPrefix", xconf.ItemPrefix);
                parameter[73] = _currentDb.CreateParameter("@p_transactionHistory", xconf.TransactionHistory);
                // OpenTablesOnce and InitializedCardsOnly are always written as false, and
                // GetXConfig does not read them back into the entity.
                parameter[74] = _currentDb.CreateParameter("@p_openTablesOnce", false);
                parameter[75] = _currentDb.CreateParameter("@p_initializedCardsOnly", false);
                parameter[76] = _currentDb.CreateParameter("@p_serieCardsOnly", xconf.SerieCardsOnly);
                parameter[77] = _currentDb.CreateParameter("@p_customerLineDiscount", xconf.CustomerLineDiscount);
                parameter[78] = _currentDb.CreateParameter("@p_fixOffer", xconf.FixOffer);
                parameter[79] = _currentDb.CreateParameter("@p_maxOfferQty", xconf.MaxOfferQty);
                parameter[80] = _currentDb.CreateParameter("@p_deliveryTaxesGroupId", xconf.DeliveryTaxesGroupId);
                parameter[81] = _currentDb.CreateParameter("@p_taxCountryRegion", xconf.TaxCountryRegion);
                parameter[82] = _currentDb.CreateParameter("@p_businessModel", xconf.BizModel);
                parameter[83] = _currentDb.CreateParameter("@p_resetOrderCounter", xconf.ResetOrderCounter);
                parameter[84] = _currentDb.CreateParameter("@p_askNumberPersons", xconf.AskNumberPersons);
                parameter[85] = _currentDb.CreateParameter("@p_holdingTax", xconf.HoldingTax);
                parameter[86] = _currentDb.CreateParameter("@p_ordersById", xconf.OrdersById);
                parameter[87] = _currentDb.CreateParameter("@p_version", xconf.Version);
                parameter[88] = _currentDb.CreateParameter("@p_exclusiveBoards", xconf.ExclusiveBoards);
                // SyncStamp comes from the local clock at the moment of saving, not from the
                // entity. GetXConfig does not read it; GetCloudSyncStatus compares it with
                // CloudSyncStamp.
                parameter[89] = _currentDb.CreateParameter("@p_syncStamp", DateTime.Now);
                parameter[90] = _currentDb.CreateParameter("@p_usernameAT", xconf.UsernameAT);
                parameter[91] = _currentDb.CreateParameter("@p_passwordAT", xconf.PasswordAT);
                parameter[92] = _currentDb.CreateParameter("@p_useTransportationWS", xconf.UseTransportationWS);
                parameter[93] = _currentDb.CreateParameter("@p_lockAfterSCONTA", xconf.LockAfterSCONTA);
                parameter[94] = _currentDb.CreateParameter("@p_companyID", xconf.CompanyID);
                parameter[95] = _currentDb.CreateParameter("@p_updateLocation", xconf.UpdateLocation);
                parameter[96] = _currentDb.CreateParameter("@p_updateUser", xconf.UpdateUser);
                parameter[97] = _currentDb.CreateParameter("@p_updatePass", xconf.UpdatePass);
                parameter[98] = _currentDb.CreateParameter("@p_cloakIni", xconf.CloakIni);
                parameter[99] = _currentDb.CreateParameter("@p_cloakEnd", xconf.CloakEnd);
                parameter[100] = _currentDb.CreateParameter("@p_cloakIsExtra", xconf.CloakIsExtra);
                parameter[101] = _currentDb.CreateParameter("@p_cancelRequestByBar", xconf.CancelRequestByBar);
                parameter[102] = _currentDb.CreateParameter("@p_onlineStock", xconf.OnlineStock);
                parameter[103] = _currentDb.CreateParameter("@p_searchByGlassButton", xconf.SearchByGlassButton);
                parameter[104] = _currentDb.CreateParameter("@p_serviceTxTaxesId", xconf.ServiceTxTaxesId);
                parameter[105] = _currentDb.CreateParameter("@p_cashVatRegime", xconf.CashVatRegime);
                parameter[106] = _currentDb.CreateParameter("@p_deliveryServiceTax", xconf.DeliveryServiceTax);
                parameter[107] = _currentDb.CreateParameter("@p_regionId", xconf.RegionId);
                parameter[108] = _currentDb.CreateParameter("@p_printer21", xconf.Printer21);
                parameter[109] = _currentDb.CreateParameter("@p_printer22", xconf.Printer22);
                parameter[110] = _currentDb.CreateParameter("@p_printer23", xconf.Printer23);
                parameter[111] = _currentDb.CreateParameter("@p_serviceTaxAfterDiscount", xconf.ServiceTaxAfterDiscount);
                parameter[112] = _currentDb.CreateParameter("@p_usingServiceTax", xconf.UsingServiceTax);
                parameter[113] = _currentDb.CreateParameter("@p_serviceTaxType", xconf.ServiceTaxType);
                parameter[114] = _currentDb.CreateParameter("@p_serviceTaxRule", xconf.ServiceTaxRule);
                parameter[115] = _currentDb.CreateParameter("@p_iCDocumentTypeId", xconf.ICDocumentTypeId);
                parameter[116] = _currentDb.CreateParameter("@p_iCPriceLine", xconf.ICPriceLine);
                parameter[117] = _currentDb.CreateParameter("@p_iCPaymentTypeId", xconf.ICPaymentTypeId);
                parameter[118] = _currentDb.CreateParameter("@p_updateNetwork", xconf.UpdateNetwork);
                parameter[119] = _currentDb.CreateParameter("@p_manualMovementsCashier", xconf.ManualMovementsCashier);
                parameter[120] = _currentDb.CreateParameter("@p_secoundDefaultCurrency", xconf.SecoundDefaultCurrency);
                parameter[121] = _currentDb.CreateParameter("@p_printbyfiles", xconf.PrintByFiles);
                parameter[122] = _currentDb.CreateParameter("@p_orderCounterDelivery", xconf.OrderCounterDelivery);
                parameter[123] = _currentDb.CreateParameter("@p_printFreePass", xconf.PrintFreePass);
                // The Guid is written in its text form, the same form GetXConfig parses with new
                // Guid(string).
                parameter[124] = _currentDb.CreateParameter("@p_databaseIdentifier", xconf.DatabaseIdentifier.ToString());

                // The statement runs once with all 125 parameters; errors are logged and rethrown
                // to Save.
                _currentDb.ExecuteCommand(insertCommand, parameter);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Overwrites every mapped column of the row whose Id equals xconf.Id with the entity's
        /// values, using the same parameter set as Insert. On every update, OpenTablesOnce and
        /// InitializedCardsOnly are reset to false and SyncStamp to the current local time.
        /// </summary>
        private void Update(XConfigBE xconf)
        {
            DbParameter[] parameter = new DbParameter[125];

            // The SET list names each column once. Id appears only in the WHERE clause, so this
            // statement cannot move a row to another Id.
            string updateCommand = @"Update XConfig
                                    Set
                                        Session = @p_session,
                                        SessionDate = @p_sessionDate,
                                        OsDate = @p_osDate,
                                        InvoiceCounter = @p_invoiceCounter,
                                        SubtotalCounter = @p_subtotalCounter,
                                        DefaultSerie = @p_defaultSerie,
                                        DefaultPaymentType = @p_defaultPaymentType,
                                        DefaultCurrency = @p_defaultCurrency,
                                        SalePoint1 = @p_salePoint1,
                                        SalePoint2 = @p_salePoint2,
                                        SalePoint3 = @p_salePoint3,
                                        SalePoint4 = @p_salePoint4,
                                        SalePoint5 = @p_salePoint5,
                                        Printer1 = @p_printer1,
                                        Printer2 = @p_printer2,
                                        Printer3 = @p_printer3,
                                        Printer4 = @p_printer4,
                                        Printer5 = @p_printer5,
                                        Printer6 = @p_printer6,
                                        Printer7 = @p_printer7,
                                        Printer8 = @p_printer8,
                                        Printer9 = @p_printer9,
                                        Printer10 = @p_printer10,
                                        Printer11 = @p_printer11,
                                        Printer12 = @p_printer12,
                                        Printer13 = @p_printer13,
                                        Printer14 = @p_printer14,
                                        Printer15 = @p_printer15,
                                        Printer16 = @p_printer16,
                                        Printer17 = @p_printer17,
                                        Printer18 = @p_printer18,
                                        Printer19 = @p_printer19,
                                        Printer20 = @p_printer20,
                                        Language1 = @p_language1,
                                        LanguageIcon1 = @p_languageIcon1,
                                        Language2 = @p_language2,
                                        LanguageIcon2 = @p_languageIcon2,
                                        Language3 = @p_language3,
                                        LanguageIcon3 = @p_languageIcon3,
                                        Language4 = @p_language4,
                                        LanguageIcon4 = @p_languageIcon4,
                                        Language5 = @p_language5,
                                        LanguageIcon5 = @p_languageIcon5,
                                        SignatureHashPT = @p_signatureHashPT,
                                        SignatureVersionPT = @p_signatureVersionPT,
                                        OrderCounter = @p_orderCounter, 
                                        UpdateScript = @p_updateScript,
                                        SignatureHashSubPT = @p_signatureHashSubPT,
                                        Shift = @p_shift, 
                                        ClosedMondays = @p_closedMondays,
                                        ClosedTuesdays = @p_closedTuesdays,
                                        ClosedWednesdays = @p_closedWednesdays,
                                        ClosedThursdays = @p_closedThursdays,
                                        ClosedFridays = @p_closedFridays, 
                                        ClosedSaturdays = @p_closedSaturdays,
                                        ClosedSundays = @p_closedSundays,
                                        CloseDayCashier = @p_closeDayCashier,
                                        CloseDaySendEmail = @p_closeDaySendEmail, 
                                        SignatureHashManualPT = @p_signatureHashManualPT,
                                        ManualInvoiceCounter = @p_manualInvoiceCounter,
                                        LastSessionClose = @p_lastSessionClose, 
                                        AutoCloseSession = @p_autoCloseSession,
                                        AutoCloseTime = @p_autoCloseTime ,
                                        FamiXAlphaSort = @p_famiXAlphaSort,
                                        CustomerFields = @p_customerFields,
                                        BusinessDataGlobal = @p_businessDataGlobal,
                                        UserPasswordRequired = @p_userPasswordRequired,
                                        ChangeCustomerData = @p_changeCustomerData,
                                        ServiceTxtTax = @p_serviceTxtTax,
                                        SalesManLine = @p_salesManLine, 
                                        CardPrefix = @p_cardPrefix,
                                        ItemPrefix = @p_itemPrefix,
                                        TransactionHistory = @p_transactionHistory,
                                        OpenTablesOnce = @p_openTablesOnce ,
                                        InitializedCardsOnly = @p_initializedCardsOnly,
                                        SerieCardsOnly = @p_serieCardsOnly,
                                        CustomerLineDiscount = @p_customerLineDiscount,
                                        FixOffer = @p_fixOffer,
                                        MaxOfferQty = @p_maxOfferQty,
                                        DeliveryTaxesGroupId = @p_deliveryTaxesGroupId, 
                                        TaxCountryRegion = @p_taxCountryRegion,
                                        BusinessModel = @p_businessModel, 
                                        ResetOrderCounter = @p_resetOrderCounter, 
                                        AskNumberPersons = @p_askNumberPersons,
                                        HoldingTax = @p_holdingTax,
                                        OrdersById = @p_ordersById,
                                        Version = @p_version, 
                                        ExclusiveBoards = @p_exclusiveBoards, 
                                        SyncStamp = @p_syncStamp
                                       ,UsernameAT = @p_usernameAT
                                       ,PasswordAT = @p_passwordAT
                                       ,UseTransportationWS = @p_useTransportationWS
                                       ,LockAfterSCONTA = @p_lockAfterSCONTA
                                       ,CompanyID = @p_companyID
                                       ,UpdateLocation = @p_updateLocation
                                       ,UpdateUser = @p_updateUser
                                       ,UpdatePass = @p_updatePass
                                       ,CloakIni = @p_cloakIni
                                       ,CloakEnd = @p_cloakEnd
                                       ,CloakIsExtra = @p_cloakIsExtra 
                                       ,CancelRequestByBar = @p_cancelRequestByBar
                                       ,OnlineStock = @p_onlineStock
                                       ,SearchByGlassButton = @p_searchByGlassButton
                                       ,ServiceTxTaxesId = @p_serviceTxTaxesId 
                                        ,CashVatRegime = @p_cashVatRegime
                                       ,DeliveryServiceTax = @p_deliveryServiceTax 
                                       ,RegionId = @p_regionId
                                        ,Printer21 = @p_printer21
                                        ,Printer22 = @p_printer22
                                        ,Printer23 = @p_printer23 
                                        ,ServiceTaxAfterDiscount = @p_serviceTaxAfterDiscount
                                        ,UsingServiceTax = @p_usingServiceTax 
                                        ,ServiceTaxType = @p_serviceTaxType
                                        ,ServiceTaxRule = @p_serviceTaxRule 
                                        ,ICDocumentTypeId = @p_iCDocumentTypeId
                                        ,ICPriceLine = @p_iCPriceLine
                                        ,ICPaymentTypeId = @p_iCPaymentTypeId 
                                        ,UpdateNetwork = @p_updateNetwork
                                        ,ManualMovementsCashier = @p_manualMovementsCashier
                                        ,SecoundDefaultCurrency = @p_secoundDefaultCurrency
                                        ,PrintByFiles = @p_printByFiles
                                        ,OrderCounterDelivery = @p_orderCounterDelivery 
                                        ,PrintFreePass = @p_printFreePass
                                        ,DatabaseIdentifier = @p_databaseIdentifier
                                    Where
                                        Id = @p_id;";


            try
            {
                // Same names and values as in Insert. Some indices differ, such as
                // @p_updateNetwork at 108 here and 118 there; the SQL refers to parameters by
                // their @p_ names, so index order here need not follow Insert.
                parameter[0] = _currentDb.CreateParameter("@p_id", xconf.Id);
                parameter[1] = _currentDb.CreateParameter("@p_session", xconf.Session);
                parameter[2] = _currentDb.CreateParameter("@p_sessionDate", xconf.SessionDate);
                parameter[3] = _currentDb.CreateParameter("@p_invoiceCounter", xconf.InvoiceCounter);
                parameter[4] = _currentDb.CreateParameter("@p_defaultSerie", xconf.DefaultSerie);
                parameter[5] = _currentDb.CreateParameter("@p_defaultPaymentType", xconf.DefaultPaymentType);
                parameter[6] = _currentDb.CreateParameter("@p_salePoint1", xconf.SalePoint1);
                parameter[7] = _currentDb.CreateParameter("@p_salePoint2", xconf.SalePoint2);
                parameter[8] = _currentDb.CreateParameter("@p_salePoint3", xconf.SalePoint3);
                parameter[9] = _currentDb.CreateParameter("@p_salePoint4", xconf.SalePoint4);
                parameter[10] = _currentDb.CreateParameter("@p_salePoint5", xconf.SalePoint5);
                parameter[11] = _currentDb.CreateParameter("@p_printer1", xconf.Printer1);
                parameter[12] = _currentDb.CreateParameter("@p_printer2", xconf.Printer2);
                parameter[13] = _currentDb.CreateParameter("@p_printer3", xconf.Printer3);
                parameter[14] = _currentDb.CreateParameter("@p_printer4", xconf.Printer4);
                parameter[15] = _currentDb.CreateParameter("@p_printer5", xconf.Printer5);
                parameter[16] = _currentDb.CreateParameter("@p_printer6", xconf.Printer6);
                parameter[17] = _currentDb.CreateParameter("@p_printer7", xconf.Printer7);
                parameter[18] = _currentDb.CreateParameter("@p_printer8", xconf.Printer8);
                parameter[19] = _currentDb.CreateParameter("@p_printer9", xconf.Printer9);
                parameter[20] = _currentDb.CreateParameter("@p_printer10", xconf.Printer10);
                parameter[21] = _currentDb.CreateParameter("@p_printer11", xconf.Printer11);
                parameter[22] = _currentDb.CreateParameter("@p_printer12", xconf.Printer12);
                parameter[23] = _currentDb.CreateParameter("@p_printer13", xconf.Printer13);
                parameter[24] = _currentDb.CreateParameter("@p_printer14", xconf.Printer14);
                parameter[25] = _currentDb.CreateParameter("@p_printer15", xconf.Printer15);
                parameter[26] = _currentDb.CreateParameter("@p_printer16", xconf.Printer16);
                parameter[27] = _currentDb.CreateParameter("@p_printer17", xconf.Printer17);
                parameter[28] = _currentDb.CreateParameter("@p_printer18", xconf.Printer18);
                parameter[29] = _currentDb.CreateParameter("@p_printer19", xconf.Printer19);
                parameter[30] = _currentDb.CreateParameter("@p_printer20", xconf.Printer20);
                parameter[31] = _currentDb.CreateParameter("@p_language1", xconf.Language1);
                parameter[32] = _currentDb.CreateParameter("@p_languageIcon1", xconf.LanguageIcon1);
                parameter[33] = _currentDb.CreateParameter("@p_language2", xconf.Language2);
                parameter[34] = _currentDb.CreateParameter("@p_languageIcon2", xconf.LanguageIcon2);
                parameter[35] = _currentDb.CreateParameter("@p_language3", xconf.Language3);
                parameter[36] = _currentDb.CreateParameter("@p_languageIcon3", xconf.LanguageIcon3);
                parameter[37] = _currentDb.CreateParameter("@p_language4", xconf.Language4);
                parameter[38] = _currentDb.CreateParameter("@p_languageIcon4", xconf.LanguageIcon4);
                parameter[39] = _currentDb.CreateParameter("@p_language5", xconf.Language5);
                parameter[40] = _currentDb.CreateParameter("@p_languageIcon5", xconf.LanguageIcon5);
                parameter[41] = _currentDb.CreateParameter("@p_osDate", xconf.OsDate);
                parameter[42] = _currentDb.CreateParameter("@p_defaultCurrency", xconf.DefaultCurrency);
                parameter[43] = _currentDb.CreateParameter("@p_signatureHashPT", xconf.SignatureHashPT);
                parameter[44] = _currentDb.CreateParameter("@p_signatureVersionPT", xconf.SignatureVersionPT);
                parameter[45] = _currentDb.CreateParameter("@p_orderCounter", xconf.OrderCounter);
                parameter[46] = _currentDb.CreateParameter("@p_subtotalCounter", xconf.SubTotalCounter);
                parameter[47] = _currentDb.CreateParameter("@p_updateScript", xconf.UpdateScript);
                parameter[48] = _currentDb.CreateParameter("@p_signatureHashSubPT", xconf.SignatureHashSubPT);
                parameter[49] = _currentDb.CreateParameter("@p_shift", xconf.Shift);
                parameter[50] = _currentDb.CreateParameter("@p_closedMondays", xconf.ClosedMondays);
                parameter[51] = _currentDb.CreateParameter("@p_closedTuesdays", xconf.ClosedTuesdays);
                parameter[52] = _currentDb.CreateParameter("@p_closedWednesdays", xconf.ClosedWednesdays);
                parameter[53] = _currentDb.CreateParameter("@p_closedThursdays", xconf.ClosedThursdays);
                parameter[54] = _currentDb.CreateParameter("@p_closedFridays", xconf.ClosedFridays);
                parameter[55] = _currentDb.CreateParameter("@p_closedSaturdays", xconf.ClosedSaturdays);
                parameter[56] = _currentDb.CreateParameter("@p_closedSundays", xconf.ClosedSundays);
                parameter[57] = _currentDb.CreateParameter("@p_closeDayCashier", xconf.CloseDayCashier);
                parameter[58] = _currentDb.CreateParameter("@p_closeDaySendEmail", xconf.CloseDaySendEmail);
                parameter[59] = _currentDb.CreateParameter("@p_signatureHashManualPT", xconf.SignatureHashManualPT);
                parameter[60] = _currentDb.CreateParameter("@p_manualInvoiceCounter", xconf.ManualInvoiceCounter);
                parameter[61] = _currentDb.CreateParameter("@p_lastSessionClose", xconf.LastSessionClose);
                parameter[62] = _currentDb.CreateParameter("@p_autoCloseSession", xconf.AutoCloseSession);
                parameter[63] = _currentDb.CreateParameter("@p_autoCloseTime", xconf.AutoCloseTime);
                parameter[64] = _currentDb.CreateParameter("@p_famiXAlphaSort", xconf.FamixAlphaSort);
                parameter[65] = _currentDb.CreateParameter("@p_customerFields", xconf.CustomerFields);
                parameter[66] = _currentDb.CreateParameter("@p_businessDataGlobal", xconf.BusinessDataGlobal);
                parameter[67] = _currentDb.CreateParameter("@p_userPasswordRequired", xconf.UserPasswordRequired);
                parameter[68] = _currentDb.CreateParameter("@p_changeCustomerData", xconf.ChangeCustomerData);
                parameter[69] = _currentDb.CreateParameter("@p_serviceTxtTax", xconf.ServiceTxtTax);
                parameter[70] = _currentDb.CreateParameter("@p_salesManLine", xconf.SalesManLine);
                parameter[71] = _currentDb.CreateParameter("@p_cardPrefix", xconf.CardPrefix);
                parameter[72] = _currentDb.CreateParameter("@p_itemPrefix", xconf.ItemPrefix);
                parameter[73] = _currentDb.CreateParameter("@p_transactionHistory", xconf.TransactionHistory);
                parameter[74] = _currentDb.CreateParameter("@p_openTablesOnce", false);
                parameter[75] = _currentDb.CreateParameter("@p_initializedCardsOnly", false);
                parameter[76] = _currentDb.CreateParameter("@p_serieCardsOnly", xconf.SerieCardsOnly);
                parameter[77] = _currentDb.CreateParameter("@p_customerLineDiscount", xconf.CustomerLineDiscount);
                parameter[78] = _currentDb.CreateParameter("@p_fixOffer", xconf.FixOffer);
                parameter[79] = _currentDb.CreateParameter("@p_maxOfferQty", xconf.MaxOfferQty);
                parameter[80] = _currentDb.CreateParameter("@p_deliveryTaxesGroupId", xconf.DeliveryTaxesGroupId);
                parameter[81] = _currentDb.CreateParameter("@p_taxCountryRegion", xconf.TaxCountryRegion);
                parameter[82] = _currentDb.CreateParameter("@p_businessModel", xconf.BizModel);
                parameter[83] = _currentDb.CreateParameter("@p_resetOrderCounter", xconf.ResetOrderCounter);
                parameter[84] = _currentDb.CreateParameter("@p_askNumberPersons", xconf.AskNumberPersons);
                parameter[85] = _currentDb.CreateParameter("@p_holdingTax", xconf.HoldingTax);
                parameter[86] = _currentDb.CreateParameter("@p_ordersById", xconf.OrdersById);
                parameter[87] = _currentDb.CreateParameter("@p_version", xconf.Version);
                parameter[88] = _currentDb.CreateParameter("@p_exclusiveBoards", xconf.ExclusiveBoards);
                // A fresh local timestamp on every update, so saving an unchanged entity still
                // changes SyncStamp.
                parameter[89] = _currentDb.CreateParameter("@p_syncStamp", DateTime.Now);
                parameter[90] = _currentDb.CreateParameter("@p_usernameAT", xconf.UsernameAT);
                parameter[91] = _currentDb.CreateParameter("@p_passwordAT", xconf.PasswordAT);
                parameter[92] = _currentDb.CreateParameter("@p_useTransportationWS", xconf.UseTransportationWS);
                parameter[93] = _currentDb.CreateParameter("@p_lockAfterSCONTA", xconf.LockAfterSCONTA);
                parameter[94] = _currentDb.CreateParameter("@p_companyID", xconf.CompanyID);
                parameter[95] = _currentDb.CreateParameter("@p_updateLocation", xconf.UpdateLocation);
                parameter[96] = _currentDb.CreateParameter("@p_updateUser", xconf.UpdateUser);
                parameter[97] = _currentDb.CreateParameter("@p_updatePass", xconf.UpdatePass);
                parameter[98] = _currentDb.CreateParameter("@p_cloakIni", xconf.CloakIni);
                parameter[99] = _currentDb.CreateParameter("@p_cloakEnd", xconf.CloakEnd);
                parameter[100] = _currentDb.CreateParameter("@p_cloakIsExtra", xconf.CloakIsExtra);
                parameter[101] = _currentDb.CreateParameter("@p_cancelRequestByBar", xconf.CancelRequestByBar);
                parameter[102] = _currentDb.CreateParameter("@p_onlineStock", xconf.OnlineStock);
                parameter[103] = _currentDb.CreateParameter("@p_searchByGlassButton", xconf.SearchByGlassButton);
                parameter[104] = _currentDb.CreateParameter("@p_serviceTxTaxesId", xconf.ServiceTxTaxesId);
                parameter[105] = _currentDb.CreateParameter("@p_cashVatRegime", xconf.CashVatRegime);
                parameter[106] = _currentDb.CreateParameter("@p_deliveryServiceTax", xconf.DeliveryServiceTax);
                parameter[107] = _currentDb.CreateParameter("@p_regionId", xconf.RegionId);
                parameter[108] = _currentDb.CreateParameter("@p_updateNetwork", xconf.UpdateNetwork);
                parameter[109] = _currentDb.CreateParameter("@p_printer21", xconf.Printer21);
                parameter[110] = _currentDb.CreateParameter("@p_printer22", xconf.Printer22);
                parameter[111] = _currentDb.CreateParameter("@p_printer23", xconf.Printer23);
                parameter[112] = _currentDb.CreateParameter("@p_serviceTaxAfterDiscount", xconf.ServiceTaxAfterDiscount);
                parameter[113] = _currentDb.CreateParameter("@p_usingServiceTax", xconf.UsingServiceTax);
                parameter[114] = _currentDb.CreateParameter("@p_serviceTaxType", xconf.ServiceTaxType);
                parameter[115] = _currentDb.CreateParameter("@p_serviceTaxRule", xconf.ServiceTaxRule);
                parameter[116] = _currentDb.CreateParameter("@p_iCDocumentTypeId", xconf.ICDocumentTypeId);
                parameter[117] = _currentDb.CreateParameter("@p_iCPriceLine", xconf.ICPriceLine);
                parameter[118] = _currentDb.CreateParameter("@p_iCPaymentTypeId", xconf.ICPaymentTypeId);
                parameter[119] = _currentDb.CreateParameter("@p_manualMovementsCashier", xconf.ManualMovementsCashier);
                parameter[120] = _currentDb.CreateParameter("@p_secoundDefaultCurrency", xconf.SecoundDefaultCurrency);
                parameter[121] = _currentDb.CreateParameter("@p_printbyfiles", xconf.PrintByFiles);
                parameter[122] = _currentDb.CreateParameter("@p_orderCounterDelivery", xconf.OrderCounterDelivery);
                parameter[123] = _currentDb.CreateParameter("@p_printFreePass", xconf.PrintFreePass);
                parameter[124] = _currentDb.CreateParameter("@p_databaseIdentifier", xconf.DatabaseIdentifier.ToString());

                // When no row has the Id, the SQL update changes zero rows and raises no error of
                // its own.
                _currentDb.ExecuteCommand(updateCommand, parameter);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }


        #endregion
        #region IEntityProvider<XConfigBE> Members

        /// <summary>
        /// Filling an existing entity is not supported and always throws; use Get(int).
        /// </summary>
        public void Fill(XConfigBE Entity)
        {
            throw new NotSupportedException();
        }

        #endregion

        /// <summary>
        /// Returns the row count of XConfigTerminals. On any failure, such as a missing table or an
        /// unparsable count, the error is logged and 1 is returned instead of an exception.
        /// </summary>
        public Int32 NumberOfTerminals()
        {
            try
            {
                DataRow dramount = _currentDb.GetDataRow("select count(id) as Count from XConfigTerminals");

                // The count is read back through ToString and int.Parse, which accepts whatever
                // integer type the provider uses, for example a 64-bit 4 becomes "4" and then 4. A
                // null row makes the indexing throw into the catch.
                return int.Parse(dramount["Count"].ToString());
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return 1;
            }
        }

        /// <summary>
        /// Reports the highest Number and the latest CreationDate among DocumentsHeaders rows with
        /// Deleted = 0. Both out values are assigned on every path that does not throw. They are 0
        /// and the fallback date when there are no such rows, when no row comes back or when
        /// conversion fails.
        /// </summary>
        public void GetLastInvoiceNumberDate(out int invoiceNumber, out DateTime invoiceDate)
        {

            DataRow xrowNumber;
            // The two maxima are taken independently, so they can come from different rows.
            // Example: number 10 created on an earlier day and number 9 created on a later day
            // give 10 and the later day. Because max over no rows is null, ifnull supplies 0 and
            // the fallback date when no row qualifies.
            string sqlCommand = @"select
    ifnull(max(number),0) as number,
    ifnull(max(CreationDate),'1900-01-01') as creationdate
    from DocumentsHeaders
    where
        Deleted = 0; ";

            // Outside any try, so an exception from GetDataRow itself propagates to the caller.
            xrowNumber = _currentDb.GetDataRow(sqlCommand);

            if (xrowNumber != null)
            {
                try
                {
                    // Both values pass through ToString before conversion, so values stored as
                    // text and native values are handled the same way. Convert.ToDateTime parses
                    // with the current culture, the same culture ToString used to produce the
                    // text.
                    invoiceNumber = Convert.ToInt32(xrowNumber["number"].ToString());
                    invoiceDate = Convert.ToDateTime(xrowNumber["creationdate"].ToString());
                }
                catch (Exception ex)
                {
                    // Any conversion failure resets both values, not just the one that failed, and
                    // logs the error.
                    invoiceNumber = 0;
                    invoiceDate = new DateTime(1900, 1, 1);
                    Log.Write(ex);
                }
            }
            else
            {
                // A null row is treated like an empty table, without logging.
                invoiceNumber = 0;
                invoiceDate = new DateTime(1900, 1, 1);
            }
        }

        /// <summary>
        /// Builds the list of regions in region Id order, each with its country's description taken
        /// from a left join. A null table yields an empty list.
        /// </summary>
        private List<XConfigRegionBE> GetXConfigRegionList()
        {
            List<XConfigRegionBE> xconfigRegionList = new List<XConfigRegionBE>();
            // The region columns are qualified with XConfigRegions because both tables have Id and
            // Description; the country's description is aliased to CountryDescriptionHolder.
            string SqlCommand = "select XConfigRegions.Id as Id" +
                        ",XConfigRegions.KeyId as KeyId" +
                        ",XConfigRegions.CountryId as CountryId" +
                        ",XConfigRegions.Description as Description" +
                        ", XConfigCountries.Description as CountryDescriptionHolder" +
                     " from XConfigRegions left join XConfigCountries on XConfigRegions.CountryId = XConfigCountries.Id" +
                      " order by Id;";

            DataTable dtb = _currentDb.GetDataTable(SqlCommand);
            XConfigRegionBE XConfigR = null;
            if (dtb != null)
            {
                for (int i = 0; i < dtb.Rows.Count; i++)
                {

                    XConfigR = new XConfigRegionBE();
                    XConfigR.Id = Convert.ToInt32(dtb.Rows[i]["Id"].ToString());
                    XConfigR.KeyId = dtb.Rows[i]["KeyId"].ToString();
                    XConfigR.Description = dtb.Rows[i]["Description"].ToString();
                    // A region with no matching country still appears through the left join and
                    // gets an empty CountryDescriptionHolder, since DBNull.ToString() is empty. A
                    // null CountryId, however, makes Convert.ToInt32 throw on the empty string,
                    // and this method does not catch it.
                    XConfigR.CountryId = Convert.ToInt32(dtb.Rows[i]["CountryId"].ToString());
                    XConfigR.CountryDescriptionHolder = dtb.Rows[i]["CountryDescriptionHolder"].ToString();
                    xconfigRegionList.Add(XConfigR);
                }
            }

            return xconfigRegionList;
        }

        /// <summary>
        /// Stores number as the update-script level both in xconf and in the database row chosen by
        /// IniFile.ConfigID. The entity is changed first, so if the command throws, xconf already
        /// holds the new number while the row keeps the old one.
        /// </summary>
        public void UpdateScript(XConfigBE xconf, int number)
        {
            xconf.UpdateScript = number;

            DbParameter[] parameter = new DbParameter[2];
            parameter[0] = _currentDb.CreateParameter("@p_number", number);
            // The row is selected by IniFile.ConfigID, not by xconf.Id. If the two differ, the
            // entity changed above and the row updated here are different configurations.
            parameter[1] = _currentDb.CreateParameter("@p_id", IniFile.ConfigID);

            string cmd = "update xconfig set updatescript = @p_number where id = @p_id;";

            try
            {
                _currentDb.ExecuteCommand(cmd, parameter);
            }
            catch
            {
                // throw with no operand rethrows the same exception with its original stack trace;
                // nothing is logged here.
                throw;

            }





        }

        /// <summary>
        /// Adds 1 to OrderCounter of the row whose Id is IniFile.ConfigID and returns the new
        /// value, read back in the same command. Example: a stored 41 becomes 42, and 42 is
        /// returned. On any error the error is logged and 0 is returned.
        /// </summary>
        public Int32 GetAndIncrementOrderCounter()
        {
            DbParameter[] parameter = new DbParameter[1];
            parameter[0] = _currentDb.CreateParameter("@p_id", IniFile.ConfigID);

            // Two statements in one command: the update runs first, then the select reads the
            // value just incremented.
            string cmd = "update xconfig set OrderCounter = OrderCounter + 1 where Id = @p_id; Select OrderCounter from xconfig where Id = @p_id;";

            try
            {
                // Convert.ToInt32 accepts whatever integer type the provider returns for the
                // scalar, for example a 64-bit integer.
                return Convert.ToInt32(_currentDb.ExecuteScalarCommand(cmd, parameter));
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                // A 0 result therefore also covers failures to reach the database or to convert
                // the value.
                return 0;
            }
        }

    }
}
