/*
 * Keeps a set of MySQL-style reporting views and a one-row session table in step with the
 * application database, and records the active session date that those views filter on. The first
 * access to Instance runs the constructor, which creates the session table and then creates or
 * upgrades the views. The views are rebuilt only when no stored config exists or a view is
 * missing, and a stored SqlVersion of 1 is moved on to 2. ChangeSessionDate rewrites the session
 * row and the saved config, so the date-filtered views then report on the new day. All SQL runs
 * through runSQLtransaction on one cached database handle.
 */
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.GC.Widgets.Standard;
using RalnoRa.Utils;
using System;

namespace RalnoRa.GC.Widgets
{
    /// <summary>
    /// Sealed with a private constructor, so the only instance comes from the Instance property.
    /// </summary>
    public sealed class DiscoSessionManager
    {

        #region CONTANTES

        #region SQL

        /// <summary>
        /// Script for the table that the views read their reporting date from; it creates the table
        /// only when absent, so running it on every start leaves existing rows alone.
        /// </summary>
        private string SQLSesionTableInitString
        {
            get
            {

                // Rows carry an id and a datetime; the code only ever reads and writes the row
                // with id 1.
                return @"
				    create table if not exists xddiscoonlinesession
				    (
					    id int not null,
					    session datetime
				    );
				    ";

            }

        }

        /// <summary>
        /// Script for schema version 1: it creates or replaces every view that CheckViews looks
        /// for, plus a helper view, each statement ending in a semicolon and all sent as one
        /// command.
        /// </summary>
        private string MainVersionSQL
        {
            get
            {

                // Layering: xdview_cardstatus and xdview_carddetails read the base tables, and
                // every other view aggregates one of those two, so they must be created in this
                // order. Card rows come from three sources: live cards dated by
                // XConfig.SessionDate, closed document headers whose close date matches the
                // session row, and history cards with no header on that day. In closed rows a
                // document type with CashierFlow 2 flips the sign of Total; for example, a total
                // of 12 becomes -12. xdview_cardstatus_count groups by card, status and date,
                // forcing status 2 and a CardCount of 1 for prepaid or internal-consumption cards.
                // A card with two closed rows of 10 and 5 therefore yields Total 15 and CardCount
                // 2. In the detail views, Total is quantity times retail price and TotalOffers is
                // the difference from the line total: quantity 2 at price 5 with line total 8
                // gives Total 10 and TotalOffers 2, so xdview_barstotal reports 8.
                return @"
				-- VIEW : Get Series Discount History Unique by Card and Serie
				create or replace view xdview_seriesdiscounthistory_unique_by_card_and_serie as 
				select 
					distinct
					sessionDate,
					serieId,
					name,
					salezoneareaobjectid,
					prepaidcards,
					internalconsumption
					from seriesdiscounthistory;

                -- VIEW CARD STATUS 
                create or replace view xdview_cardstatus as
                select distinct
	                c.Id as Id,
	                ifnull(sd.serieid, ifnull(sdRealTime.Id, 0)) as SerieId,
	                c.Status as Status,
	                date(XConfig.SessionDate) as SessionDate,
	                0 as Cashier,
	                c.Total,
					ifnull(sd.PrepaidCards, ifnull(sdRealTime.PrepaidCards, 0)) as PrepaidCards,
					ifnull(sd.InternalConsumption, ifnull(sdRealTime.InternalConsumption, 0)) as InternalConsumption,
					case when sd.InternalConsumption or sdRealTime.InternalConsumption then
		                c.Total
	                else
		                0
	                end as InternalConsumptionValue,
	                0 as Signed,
	                0 as SignedValue,
	                case when lc.KeyId is null then
		                0
	                else
		                1
	                end as Locked,
                    case when lc.KeyId is null then
		                0
	                else
		                c.Total
	                end as LockedValue,
					ifnull(sd.name, ifnull(sdRealTime.name, '')) as SerieName
	                from XConfigSaleZonesAreaObjects c
	                left join XConfig on
		                XConfig.Id = 1
	                left join LockedCards lc on
		                c.Id = lc.KeyId
	                left join documentsheaders dh on
		                c.Id = dh.SaleZoneAreaObjectId and
		                date(dh.creationdate) = date(XConfig.SessionDate)
                    left join seriesdiscounthistory sd on
						sd.documentguid =  dh.Guid
					left join SeriesDiscount sdRealTime on c.Id >= sdRealTime.StartSerie and c.Id <= sdRealTime.EndSerie and sdRealTime.Active = 1
	                where
		                not 
						( 
							( c.status = 2 and c.total = 0 and ( (sd.PrepaidCards is not null and sd.PrepaidCards = 0) or (sd.PrepaidCards is null and sdRealTime.PrepaidCards = 0 )) )	
							or c.status = 0
						)
                union all
                select
	                h.SaleZoneAreaObjectId as Id,
	                ifnull(sd.serieid, 0) as SerieId,
	                2 as Status,
	                date(h.CloseDate) as SessionDate,
	                h.Terminal as Cashier,
	                case when dt.cashierflow = 2 then -1 * h.Total else h.total end as Total,
	                ifnull(sd.PrepaidCards, 0) as PrepaidCards,
	                ifnull(sd.InternalConsumption, 0) as InternalConsumption,
	                case when sd.InternalConsumption = 1 then
		                case when dt.cashierflow = 2 then -1 * h.Total else h.total end
	                else
		                0
	                end as InternalConsumptionValue,
	                case when h.DiscountValue = 100 and ifnull(sd.PrepaidCards, 0) = 0 then
		                1
	                else
		                0
	                end as Signed,
	                case when h.DiscountValue = 100 and ifnull(sd.PrepaidCards, 0) = 0  then
		                case when dt.cashierflow = 2 then -1 * (round(h.TotalIncome + h.TotalTaxes,2)) else (round(h.TotalIncome + h.TotalTaxes,2)) end
	                else
		                0
	                end as SignedValue,
	                case when lc.KeyId is null then
		                0
	                else
		                1
	                end as Locked,
	                case when lc.KeyId is null then
		                0
	                else
		                case when dt.cashierflow = 2 then -1 * h.Total else h.total end
	                end as LockedValue,
					ifnull(sd.name, '') as SerieName
	                from DocumentsHeaders h	
	                left join XConfigDocumentsTypes dt on
		                h.DocumentTypeId = dt.Id
	                left join seriesdiscounthistory sd on
					      h.Guid = sd.documentguid
	                left join LockedCards lc on
		                h.SaleZoneAreaObjectId = lc.KeyId
	                where
		                (dt.CashierFlow = 1 or dt.CashierFlow = 2 or
		                sd.InternalConsumption = 1 ) and
		                date(h.CloseDate) = (select date(session) from xddiscoonlinesession where id=1)
	                union all
	                select
		                c.Id as Id,
		                ifnull(sd.serieid, ifnull(sdRealTime.Id, 0)) as SerieId,
		                c.Status as Status,
		                date(c.SessionDate) as SessionDate,
		                0 as Cashier,
		                c.Total,
		                ifnull(sd.PrepaidCards, ifnull(sdRealTime.PrepaidCards, 0)) as PrepaidCards,
						ifnull(sd.InternalConsumption, ifnull(sdRealTime.InternalConsumption, 0)) as InternalConsumption,
						case when sd.InternalConsumption or sdRealTime.InternalConsumption then
			                c.Total
		                else
			                0
		                end as InternalConsumptionValue,
		                0 as Signed,
		                0 as SignedValue,
		                case when lc.KeyId is null then
			                0
		                else
			                1
		                end as Locked,
		                case when lc.KeyId is null then
			                0
		                else
			                c.Total
		                end as LockedValue,
						ifnull(sd.name, ifnull(sdRealTime.name, '')) as SerieName
		                from XConfigSaleZonesAreaObjectsHistory c
		                left join LockedCards lc on
			                c.Id = lc.KeyId
		                left join documentsheaders h on
			                c.Id = h.SaleZoneAreaObjectId and
			                date(c.SessionDate) = date(h.CreationDate)
                        left join xdview_seriesdiscounthistory_unique_by_card_and_serie sd on
							c.Id = sd.salezoneareaobjectid and c.SessionDate = sd.sessiondate
						left join SeriesDiscount sdRealTime on c.Id >= sdRealTime.StartSerie and c.Id <= sdRealTime.EndSerie and sdRealTime.Active = 1
		                where
			                h.Id is null and
			                date(c.SessionDate) = (select date(session) from xddiscoonlinesession where id=1);
			
                -- VIEW CARD STATUS COUNT
                create or replace view xdview_cardstatus_count as
                select
	                Id,
	                SerieId,
	                case when (PrepaidCards = 1) then
		                2
	                else
		                Status
	                end as Status,
	                SessionDate,
	                sum(Total) as Total,
	                case when (PrepaidCards = 1 or InternalConsumption = 1) 
		                then 
			                1 
		                else 
			                count(id)
	                end as CardCount,
	                max(cast(PrepaidCards as signed)) as PrepaidCards,
	                max(cast(InternalConsumption as signed)) as InternalConsumption,
	                sum(InternalConsumptionValue) as InternalConsumptionValue,
	                max(cast(Signed as signed)) as Signed,
					sum(cast(Signed as signed)) as SignedCount,
	                sum(SignedValue) as SignedValue,
	                max(cast(Locked as signed)) as Locked,
	                sum(LockedValue) as LockedValue,
					SerieName
	                from xdview_cardstatus
	                group by
		                Id, 
		                case when PrepaidCards = 1 then 2 else Status end, 
		                SessionDate;

                -- VIEW DETAILS
                create or replace view xdview_carddetails as
                select
	                db.SaleZoneAreaObjectId,
	                ifnull(sd.Id, 0) as SerieId,
	                db.Bar as Bar,
	                1 as Status,
	                date(XConfig.SessionDate) as SessionDate,
	                cast(0 as signed) as DocumentTypeId,
	                cast(0 as signed) as DocumentSerieId,
	                cast(0 as signed) as DocumentNumber,
	                cast(0 as signed) as Cashier,
	                cast(0 as signed) as CashierFlow,
	                db.ItemKeyId,
	                db.Quantity as Quantity,
	                db.Quantity * db.RetailPrice as Total,
	                (db.quantity * db.retailprice) - db.Total as TotalOffers,
	                ifnull(sd.PrepaidCards, 0) as PrepaidCards,
	                ifnull(sd.InternalConsumption, 0) as InternalConsumption,
	                case when db.DiscountValue = 100 and ifnull(sd.PrepaidCards, 0) = 0 then
		                1
	                else
		                0
	                end as Signed,
	                case when lc.KeyId is null then
		                0
	                else
		                1
	                end as Locked	
	                from TmpDocumentsTables db
	                left join SeriesDiscount sd on
		                db.SaleZoneAreaObjectId >= sd.StartSerie and db.SaleZoneAreaObjectId <= sd.EndSerie and sd.Active = 1
	                left join LockedCards lc on
		                db.SaleZoneAreaObjectId = lc.KeyId
	                left join XConfig on
		                XConfig.Id = 1
                union all
                select
	                db.SaleZoneAreaObjectId,
	                ifnull(sd.Id, 0) as SerieId,
	                db.Bar as Bar,
	                1 as Status,
	                date(SessionDate) as SessionDate,
	                cast(0 as signed) as DocumentTypeId,
	                cast(0 as signed) as DocumentSerieId,
	                cast(0 as signed) as DocumentNumber,
	                cast(0 as signed) as Cashier,
	                cast(0 as signed) as CashierFlow,
	                db.ItemKeyId,
	                db.Quantity as Quantity,
	                db.Quantity * db.RetailPrice as Total,
	                ( db.quantity *  db.retailprice) - db.Total as TotalOffers,
	                ifnull(sd.PrepaidCards, 0) as PrepaidCards,
	                ifnull(sd.InternalConsumption, 0) as InternalConsumption,
	                case when db.DiscountValue = 100 and ifnull(sd.PrepaidCards, 0) = 0 then
		                1
	                else
		                0
	                end as Signed,
	                case when lc.KeyId is null then
		                0
	                else
		                1
	                end as Locked
	                from DocumentsBodysOpen db
	                left join SeriesDiscount sd on
		                db.SaleZoneAreaObjectId >= sd.StartSerie and db.SaleZoneAreaObjectId <= sd.EndSerie and sd.Active = 1
	                left join LockedCards lc on
		                db.SaleZoneAreaObjectId = lc.KeyId
	                where
		                date(SessionDate) = (select date(session) from xddiscoonlinesession where id=1)
                union all
                select
	                db.SaleZoneAreaObjectId,
	                ifnull(sd.serieid, 0) as SerieId,
	                db.Bar as Bar,
	                2 as Status,
	                date(db.SessionDate) as SessionDate,
	                db.DocumentTypeId as DocumentTypeId,
	                db.SerieId as DocumentSerieId,
	                db.Number as DocumentNumber,
	                dh.Terminal as Cashier,
	                dt.CashierFlow as CashierFlow,
	                db.ItemKeyId,
	                db.Quantity as Quantity,
	                db.Quantity * db.RetailPrice as Total,
	                (db.quantity *  db.retailprice) - db.Total as TotalOffers,
	                ifnull(sd.PrepaidCards, 0) as PrepaidCards,
	                ifnull(sd.InternalConsumption, 0) as InternalConsumption,
	                case when db.DiscountValue = 100 and ifnull(sd.PrepaidCards, 0) = 0  then
		                1
	                else
		                0
	                end as Signed,
	                case when lc.KeyId is null then
		                0
	                else
		                1
	                end as Locked
	                from DocumentsBodys db
	                left join seriesdiscounthistory sd on 
	                    db.documentguid = sd.documentguid
	                left join LockedCards lc on
		                db.SaleZoneAreaObjectId = lc.KeyId
	                left join XConfigDocumentsTypes dt on
		                db.DocumentTypeId = dt.Id
	                left join documentsheaders dh on
		                db.documenttypeid = dh.documenttypeid and
		                db.serieid = dh.serieid and
		                db.number = dh.number 
	                where
		                date(db.SessionDate) = (select date(session) from xddiscoonlinesession where id=1);
			
                -- VIEW TOTALS BY BAR
                create or replace view xdview_totalsbybar as
                select
	                SessionDate,
	                Bar,
	                sum(case when InternalConsumption = 1 then Total else cast(0 as decimal(18,6)) end) as TotalInternal,
	                sum(case when InternalConsumption = 1 then cast(0 as decimal(18,6)) else TotalOffers end) as TotalOffers,
	                sum(case when InternalConsumption = 1 then cast(0 as decimal(18,6)) else Total	end) as Total,
					sum(case when InternalConsumption = 0 and Signed = 1 then Total else cast(0 as decimal(18,6)) end) as TotalSigned
	                from xdview_carddetails
	                where
		                itemkeyid not in ('9002','9014','9015','9016')
	                group by bar, SessionDate;
		
                -- VIEW ALL BARS TOTAL
                create or replace view xdview_allbarstotals as
                select
	                sessiondate,
	                sum(TotalInternal) as TotalInternal,
	                sum(TotalOffers) as TotalOffers,
	                sum(Total) as Total
	                from xdview_totalsbybar
	                group by SessionDate;
		

                -- VIEW BARS TOTAL
                create or replace view xdview_barstotal as
                select
	                SessionDate,
	                Total - TotalOffers as Total
	                from xdview_allbarstotals
	                group by SessionDate;
		
		
                -- VIEW TOTALS BY CASHIER
                create or replace view xdview_totalsbycashier as
                select 
	                SessionDate,
	                Cashier,
	                sum(Total) as Total
	                from xdview_cardstatus
	                where
		                Cashier > 0 and
		                InternalConsumption = 0
	                group by
		                SessionDate, Cashier;
			
                -- VIEW TOTAL CASHIERS
                create or replace view xdview_totalcashiers as
                select
	                SessionDate,
	                sum(Total) as Total
	                from xdview_totalsbycashier;

                -- VIEW TOTAL BY SERIES
                create or replace view xdview_totalbyseries as
                select 
	                v.SessionDate as SessionDate,
	                v.SerieName as Name,
	                sum(v.cardcount) as CardCount,
	                sum(v.Total) as Total
	                from xdview_cardstatus_count v
	                group by
		                v.sessiondate, v.SerieId;
			
                -- VIEW TOTAL SERIES
                create or replace view xdview_totalseries as
                select
	                v.SessionDate as SessionDate,
	                sum(v.cardcount) as CardCount,
	                sum(v.total) as Total
	                from xdview_cardstatus_count v
	                group by v.sessiondate;
		
                -- VIEW TOTALENTRANCE
                create or replace view xdview_totalentrance as
                select 
	                SessionDate,
	                ifnull(sum(cardcount),0) as cardcount,
	                ifnull(sum(total),0) as total
	                from xdview_cardstatus_count
	                where
		                SerieId is not null and
		                IFNULL(InternalConsumption, 0) = 0
	                group by
		                SessionDate;
			
                -- VIEW TOTALPAID
                create or replace view xdview_totalpaid as 
                select
	                SessionDate,
	                ifnull(sum(cardcount),0) as cardcount,
	                ifnull(sum(total),0) as total
	                from xdview_cardstatus_count
	                where
		                SerieId is not null and
		                status = 2 and
		                InternalConsumption = 0
	                group by
		                SessionDate;
			
                -- VIEW TOTALNOTPAID
                create or replace view xdview_totalnotpaid as 
                select
	                SessionDate,
	                ifnull(sum(cardcount),0) as cardcount,
	                ifnull(sum(total),0) as total
	                from xdview_cardstatus_count
	                where
		                SerieId is not null and
						(status IS NULL OR STATUS <> 2)  and
						IFNULL(InternalConsumption, 0) = 0
	                group by
		                SessionDate;
			
                -- VIEW TOTALLOCKED
                create or replace view xdview_totallocked as
                select
	                SessionDate,
	                ifnull(sum(cardcount),0) as cardcount,
	                ifnull(sum(lockedvalue),0) as total
	                from xdview_cardstatus_count
	                where
		                SerieId is not null and
		                Locked = 1
	                group by
		                SessionDate;
			
                -- VIEW TOTALSIGNED
                create or replace view xdview_totalsigned as
                select
	                SessionDate,
	                ifnull(sum(signedcount),0) as cardcount,
	                ifnull(sum(signedvalue),0) as total
	                from xdview_cardstatus_count
	                where
		                SerieId is not null and
		                signed = 1
	                group by
		                SessionDate;

                -- VIEW TOTALINTERNAL
                create or replace view xdview_totalinternals as
                select
	                SessionDate,
	                ifnull(sum(cardcount),0) as cardcount,
	                ifnull(sum(internalconsumptionvalue),0) as total
	                from xdview_cardstatus_count
	                where
		                SerieId is not null and
		                InternalConsumption = 1
	                group by
		                SessionDate;		
			
                -- VIEW TOTAL MINCOSUMPTIONS
                create or replace view xdview_totalminconsumptions as
                select
	                SessionDate,
	                ifnull(count(itemkeyid),0) as cardcount,
	                ifnull(sum(total),0) as total
	                from xdview_carddetails
	                where
		                ItemKeyId = '9002' and
		                InternalConsumption = 0
	                group by
		                SessionDate;
			
                -- VIEW TOTAL PAIDENTRANCES
                create or replace view xdview_totalpaidentrances as
                select
	                SessionDate,
	                ifnull(count(itemkeyid),0) as cardcount,
	                ifnull(sum(total),0) as total
	                from xdview_carddetails
	                where
		                ItemKeyId = '9016'
	                group by
		                SessionDate;
			
                -- VIEW TOTAL 
                create or replace view xdview_totalcloaks as
                select
	                SessionDate,
	                ifnull(count(itemkeyid),0) as cardcount,
	                ifnull(sum(total),0) as total
	                from xdview_carddetails
	                where
		                ItemKeyId = '9014'
	                group by
		                SessionDate;";

            }

        }

        /// <summary>
        /// Script run by CreteOrUpdateDiscoSessionViews when the stored SqlVersion is 1; if it
        /// succeeds, the stored version becomes 2.
        /// </summary>
        private string SecondUpdatedVersion
        {
            get
            {
                return string.Empty;
            }
        }

        #endregion

        #region SINCRONIZACION

        /// <summary>
        /// Static lock object; in this class it is taken only inside CheckViews.
        /// </summary>
        private readonly static object locker = new object();

        #endregion

        #endregion

        #region PROPIEDADES

        /// <summary>
        /// Single instance, created lazily by Instance and kept for the life of the process.
        /// </summary>
        private static DiscoSessionManager _instance;

        /// <summary>
        /// Backing field for CurrentDb; it stays null until Db.CurrentDatabase is available.
        /// </summary>
        private DbUniversal _currentDb;
        /// <summary>
        /// Database handle used for every transaction, for view lookups and for the ConfigProvider
        /// calls that receive it.
        /// </summary>
        private DbUniversal CurrentDb
        {
            get
            {
                // When Db.CurrentDatabase is still null, nothing is cached and null is returned,
                // so a later call can pick up the database once it exists.
                if (_currentDb == null && Db.CurrentDatabase != null)
                {
                    // The result of Clone() is stored and reused, so every later operation in this
                    // class goes through the same handle.
                    _currentDb = Db.CurrentDatabase.Clone();
                }
                return _currentDb;
            }
        }

        /// <summary>
        /// Cached session config, filled by the Config getter or replaced in
        /// CreteOrUpdateDiscoSessionViews after the main script succeeds.
        /// </summary>
        private DiscoSessionConfig _config;
        /// <summary>
        /// Last date applied by ChangeSessionDate; it starts at DateTime's default value, so the
        /// first call with any real date is never skipped as unchanged.
        /// </summary>
        private DateTime _currentDateTime;

        #endregion

        #region OBTENCION INSTANCIA

        /// <summary>
        /// Lazily creates the manager on first read. Because the constructor runs SQL, that first
        /// read also touches the database.
        /// </summary>
        public static DiscoSessionManager Instance
        {

            get
            {
                // The check and the assignment are not under a lock.
                if (_instance == null)
                {
                    _instance = new DiscoSessionManager();
                }
                return _instance;
            }

        }

        #endregion

        #region CONSTRUCTORES

        /// <summary>
        /// Creating the instance both prepares the session table and makes sure the views exist at
        /// the current script version.
        /// </summary>
        private DiscoSessionManager()
        {

            // The views filter on xddiscoonlinesession, so they are built only after the table
            // script commits; if it fails, the view step is skipped and the error has already been
            // logged.
            if (runSQLtransaction(SQLSesionTableInitString))
            {
                CreteOrUpdateDiscoSessionViews();
            }

        }

        #endregion

        #region METODOS PRIVADOS

        /// <summary>
        /// Runs a script inside a transaction and turns any failure into a false result, so callers
        /// branch on the return value instead of catching exceptions.
        /// </summary>
        private bool runSQLtransaction(string query)
        {

            try
            {
                // Start, execute and commit happen in this order on the same handle; an exception
                // at any of these steps goes to the rollback path.
                CurrentDb.StartTransaction();
                CurrentDb.ExecuteCommand(query);
                CurrentDb.CommitTransaction();
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                // The rollback gets its own try block, so a failed rollback is logged and the
                // method still returns false rather than throwing.
                try
                {
                    // The null-conditional call covers the case where CurrentDb returned null,
                    // which is also what raised the original exception.
                    CurrentDb?.RollbackTransaction();
                }
                catch (Exception rollbackEx)
                {
                    Log.Write(rollbackEx);
                }
                // Reached only after the error is logged and a rollback attempted; the caller then
                // skips any version or config update.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Set by CheckViews; CreteOrUpdateDiscoSessionViews reads it to decide whether to query
        /// the database for the views at all.
        /// </summary>
        private bool _viewsChecked = false;
        /// <summary>
        /// Returns true only when every reporting view is found; &amp;&amp; stops at the first
        /// missing view, so not all lookups always run.
        /// </summary>
        public bool CheckViews()
        {
            // The flag is set before the lookups, and whatever they return, so
            // CreteOrUpdateDiscoSessionViews checks the views only once per instance. Later calls
            // rely on Config and SqlVersion alone.
            _viewsChecked = true;

            // Serialises concurrent callers of CheckViews around the shared handle.
            lock (locker)
            {

                // The names match the views in MainVersionSQL except the helper
                // xdview_seriesdiscounthistory_unique_by_card_and_serie, which is not checked.
                return CurrentDb.ViewExists("xdview_cardstatus") &&
                    CurrentDb.ViewExists("xdview_cardstatus_count") &&
                    CurrentDb.ViewExists("xdview_carddetails") &&
                    CurrentDb.ViewExists("xdview_totalsbybar") &&
                    CurrentDb.ViewExists("xdview_allbarstotals") &&
                    CurrentDb.ViewExists("xdview_barstotal") &&
                    CurrentDb.ViewExists("xdview_totalsbycashier") &&
                    CurrentDb.ViewExists("xdview_totalcashiers") &&
                    CurrentDb.ViewExists("xdview_totalbyseries") &&
                    CurrentDb.ViewExists("xdview_totalseries") &&
                    CurrentDb.ViewExists("xdview_totalentrance") &&
                    CurrentDb.ViewExists("xdview_totalpaid") &&
                    CurrentDb.ViewExists("xdview_totalnotpaid") &&
                    CurrentDb.ViewExists("xdview_totallocked") &&
                    CurrentDb.ViewExists("xdview_totalsigned") &&
                    CurrentDb.ViewExists("xdview_totalinternals") &&
                    CurrentDb.ViewExists("xdview_totalminconsumptions") &&
                    CurrentDb.ViewExists("xdview_totalpaidentrances") &&
                    CurrentDb.ViewExists("xdview_totalcloaks");
            }
        }

        #endregion

        #region METODOS PUBLICOS

        /// <summary>
        /// Brings the views to the current script version. With no stored config, or a missing view
        /// found on the first check, it runs the full script and saves version 1. With version 1
        /// stored, it runs the next script and saves version 2. With any other version it does
        /// nothing.
        /// </summary>
        public void CreteOrUpdateDiscoSessionViews()
        {

            // Config is read first. If it is null, the short-circuit skips CheckViews, leaves
            // _viewsChecked unchanged and goes straight to the rebuild.
            if (Config == null || (!_viewsChecked && !CheckViews()))
            {
                // The config is created and saved only after the script commits, so a failed
                // rebuild leaves the stored version as it was and the rebuild can run again next
                // time.
                if (runSQLtransaction(MainVersionSQL))
                {
                    // Replaces any loaded config with a new object, so only SqlVersion and
                    // SessionDate are set here before saving.
                    _config = new DiscoSessionConfig();
                    _config.SqlVersion = 1;
                    // The session date is saved in UTC.
                    _config.SessionDate = DateTime.UtcNow;

                    var provider = new ConfigProvider(CurrentDb);
                    provider.Save(_config);
                }
            }
            else if (_config.SqlVersion == 1)
            {
                // Reached only when Config is non-null, so _config is already loaded here.
                if (runSQLtransaction(SecondUpdatedVersion))
                {
                    // The version is raised only after the script reports success.
                    _config.SqlVersion = 2;
                    _config.SessionDate = DateTime.UtcNow;

                    var provider = new ConfigProvider(CurrentDb);
                    provider.Save(_config);
                }
            }

        }

        /// <summary>
        /// Stores a new reporting day for the views: it replaces the session row and saves the date
        /// in the config. Errors are logged and not rethrown, so callers get no signal of failure.
        /// </summary>
        public void ChangeSessionDate(DateTime currentDateTime)
        {

            // Only the date part is compared, so calls within the same day, whatever the time, do
            // nothing after the first success.
            if (_currentDateTime.Date == currentDateTime.Date)
            {
                return;
            }

            try
            {

                // Delete then insert keeps exactly one row with id 1, which every date-filtered
                // view reads with a subquery. Both statements run in one transaction.
                string query = "delete from xddiscoonlinesession where id = 1;insert into xddiscoonlinesession(id, session) values (1, '<<DATE>>');";
                // The date is built from Year, Month and Day as plain integers with the time fixed
                // at midnight, and then placed into the literal.
                query = query.Replace("<<DATE>>", currentDateTime.Year + "-" + currentDateTime.Month + "-" + currentDateTime.Day + " 00:00:00");

                // A failed transaction becomes an exception, so the config save and the cached
                // date are skipped and the outer catch logs it.
                if (!runSQLtransaction(query))
                {
                    throw new Exception("Error updating DiscoOnlineSession");
                }

                // Unlike the other ConfigProvider uses in this class, this one is built without
                // CurrentDb.
                var provider = new ConfigProvider();
                var config = Config;

                // The full DateTime, time included, is saved in the config, while the session
                // table holds only its date at midnight.
                config.SessionDate = currentDateTime;
                provider.Save(config);

                // Updated last, so if any earlier step fails the same date is tried again on the
                // next call.
                _currentDateTime = currentDateTime;
            }
            catch (Exception ex)
            {
                // Catches both the transaction failure thrown above and any error from the config
                // save.
                Log.Write(ex);
            }

        }

        #endregion

        #region CONFIGURACION

        /// <summary>
        /// Lazily loads the stored session config through ConfigProvider and returns null when none
        /// can be read. CreteOrUpdateDiscoSessionViews treats that null as a signal to rebuild.
        /// </summary>
        public DiscoSessionConfig Config
        {

            get
            {

                // Loading happens only while the cache is empty; once _config is set, it is
                // returned without touching the database.
                if (_config == null)
                {

                    // The provider uses the same cached handle as the transactions.
                    ConfigProvider cp = new ConfigProvider(CurrentDb);
                    _config = new DiscoSessionConfig();

                    // Get fills the new object in place and reports whether a stored config was
                    // found.
                    if (!cp.Get(_config))
                    {
                        // The caller sees null, but _config already holds the new, unfilled object
                        // at this point.
                        return null;
                    }

                }

                // Returns the cached object, so changes made through ChangeSessionDate or
                // CreteOrUpdateDiscoSessionViews show up here.
                return _config;
            }
        }

        #endregion

    }
}
