/*
 * Reads one document body row from a MySQL table whose name the caller supplies, and maps its
 * columns onto a new DocumentBodyBE. The row is found either by Id or by matching five fields
 * copied from a filter object. The query text carries a <<WHERE>> token that is replaced with the
 * chosen clause, and the parameter array is sized to match that clause. GetDataRow runs the
 * finished query, and a null row makes the method return null. Most NULL columns become zero, an
 * empty string, a 1900-01-01 date or OfferMethod.None, while some are left at the entity's own
 * defaults.
 */
using MySqlConnector;
using System;
using System.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    public partial class MySqlDA : ISqlDA
    {

        /// <summary>
        /// Retrives the body details for a document
        /// </summary>
        public DocumentBodyBE DocumentBodySelect(int documentBodyId, string dataTable, DocumentBodyBE bodyFilter)
        {
            // item stays null unless a row comes back, and dr holds that row while its columns are
            // copied.
            DocumentBodyBE item = null;
            DataRow dr = null;
            // The array length must equal the number of @ parameters in the chosen clause: 1 for
            // the Id lookup, 5 for the filter. Adding a condition to the filter means raising the
            // 5 and filling the new slot in the same order.
            MySqlParameter[] ps = new MySqlParameter[bodyFilter != null ? 5 : 1];

            // The table name is joined into the text, so one column list serves whichever table
            // the caller names, and every column read below must stay in this select list. ifnull
            // turns NULL into 0 for SortKey, HoldingTaxValue, TotalHoldingTaxes and Commission,
            // and into 1 for CurrencyId, so the IsNull checks for those columns below do not fire
            // on NULLs stored in the table.
            string query = @"Select         Id, Session, Shift, SaleZoneAreaObjectId, SerieId, Number, SessionDate, CreationUserId,CreationDate, CloseUserId, CloseDate    , SortNumber, SortLevel, EntityKeyId, ItemKeyId, ItemGroupId, ItemDescription, ItemType, Quantity, RetailPrice    , TaxId, TaxValue, Discount, DiscountValue, TotalIncome, TotalTaxes, TotalDiscounts, HeaderDiscountAmount, Total, PaymentType    , Deleted, DeletedDate, OrderNumber, Terminal, NumDocCX, Bar, DocumentTypeId, IdShop, ReasonsCancellation, Observation, IsOffer, ifnull(SortKey,0) as SortKey     , ifnull(HoldingTaxValue,0) as HoldingTaxValue, ifnull(TotalHoldingTaxes,0) as TotalHoldingTaxes, ifnull(CurrencyId, 1) as CurrencyId, CurrencyRate    , PaymentDivisionDiscount, ServiceTaxValue, ServiceTaxUserId     , DocumentGuid, Guid, ParentGuid, NetPrice, OriginWarehouse, DestinationWarehouse, DiscountPercent1, DiscountPercent2, DiscountPercent3, TotalNetAmount, TotalTaxAmount, TotalAmount, TaxPointDate     , ifnull(Commission,0) as Commission     , StockFlow, StockBehavior, LastCostPrice, AverageCostPrice, TaxAmount, SecondTaxAmount,SecondTaxId, SecondTaxValue, Measure1, Measure2, Measure3     From " + dataTable + @"        <<WHERE>> ;";

            try
            {
                // A null filter selects by Id. When a filter is given, documentBodyId is not used
                // at all.
                if (bodyFilter == null)
                {
                    // The <<WHERE>> token must be replaced in both branches, because the token
                    // itself is not valid SQL.
                    query = query.Replace("<<WHERE>>", "    Where Id = @p_id");

                    ps[0] = new MySqlParameter("@p_id", documentBodyId);
                }
                else
                {
                    // Every condition is an equality joined by and, so a row matches only when all
                    // five columns equal the filter's values. By SQL rules, a column that is NULL
                    // in the table never matches here.
                    var filter = " where ItemKeyId = @p_itemKeyId and ItemDescription = @p_itemDescription and RetailPrice = @p_retailPrice and Discount = @p_discount and SaleZoneAreaObjectId = @p_saleZoneAreaObjectId";

                    // Each parameter name must match its @ name in the filter text, and the slots
                    // 0 to 4 fill the array sized above.
                    ps[0] = new MySqlParameter("@p_itemKeyId", bodyFilter.ItemKeyId);
                    ps[1] = new MySqlParameter("@p_itemDescription", bodyFilter.ItemDescription);
                    ps[2] = new MySqlParameter("@p_retailPrice", bodyFilter.RetailPrice);
                    ps[3] = new MySqlParameter("@p_discount", bodyFilter.Discount);
                    ps[4] = new MySqlParameter("@p_saleZoneAreaObjectId", bodyFilter.SaleZoneAreaObjectId);

                    query = query.Replace("<<WHERE>>", filter);
                }

                // The assembled query and its parameters go to GetDataRow. A null row skips the
                // mapping and leads to the null return at the end.
                dr = GetDataRow(query, ps);
                if (dr != null)
                {
                    #region Fill Data

                    // Properties that get no value below keep whatever the new entity starts with.
                    item = new DocumentBodyBE();

                    // Unlike most columns, Id has no else branch, so a NULL Id leaves the entity's
                    // default in place.
                    if (!dr.IsNull("Id"))
                        item.Id = Convert.ToInt32(dr["Id"].ToString());

                    if (!dr.IsNull("Session"))
                        item.Session = Convert.ToInt32(dr["Session"].ToString());
                    else
                        item.Session = 0;

                    if (!dr.IsNull("Shift"))
                        item.Shift = Convert.ToInt32(dr["Shift"].ToString());
                    else
                        item.Shift = 0;

                    if (!dr.IsNull("Terminal"))
                        item.Terminal = Convert.ToInt32(dr["Terminal"].ToString());
                    else
                        item.Terminal = 0;

                    if (!dr.IsNull("NumDocCX"))
                        item.NumDocCX = Convert.ToInt32(dr["NumDocCX"].ToString());
                    else
                        item.NumDocCX = 0;

                    if (!dr.IsNull("SaleZoneAreaObjectId"))
                        item.SaleZoneAreaObjectId = Convert.ToInt32(dr["SaleZoneAreaObjectId"].ToString());
                    else
                        item.SaleZoneAreaObjectId = 0;

                    if (!dr.IsNull("SerieId"))
                        item.SerieId = Convert.ToInt32(dr["SerieId"].ToString());
                    else
                        item.SerieId = 0;

                    if (!dr.IsNull("Number"))
                        item.Number = Convert.ToInt32(dr["Number"].ToString());
                    else
                        item.Number = 0;

                    if (!dr.IsNull("OrderNumber"))
                        item.OrderNumber = Convert.ToInt32(dr["OrderNumber"].ToString());
                    else
                        item.OrderNumber = 0;

                    // Dates are rebuilt from their text through Convert.ToDateTime, which parses
                    // with the current culture. A NULL gives the 1900-01-01 value that the other
                    // dates in this method also use.
                    if (!dr.IsNull("SessionDate"))
                        item.SessionDate = Convert.ToDateTime(dr["SessionDate"].ToString());
                    else
                        item.SessionDate = new DateTime(1900, 1, 1);

                    if (!dr.IsNull("CreationUserId"))
                        item.CreationUserId = Convert.ToInt32(dr["CreationUserId"].ToString());
                    else
                        item.CreationUserId = 0;

                    if (!dr.IsNull("CreationDate"))
                        item.CreationDate = Convert.ToDateTime(dr["CreationDate"].ToString());
                    else
                        item.CreationDate = new DateTime(1900, 1, 1);

                    if (!dr.IsNull("CloseUserId"))
                        item.CloseUserId = Convert.ToInt32(dr["CloseUserId"].ToString());
                    else
                        item.CloseUserId = 0;

                    // The CloseDate column fills the ClosedDate property, because the names differ
                    // by one letter.
                    if (!dr.IsNull("CloseDate"))
                        item.ClosedDate = Convert.ToDateTime(dr["CloseDate"].ToString());
                    else
                        item.ClosedDate = new DateTime(1900, 1, 1);

                    if (!dr.IsNull("SortNumber"))
                        item.SortNumber = Convert.ToInt32(dr["SortNumber"].ToString());
                    else
                        item.SortNumber = 0;

                    if (!dr.IsNull("SortLevel"))
                        item.SortLevel = Convert.ToInt32(dr["SortLevel"].ToString());
                    else
                        item.SortLevel = 0;

                    // Text columns turn NULL into an empty string, so callers reading EntityKeyId,
                    // ItemKeyId, ItemDescription, Discount and Observation get a non-null value.
                    if (!dr.IsNull("EntityKeyId"))
                        item.EntityKeyId = dr["EntityKeyId"].ToString();
                    else
                        item.EntityKeyId = "";

                    if (!dr.IsNull("ItemKeyId"))
                        item.ItemKeyId = dr["ItemKeyId"].ToString();
                    else
                        item.ItemKeyId = "";

                    if (!dr.IsNull("ItemGroupId"))
                        item.ItemGroupId = Convert.ToInt32(dr["ItemGroupId"].ToString());
                    else
                        item.ItemGroupId = 0;

                    if (!dr.IsNull("ItemDescription"))
                        item.ItemDescription = dr["ItemDescription"].ToString();
                    else
                        item.ItemDescription = "";

                    if (!dr.IsNull("ItemType"))
                        item.ItemType = Convert.ToInt32(dr["ItemType"].ToString());
                    else
                        item.ItemType = 0;

                    // Decimal columns are passed to StringUtils.StringToDecimal as text, not as
                    // their raw provider value.
                    if (!dr.IsNull("Quantity"))
                        item.Quantity = StringUtils.StringToDecimal(dr["Quantity"].ToString());
                    else
                        item.Quantity = 0;


                    if (!dr.IsNull("RetailPrice"))
                        item.RetailPrice = StringUtils.StringToDecimal(dr["RetailPrice"].ToString());
                    else
                        item.RetailPrice = 0;

                    if (!dr.IsNull("TaxId"))
                        item.TaxId = Convert.ToInt32(dr["TaxId"].ToString());
                    else
                        item.TaxId = 0;

                    if (!dr.IsNull("TaxValue"))
                        item.TaxValue = StringUtils.StringToDecimal(dr["TaxValue"].ToString());
                    else
                        item.TaxValue = 0;

                    // Discount is kept as text, while the numeric amount for it is read separately
                    // into DiscountValue.
                    if (!dr.IsNull("Discount"))
                        item.Discount = dr["Discount"].ToString();
                    else
                        item.Discount = "";

                    if (!dr.IsNull("DiscountValue"))
                        item.DiscountValue = StringUtils.StringToDecimal(dr["DiscountValue"].ToString());
                    else
                        item.DiscountValue = 0;

                    if (!dr.IsNull("TotalIncome"))
                        item.TotalIncome = StringUtils.StringToDecimal(dr["TotalIncome"].ToString());
                    else
                        item.TotalIncome = 0;

                    if (!dr.IsNull("TotalTaxes"))
                        item.TotalTaxes = StringUtils.StringToDecimal(dr["TotalTaxes"].ToString());
                    else
                        item.TotalTaxes = 0;

                    if (!dr.IsNull("TotalDiscounts"))
                        item.TotalDiscounts = StringUtils.StringToDecimal(dr["TotalDiscounts"].ToString());
                    else
                        item.TotalDiscounts = 0;

                    if (!dr.IsNull("HeaderDiscountAmount"))
                        item.HeaderDiscountAmount = StringUtils.StringToDecimal(dr["HeaderDiscountAmount"].ToString());
                    else
                        item.HeaderDiscountAmount = 0;

                    if (!dr.IsNull("Total"))
                        item.Total = StringUtils.StringToDecimal(dr["Total"].ToString());
                    else
                        item.Total = 0;

                    if (!dr.IsNull("PaymentType"))
                        item.PaymentType = Convert.ToInt32(dr["PaymentType"].ToString());
                    else
                        item.PaymentType = 0;

                    // Deleted is the only column handed to DbUtil.GetBoolean as a raw value rather
                    // than as text. It has no else branch, so NULL keeps the entity's default.
                    if (!dr.IsNull("Deleted"))
                        item.Deleted = DbUtil.GetBoolean(dr["Deleted"]);

                    if (!dr.IsNull("DeletedDate"))
                        item.DeletedDate = Convert.ToDateTime(dr["DeletedDate"].ToString());
                    else
                        item.DeletedDate = new DateTime(1900, 1, 1);

                    if (!dr.IsNull("Bar"))
                        item.Bar = Convert.ToInt32(dr["Bar"].ToString());
                    else
                        item.Bar = 0;

                    if (!dr.IsNull("DocumentTypeId"))
                        item.DocumentTypeId = Convert.ToInt32(dr["DocumentTypeId"].ToString());
                    else
                        item.DocumentTypeId = 0;

                    if (!dr.IsNull("IdShop"))
                        item.IdShop = Convert.ToInt32(dr["IdShop"].ToString());
                    else
                        item.IdShop = 0;

                    if (!dr.IsNull("ReasonsCancellation"))
                        item.ReasonsCancellation = Convert.ToInt32(dr["ReasonsCancellation"].ToString());
                    else
                        item.ReasonsCancellation = 0;

                    if (!dr.IsNull("Observation"))
                        item.Observation = dr["Observation"].ToString();
                    else
                        item.Observation = "";

                    // IsOffer is mapped by exact text. "2" gives Automatic and "1" gives Manual.
                    // Any other text, such as "0", "3" or "01", gives None, and so does NULL.
                    if (!dr.IsNull("IsOffer"))
                    {
                        var isOffer = dr["IsOffer"].ToString();
                        if (isOffer == "2")
                            item.IsOffer = OfferMethod.Automatic;
                        else if (isOffer == "1")
                            item.IsOffer = OfferMethod.Manual;
                        else
                            item.IsOffer = OfferMethod.None;
                    }
                    else
                        item.IsOffer = OfferMethod.None;

                    // Because the query wraps SortKey in ifnull, a stored NULL arrives here as 0
                    // and this branch sets SortKey to 0.
                    if (!dr.IsNull("SortKey"))
                        item.SortKey = Convert.ToInt32(dr["SortKey"].ToString());

                    // HoldingTaxValue and TotalHoldingTaxes are also wrapped in ifnull, so a
                    // stored NULL reaches StringToDecimal as a 0 value and not as NULL.
                    if (!dr.IsNull("HoldingTaxValue"))
                        item.HoldingTaxValue = StringUtils.StringToDecimal(dr["HoldingTaxValue"].ToString());
                    else
                        item.HoldingTaxValue = item.HoldingTaxValue;

                    if (!dr.IsNull("TotalHoldingTaxes"))
                        item.TotalHoldingTaxes = StringUtils.StringToDecimal(dr["TotalHoldingTaxes"].ToString());

                    // A NULL CurrencyId arrives as 1 because of the ifnull in the query, so the
                    // entity gets 1 rather than its default.
                    if (!dr.IsNull("CurrencyId"))
                        item.CurrencyId = Convert.ToInt32(dr["CurrencyId"].ToString());

                    // From CurrencyRate through AverageCostPrice there are no else branches. A
                    // NULL in any of these columns leaves the property at the entity's default
                    // instead of setting zero.
                    if (!dr.IsNull("CurrencyRate"))
                        item.CurrencyRate = StringUtils.StringToDecimal(dr["CurrencyRate"].ToString());

                    if (!dr.IsNull("PaymentDivisionDiscount"))
                        item.PaymentDivisionDiscount = StringUtils.StringToDecimal(dr["PaymentDivisionDiscount"].ToString());

                    if (!dr.IsNull("ServiceTaxValue"))
                        item.ServiceTaxValue = StringUtils.StringToDecimal(dr["ServiceTaxValue"].ToString());

                    if (!dr.IsNull("ServiceTaxUserId"))
                        item.ServiceTaxUserId = Convert.ToInt32(dr["ServiceTaxUserId"].ToString());

                    // Both NULL and empty text skip the parse for the three Guid columns. Any
                    // other text must be a valid Guid, or Guid.Parse throws a FormatException that
                    // the catch below logs.
                    if (!dr.IsNull("DocumentGuid") && !string.IsNullOrEmpty(dr["DocumentGuid"].ToString()))
                        item.DocumentGuid = Guid.Parse(dr["DocumentGuid"].ToString());

                    if (!dr.IsNull("Guid") && !string.IsNullOrEmpty(dr["Guid"].ToString()))
                        item.Guid = Guid.Parse(dr["Guid"].ToString());

                    if (!dr.IsNull("ParentGuid") && !string.IsNullOrEmpty(dr["ParentGuid"].ToString()))
                        item.ParentGuid = Guid.Parse(dr["ParentGuid"].ToString());

                    if (!dr.IsNull("NetPrice"))
                        item.NetPrice = StringUtils.StringToDecimal(dr["NetPrice"].ToString());


                    if (!dr.IsNull("OriginWarehouse"))
                        item.OriginWarehouse = Convert.ToInt32(dr["OriginWarehouse"].ToString());

                    if (!dr.IsNull("DestinationWarehouse"))
                        item.DestinationWarehouse = Convert.ToInt32(dr["DestinationWarehouse"].ToString());

                    if (!dr.IsNull("DiscountPercent1"))
                        item.DiscountPercent1 = StringUtils.StringToDecimal(dr["DiscountPercent1"].ToString());

                    if (!dr.IsNull("DiscountPercent2"))
                        item.DiscountPercent2 = StringUtils.StringToDecimal(dr["DiscountPercent2"].ToString());

                    if (!dr.IsNull("DiscountPercent3"))
                        item.DiscountPercent3 = StringUtils.StringToDecimal(dr["DiscountPercent3"].ToString());

                    if (!dr.IsNull("TotalNetAmount"))
                        item.TotalNetAmount = StringUtils.StringToDecimal(dr["TotalNetAmount"].ToString());

                    if (!dr.IsNull("TotalTaxAmount"))
                        item.TotalTaxAmount = StringUtils.StringToDecimal(dr["TotalTaxAmount"].ToString());

                    if (!dr.IsNull("TotalAmount"))
                        item.TotalAmount = StringUtils.StringToDecimal(dr["TotalAmount"].ToString());

                    // Unlike SessionDate, CreationDate, CloseDate and DeletedDate, a NULL
                    // TaxPointDate is not replaced with 1900-01-01. It keeps the entity's default.
                    if (!dr.IsNull("TaxPointDate"))
                        item.TaxPointDate = Convert.ToDateTime(dr["TaxPointDate"].ToString());

                    // Commission is wrapped in ifnull in the query, so a stored NULL arrives as 0
                    // and this check does not skip it.
                    if (!dr.IsNull("Commission"))
                        item.Commission = StringUtils.StringToDecimal(dr["Commission"].ToString());

                    if (!dr.IsNull("StockFlow"))
                        item.StockFlow = Convert.ToInt32(dr["StockFlow"].ToString());

                    if (!dr.IsNull("StockBehavior"))
                        item.StockBehavior = Convert.ToInt32(dr["StockBehavior"].ToString());

                    if (!dr.IsNull("LastCostPrice"))
                        item.LastCostPrice = StringUtils.StringToDecimal(dr["LastCostPrice"].ToString());

                    if (!dr.IsNull("AverageCostPrice"))
                        item.AverageCostPrice = StringUtils.StringToDecimal(dr["AverageCostPrice"].ToString());

                    // From TaxAmount through Measure3, a NULL again sets an explicit zero,
                    // matching the earlier numeric columns.
                    if (!dr.IsNull("TaxAmount"))
                        item.TaxAmount = StringUtils.StringToDecimal(dr["TaxAmount"].ToString());
                    else
                        item.TaxAmount = 0;

                    if (!dr.IsNull("SecondTaxAmount"))
                        item.SecondTaxAmount = StringUtils.StringToDecimal(dr["SecondTaxAmount"].ToString());
                    else
                        item.SecondTaxAmount = 0;

                    if (!dr.IsNull("SecondTaxId"))
                        item.SecondTaxId = Convert.ToInt32(dr["SecondTaxId"].ToString());
                    else
                        item.SecondTaxId = 0;

                    if (!dr.IsNull("SecondTaxValue"))
                        item.SecondTaxValue = StringUtils.StringToDecimal(dr["SecondTaxValue"].ToString());
                    else
                        item.SecondTaxValue = 0;

                    if (!dr.IsNull("Measure1"))
                        item.Measure1 = StringUtils.StringToDecimal(dr["Measure1"].ToString());
                    else
                        item.Measure1 = 0;

                    if (!dr.IsNull("Measure2"))
                        item.Measure2 = StringUtils.StringToDecimal(dr["Measure2"].ToString());
                    else
                        item.Measure2 = 0;

                    if (!dr.IsNull("Measure3"))
                        item.Measure3 = StringUtils.StringToDecimal(dr["Measure3"].ToString());
                    else
                        item.Measure3 = 0;

                    #endregion

                    // The entity is returned fully mapped. Any conversion that fails on the way
                    // out of the mapping throws instead of returning a partial item.
                    return item;
                }

                // This return is reached only when GetDataRow gave no row for the Id or the
                // filter.
                return null;
            }
            catch (Exception e1)
            {
                // Failures from the query, an integer or date conversion or a Guid parse are
                // written to the log first. They are then thrown again, so callers still receive
                // the exception.
                Log.Write(e1);
                throw e1;
            }
        }
    }
}
