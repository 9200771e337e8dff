/*
 * Reads the detail lines of one sale-zone object, or of all of them, from a document table named
 * by the caller and turns each row into a DocumentBodyBE. A SQL template is filled in three steps:
 * an object filter, an optional exclusion of ItemType 3 lines, and an ORDER BY chosen by the
 * terminal's DocumentSortMode. The finished query runs through Db.CurrentDatabase.GetDataTable.
 * Each resulting row is then copied column by column into a new entity, skipping NULL columns, and
 * the list keeps the query's row order. Any exception, whether from the query or from converting a
 * single value, is logged and makes the whole result null rather than a partial list.
 */
namespace RalnoRa.Data {
    public partial class MySqlDA : ISqlDA {
        /// <summary>
        /// dataTable is placed verbatim after FROM, so it must name a table that has every
        /// tmpDocTable column the SELECT lists; if a column is missing, the query fails and the
        /// method returns null. A table value above 0 restricts the result to that
        /// SaleZoneAreaObjectId, and withoutComplements drops lines whose ItemType is 3. The method
        /// returns an empty list when nothing matches and null when anything fails, so callers have
        /// to check for both.
        /// </summary>
        public System.Collections.Generic.List<RalnoRa.Entities.DocumentBodyBE> GetAllTableDocuments(string dataTable, int table, bool withoutComplements) {
            // The try covers both the query and the row mapping, so a conversion error in any one
            // row throws away the rows already mapped.
            try {
                // The three <<...>> placeholders are replaced below, and all of them must be
                // replaced before the query runs, or the literal markers reach MySQL and the query
                // fails. PrintItemOrder keeps a positive or NULL DocumentsPrintingOrder as it is
                // and turns 0 or a negative value into 999999999, so 5 stays 5 and 0 becomes
                // 999999999. WHERE 1 = 1 lets each optional filter start with AND.
                string q = @"
                    SELECT tmpDocTable.Id,
                        tmpDocTable.Session, 
                        tmpDocTable.Shift, 
                        tmpDocTable.SaleZoneAreaObjectId, 
                        tmpDocTable.DocumentTypeId,
                        tmpDocTable.SerieId, 
                        tmpDocTable.Terminal,
                        tmpDocTable.NumDocCX,
                        tmpDocTable.Number,
                        tmpDocTable.OrderNumber,
                        tmpDocTable.SessionDate,
                        tmpDocTable.CreationUserId,
                        tmpDocTable.CreationDate,
                        tmpDocTable.CloseUserId,
                        tmpDocTable.CloseDate,
                        tmpDocTable.SortNumber,
                        tmpDocTable.SortLevel,
                        tmpDocTable.EntityKeyId,
                        tmpDocTable.ItemKeyId,
                        tmpDocTable.ItemGroupId,
                        tmpDocTable.ItemDescription,
                        tmpDocTable.ItemType,
                        tmpDocTable.Quantity,
                        tmpDocTable.RetailPrice,
                        tmpDocTable.TaxId,
                        tmpDocTable.TaxValue,
                        tmpDocTable.Discount,
                        tmpDocTable.DiscountValue,
                        tmpDocTable.TotalIncome,
                        tmpDocTable.TotalTaxes,
                        tmpDocTable.TotalDiscounts,
                        tmpDocTable.Total, 
                        tmpDocTable.PaymentType,
                        tmpDocTable.Deleted,
                        tmpDocTable.DeletedDate,
                        tmpDocTable.Bar,
                        tmpDocTable.IdShop,
                        tmpDocTable.ReasonsCancellation,
                        tmpDocTable.Observation,
                        tmpDocTable.IsOffer,
                        case when IGroups.DocumentsPrintingOrder > 0 or  IGroups.DocumentsPrintingOrder is null
                        		then  IGroups.DocumentsPrintingOrder
                        		else 999999999 end AS PrintItemOrder,
                        ifnull(tmpDocTable.SortKey,0) as SortKey,
                        tmpDocTable.HoldingTaxValue,
                        tmpDocTable.TotalHoldingTaxes,
                        ifnull(tmpDocTable.CurrencyId, 1) as CurrencyId,
                        tmpDocTable.CurrencyRate,
                        ifnull(XConfigItemsUnits.Description,'') as ItemUnitDescription,
                        ifnull(XConfigItemsUnits.ShortName,'') as ItemUnit,
                        tmpDocTable.PaymentDivisionDiscount as PaymentDivisionDiscount,
                        tmpDocTable.ServiceTaxValue as ServiceTaxValue,
                        tmpDocTable.ServiceTaxUserId as ServiceTaxUserId,
                        tmpDocTable.DocumentGuid as DocumentGuid,
                        tmpDocTable.Guid as Guid,
                        tmpDocTable.ParentGuid as ParentGuid, 
                        tmpDocTable.NetPrice as NetPrice, 
                        tmpDocTable.OriginWarehouse as OriginWarehouse, 
                        tmpDocTable.DestinationWarehouse as DestinationWarehouse, 
                        tmpDocTable.DiscountPercent1 as DiscountPercent1,
                        tmpDocTable.DiscountPercent2 as DiscountPercent2,
                        tmpDocTable.DiscountPercent3 as DiscountPercent3,
                        tmpDocTable.TotalNetAmount as TotalNetAmount,
                        tmpDocTable.TotalTaxAmount as TotalTaxAmount,
                        tmpDocTable.TotalAmount as TotalAmount,
                        tmpDocTable.TaxPointDate as TaxPointDate,
                        tmpDocTable.HeaderDiscountAmount as HeaderDiscountAmount,
                        tmpDocTable.Commission as Commission,
                        tmpDocTable.StockFlow as StockFlow,
                        tmpDocTable.StockBehavior as StockBehavior,
                        tmpDocTable.LastCostPrice as LastCostPrice,
                        tmpDocTable.AverageCostPrice as AverageCostPrice,
                        tmpDocTable.TaxAmount,
                        tmpDocTable.SecondTaxAmount,
                        tmpDocTable.SecondTaxId,
                        tmpDocTable.SecondTaxValue,
                        tmpDocTable.Measure1,
                        tmpDocTable.Measure2,
                        tmpDocTable.Measure3,
                        tmpDocTable.ParentGuid,
                        itemattributedetails.AttributeCode
                    FROM " + dataTable + @" AS tmpDocTable 
                        LEFT JOIN ItemsGroups AS IGroups
                               ON tmpDocTable.ItemGroupId = IGroups.Id
                        LEFT JOIN Items on
                               tmpDocTable.ItemKeyId = Items.KeyId
                        LEFT JOIN XConfigItemsUnits on
                               Items.UnitOfSale = XConfigItemsUnits.Id
                        LEFT JOIN itemattributedetails ON
                                tmpDocTable.guid = itemattributedetails.DetailGuid
                        WHERE 1 = 1 <<SALEZONEAREAOBJECT>>
                            <<COMPLEMENTS>> 
                    ORDER BY <<SORTMODE>>;";
                // For table = 12 the marker becomes " AND SaleZoneAreaObjectId = 12". A value of 0
                // or below removes the marker, so lines of every object are returned.
                if (table > 0) {
                    q = q.Replace("<<SALEZONEAREAOBJECT>>", " AND SaleZoneAreaObjectId = " + table.ToString());
                } else {
                    q = q.Replace("<<SALEZONEAREAOBJECT>>", "");
                }

                // This filter starts with AND and relies on WHERE 1 = 1, so it stays valid whether
                // or not the object filter above was added. When withoutComplements is false, the
                // marker is replaced with an empty string and every ItemType is kept.
                q = q.Replace("<<COMPLEMENTS>>", withoutComplements ? "AND tmpDocTable.ItemType <> 3" : "");
                // The setting is evaluated on each call, so a changed DocumentSortMode affects the
                // next load. Mode 0 uses the layered order below, and any other value falls back
                // to plain Id order.
                if (RalnoRa.Utils.IniFile.TerminalConfiguration.DocumentSortMode == 0) {
                    // Rows sort first by the absolute SortLevel, so levels -2 and 2 fall into the
                    // same band. Inside a band, rows with SortLevel above 1 or below 0 sort by 0
                    // when ItemType is 4 or 6 and by Id otherwise. Those ItemType 4 and 6 rows
                    // therefore come ahead of rows in the same band whose Id is above 0. For
                    // levels 0 and 1 the inner CASE yields NULL, so the order there comes from the
                    // group's OrdersPrintingOrder, with 999998 for a missing group. Description
                    // breaks any remaining ties.
                    q = q.Replace("<<SORTMODE>>", @" Abs(tmpDocTable.SortLevel),
                            CASE WHEN (tmpDocTable.SortLevel > 1 OR tmpDocTable.SortLevel < 0) THEN
                                 CASE
                                     WHEN (tmpDocTable.ItemType = 4 OR tmpDocTable.ItemType = 6) THEN 0 ELSE tmpDocTable.Id END END,
                            ifnull(IGroups.OrdersPrintingOrder,999998),
                            tmpDocTable.ItemDescription");
                } else {
                    // Id order keeps the lines in the order they were inserted into the table,
                    // with no grouping by level or item group.
                    q = q.Replace("<<SORTMODE>>", " tmpDocTable.Id ");
                }

                // The whole result set is loaded into a DataTable before any mapping starts.
                System.Data.DataTable tdoc = Db.CurrentDatabase.GetDataTable(q);
                // The list is created even when no row comes back, so an empty result produces an
                // empty list and not null.
                System.Collections.Generic.List<RalnoRa.Entities.DocumentBodyBE> documents = new System.Collections.Generic.List<RalnoRa.Entities.DocumentBodyBE>();
                {
                    RalnoRa.Entities.DocumentBodyBE doc;
                    // Rows are mapped in index order, so the list keeps the ORDER BY chosen above.
                    for (int i = 0; i < tdoc.Rows.Count; i++) {
                        // Each row gets a fresh entity, so a column skipped as NULL keeps whatever
                        // value new DocumentBodyBE() gave that property.
                        doc = new RalnoRa.Entities.DocumentBodyBE();
                        System.Data.DataRow row = tdoc.Rows[i];

                        // Integer columns go through ToString and then Convert.ToInt32. Text that
                        // is not a whole number, such as "2.5", throws, and the whole call then
                        // ends with null.
                        if (!row.IsNull("Id")) {
                            doc.Id = System.Convert.ToInt32(row["Id"].ToString());
                        }

                        if (!row.IsNull("Session")) {
                            doc.Session = System.Convert.ToInt32(row["Session"].ToString());
                        }

                        if (!row.IsNull("Shift")) {
                            doc.Shift = System.Convert.ToInt32(row["Shift"].ToString());
                        }

                        if (!row.IsNull("SaleZoneAreaObjectId")) {
                            doc.SaleZoneAreaObjectId = System.Convert.ToInt32(row["SaleZoneAreaObjectId"].ToString());
                        }

                        if (!row.IsNull("DocumentTypeId")) {
                            doc.DocumentTypeId = System.Convert.ToInt32(row["DocumentTypeId"].ToString());
                        }

                        if (!row.IsNull("SerieId")) {
                            doc.SerieId = System.Convert.ToInt32(row["SerieId"].ToString());
                        }

                        if (!row.IsNull("Number")) {
                            doc.Number = System.Convert.ToInt32(row["Number"].ToString());
                        }

                        if (!row.IsNull("SessionDate")) {
                            // The date is turned into text and parsed back with
                            // Convert.ToDateTime, so the text form must be readable in the current
                            // culture.
                            doc.SessionDate = System.Convert.ToDateTime(row["SessionDate"].ToString());
                        }

                        if (!row.IsNull("CreationUserId")) {
                            doc.CreationUserId = System.Convert.ToInt32(row["CreationUserId"].ToString());
                        }

                        if (!row.IsNull("CloseUserId")) {
                            doc.CloseUserId = System.Convert.ToInt32(row["CloseUserId"].ToString());
                        }

                        if (!row.IsNull("SortNumber")) {
                            doc.SortNumber = System.Convert.ToInt32(row["SortNumber"].ToString());
                        }

                        if (!row.IsNull("SortLevel")) {
                            doc.SortLevel = System.Convert.ToInt32(row["SortLevel"].ToString());
                        }

                        if (!row.IsNull("EntityKeyId")) {
                            // Key columns are kept as strings and are not converted to numbers.
                            doc.EntityKeyId = row["EntityKeyId"].ToString();
                        }

                        if (!row.IsNull("ItemKeyId")) {
                            doc.ItemKeyId = row["ItemKeyId"].ToString();
                        }

                        if (!row.IsNull("ItemGroupId")) {
                            doc.ItemGroupId = System.Convert.ToInt32(row["ItemGroupId"].ToString());
                        }

                        if (!row.IsNull("ItemDescription")) {
                            doc.ItemDescription = row["ItemDescription"].ToString();
                        }

                        if (!row.IsNull("ItemType")) {
                            doc.ItemType = System.Convert.ToInt32(row["ItemType"].ToString());

                        }

                        if (!row.IsNull("Quantity")) {
                            // Decimal columns are passed to StringUtils.StringToDecimal in their
                            // text form, and the same pattern is repeated for every amount, price
                            // and percentage below.
                            doc.Quantity = RalnoRa.Utils.StringUtils.StringToDecimal(row["Quantity"].ToString());
                        }

                        if (!row.IsNull("RetailPrice")) {
                            doc.RetailPrice = RalnoRa.Utils.StringUtils.StringToDecimal(row["RetailPrice"].ToString());
                        }
                        if (!row.IsNull("TaxId")) {
                            doc.TaxId = System.Convert.ToInt32(row["TaxId"].ToString());
                        }

                        if (!row.IsNull("TaxValue")) {
                            doc.TaxValue = RalnoRa.Utils.StringUtils.StringToDecimal(row["TaxValue"].ToString());
                        }

                        if (!row.IsNull("Discount")) {
                            // Discount is copied as raw text, unlike DiscountValue, which is
                            // parsed as a decimal.
                            doc.Discount = row["Discount"].ToString();
                        }

                        if (!row.IsNull("DiscountValue")) {
                            doc.DiscountValue = RalnoRa.Utils.StringUtils.StringToDecimal(row["DiscountValue"].ToString());

                        }

                        if (!row.IsNull("TotalIncome")) {
                            doc.TotalIncome = RalnoRa.Utils.StringUtils.StringToDecimal(row["TotalIncome"].ToString());
                        }

                        if (!row.IsNull("TotalTaxes")) {
                            doc.TotalTaxes = RalnoRa.Utils.StringUtils.StringToDecimal(row["TotalTaxes"].ToString());
                        }

                        if (!row.IsNull("TotalDiscounts")) {
                            doc.TotalDiscounts = RalnoRa.Utils.StringUtils.StringToDecimal(row["TotalDiscounts"].ToString());
                        }

                        if (!row.IsNull("Total")) {
                            doc.Total = RalnoRa.Utils.StringUtils.StringToDecimal(row["Total"].ToString());
                        }

                        if (!row.IsNull("PaymentType")) {
                            doc.PaymentType = System.Convert.ToInt32(row["PaymentType"].ToString());
                        }

                        if (!row.IsNull("Deleted")) {
                            // Deleted passes the raw column value to DbUtil.GetBoolean, not its
                            // string form.
                            doc.Deleted = RalnoRa.Data.DbUtil.GetBoolean(row["Deleted"]);
                        }

                        if (!row.IsNull("OrderNumber")) {
                            doc.OrderNumber = System.Convert.ToInt32(row["OrderNumber"].ToString());
                        }

                        if (!row.IsNull("CreationDate")) {
                            doc.CreationDate = System.Convert.ToDateTime(row["CreationDate"].ToString());
                        }

                        if (!row.IsNull("CloseDate")) {
                            // The CloseDate column fills the ClosedDate property.
                            doc.ClosedDate = System.Convert.ToDateTime(row["CloseDate"].ToString());
                        }
                        if (!row.IsNull("DeletedDate")) {
                            doc.DeletedDate = System.Convert.ToDateTime(row["DeletedDate"].ToString());
                        }

                        if (!row.IsNull("Terminal")) {
                            doc.Terminal = System.Convert.ToInt32(row["Terminal"].ToString());
                        }

                        if (!row.IsNull("NumDocCX")) {
                            doc.NumDocCX = System.Convert.ToInt32(row["NumDocCX"].ToString());
                        }

                        if (!row.IsNull("Bar")) {
                            doc.Bar = System.Convert.ToInt32(row["Bar"].ToString());
                        }
                        if (!row.IsNull("IdShop")) {
                            doc.IdShop = System.Convert.ToInt32(row["IdShop"].ToString());
                        }
                        if (!row.IsNull("ReasonsCancellation")) {
                            doc.ReasonsCancellation = System.Convert.ToInt32(row["ReasonsCancellation"].ToString());
                        }
                        if (!row.IsNull("Observation")) {
                            doc.Observation = row["Observation"].ToString();
                        }
                        // A NULL IsOffer leaves the property at its default.
                        if (!row.IsNull("IsOffer")) {
                            // The value is compared as text: "2" maps to Automatic, "1" to Manual,
                            // and any other value, such as "0" or "5", to None.
                            var offerVal = row["IsOffer"].ToString();
                            if (offerVal == "2") {
                                doc.IsOffer = RalnoRa.Utils.OfferMethod.Automatic;
                            } else if (offerVal == "1") {
                                doc.IsOffer = RalnoRa.Utils.OfferMethod.Manual;
                            } else {
                                doc.IsOffer = RalnoRa.Utils.OfferMethod.None;
                            }
                        }
                        // The query wraps SortKey in ifnull(...,0), so this check always passes,
                        // and lines without a key get 0.
                        if (!row.IsNull("SortKey")) {
                            doc.SortKey = System.Convert.ToInt32(row["SortKey"].ToString());
                        }
                        if (!row.IsNull("HoldingTaxValue")) {
                            doc.HoldingTaxValue = RalnoRa.Utils.StringUtils.StringToDecimal(row["HoldingTaxValue"].ToString());
                        }
                        if (!row.IsNull("TotalHoldingTaxes")) {
                            doc.TotalHoldingTaxes = RalnoRa.Utils.StringUtils.StringToDecimal(row["TotalHoldingTaxes"].ToString());
                        }
                        // The query already substitutes 1 for a NULL CurrencyId, so lines with no
                        // currency come back with CurrencyId 1.
                        if (!row.IsNull("CurrencyId")) {
                            doc.CurrencyId = System.Convert.ToInt32(row["CurrencyId"].ToString());
                        }
                        // CurrencyRate has no SQL default, so a NULL rate leaves the property as
                        // the constructor set it.
                        if (!row.IsNull("CurrencyRate")) {
                            doc.CurrencyRate = RalnoRa.Utils.StringUtils.StringToDecimal(row["CurrencyRate"].ToString());
                        }
                        // The unit texts come through two LEFT JOINs, first to Items and then to
                        // XConfigItemsUnits, and are wrapped in ifnull(...,''). A line with no
                        // matching item or unit gets empty strings here, never NULL.
                        if (!row.IsNull("ItemUnitDescription")) {
                            // The unit description is stored in ItemUnitDescriptionHolder.
                            doc.ItemUnitDescriptionHolder = row["ItemUnitDescription"].ToString();
                        }
                        if (!row.IsNull("ItemUnit")) {
                            // The unit short name is stored in ItemUnitHolder.
                            doc.ItemUnitHolder = row["ItemUnit"].ToString();
                        }
                        if (!row.IsNull("PaymentDivisionDiscount")) {
                            doc.PaymentDivisionDiscount = RalnoRa.Utils.StringUtils.StringToDecimal(row["PaymentDivisionDiscount"].ToString());
                        }
                        if (!row.IsNull("ServiceTaxValue")) {
                            doc.ServiceTaxValue = RalnoRa.Utils.StringUtils.StringToDecimal(row["ServiceTaxValue"].ToString());
                        }
                        if (!row.IsNull("ServiceTaxUserId")) {
                            // ServiceTaxUserId is read as an integer like the other id columns, so
                            // non-numeric text ends the call with null.
                            doc.ServiceTaxUserId = System.Convert.ToInt32(row["ServiceTaxUserId"].ToString());
                        }
                        // Guid columns are read only when they hold non-empty text, so both NULL
                        // and '' leave the property untouched. Non-empty text must be in a format
                        // System.Guid accepts, or the constructor throws and the method returns
                        // null.
                        if (!row.IsNull("DocumentGuid") && !string.IsNullOrEmpty(row["DocumentGuid"].ToString())) {
                            doc.DocumentGuid = new System.Guid(row["DocumentGuid"].ToString());
                        }
                        // Guid is the column the itemattributedetails join matches on DetailGuid.
                        if (!row.IsNull("Guid") && !string.IsNullOrEmpty(row["Guid"].ToString())) {
                            doc.Guid = new System.Guid(row["Guid"].ToString());
                        }
                        if (!row.IsNull("ParentGuid") && !string.IsNullOrEmpty(row["ParentGuid"].ToString())) {
                            doc.ParentGuid = new System.Guid(row["ParentGuid"].ToString());
                        }
                        // NetPrice and the three DiscountPercent columns below are parsed with the
                        // same decimal helper as the other amounts.
                        if (!row.IsNull("NetPrice")) {
                            doc.NetPrice = RalnoRa.Utils.StringUtils.StringToDecimal(row["NetPrice"].ToString());
                        }
                        if (!row.IsNull("OriginWarehouse")) {
                            // Warehouse columns are read as integers.
                            doc.OriginWarehouse = System.Convert.ToInt32(row["OriginWarehouse"].ToString());
                        }
                        if (!row.IsNull("DestinationWarehouse")) {
                            doc.DestinationWarehouse = System.Convert.ToInt32(row["DestinationWarehouse"].ToString());
                        }
                        if (!row.IsNull("DiscountPercent1")) {
                            doc.DiscountPercent1 = RalnoRa.Utils.StringUtils.StringToDecimal(row["DiscountPercent1"].ToString());
                        }
                        if (!row.IsNull("DiscountPercent2")) {
                            doc.DiscountPercent2 = RalnoRa.Utils.StringUtils.StringToDecimal(row["DiscountPercent2"].ToString());
                        }
                        if (!row.IsNull("DiscountPercent3")) {
                            doc.DiscountPercent3 = RalnoRa.Utils.StringUtils.StringToDecimal(row["DiscountPercent3"].ToString());
                        }
                        // TotalNetAmount, TotalTaxAmount and TotalAmount are read separately from
                        // TotalIncome, TotalTaxes and Total above, and the two sets are not
                        // checked against each other here.
                        if (!row.IsNull("TotalNetAmount")) {
                            doc.TotalNetAmount = RalnoRa.Utils.StringUtils.StringToDecimal(row["TotalNetAmount"].ToString());
                        }
                        if (!row.IsNull("TotalTaxAmount")) {
                            doc.TotalTaxAmount = RalnoRa.Utils.StringUtils.StringToDecimal(row["TotalTaxAmount"].ToString());
                        }
                        if (!row.IsNull("TotalAmount")) {
                            doc.TotalAmount = RalnoRa.Utils.StringUtils.StringToDecimal(row["TotalAmount"].ToString());
                        }
                        // TaxPointDate is parsed through the same culture-dependent text round
                        // trip as the other dates.
                        if (!row.IsNull("TaxPointDate")) {
                            doc.TaxPointDate = System.Convert.ToDateTime(row["TaxPointDate"].ToString());
                        }
                        if (!row.IsNull("HeaderDiscountAmount")) {
                            doc.HeaderDiscountAmount = RalnoRa.Utils.StringUtils.StringToDecimal(row["HeaderDiscountAmount"].ToString());
                        }
                        if (!row.IsNull("Commission")) {
                            doc.Commission = RalnoRa.Utils.StringUtils.StringToDecimal(row["Commission"].ToString());
                        }
                        if (!row.IsNull("StockFlow")) {
                            // StockFlow and StockBehavior are copied as plain integers, with no
                            // check on their range.
                            doc.StockFlow = System.Convert.ToInt32(row["StockFlow"].ToString());
                        }
                        if (!row.IsNull("StockBehavior")) {
                            doc.StockBehavior = System.Convert.ToInt32(row["StockBehavior"].ToString());
                        }
                        // Both cost prices are read as decimals and, when NULL, keep their
                        // constructor values.
                        if (!row.IsNull("LastCostPrice")) {
                            doc.LastCostPrice = RalnoRa.Utils.StringUtils.StringToDecimal(row["LastCostPrice"].ToString());
                        }
                        if (!row.IsNull("AverageCostPrice")) {
                            doc.AverageCostPrice = RalnoRa.Utils.StringUtils.StringToDecimal(row["AverageCostPrice"].ToString());
                        }
                        if (!row.IsNull("TaxAmount")) {
                            doc.TaxAmount = RalnoRa.Utils.StringUtils.StringToDecimal(row["TaxAmount"].ToString());
                        }
                        if (!row.IsNull("SecondTaxAmount")) {
                            doc.SecondTaxAmount = RalnoRa.Utils.StringUtils.StringToDecimal(row["SecondTaxAmount"].ToString());
                        }
                        // SecondTaxId and SecondTaxValue are read independently, so a row can fill
                        // one and leave the other at its default.
                        if (!row.IsNull("SecondTaxId")) {
                            doc.SecondTaxId = System.Convert.ToInt32(row["SecondTaxId"].ToString());
                        }
                        if (!row.IsNull("SecondTaxValue")) {
                            doc.SecondTaxValue = RalnoRa.Utils.StringUtils.StringToDecimal(row["SecondTaxValue"].ToString());
                        }
                        // The three Measure columns are parsed as decimals, and each NULL one is
                        // skipped on its own.
                        if (!row.IsNull("Measure1")) {
                            doc.Measure1 = RalnoRa.Utils.StringUtils.StringToDecimal(row["Measure1"].ToString());
                        }
                        if (!row.IsNull("Measure2")) {
                            doc.Measure2 = RalnoRa.Utils.StringUtils.StringToDecimal(row["Measure2"].ToString());
                        }
                        if (!row.IsNull("Measure3")) {
                            doc.Measure3 = RalnoRa.Utils.StringUtils.StringToDecimal(row["Measure3"].ToString());
                        }
                        // AttributeCode comes from a LEFT JOIN on the line's Guid, so it is NULL,
                        // and is skipped, for lines with no attribute row.
                        if (!row.IsNull("AttributeCode")) {
                            // The column fills the AttributesCode property, whose name has an
                            // extra "s".
                            doc.AttributesCode = row["AttributeCode"].ToString();
                        }

                        if (!row.IsNull("ParentGuid") && !string.IsNullOrEmpty(row["ParentGuid"].ToString())) {
                            doc.ParentGuid = System.Guid.Parse(row["ParentGuid"].ToString());
                        }

                        // One entity is added per result row. If several itemattributedetails rows
                        // share a line's Guid, that line appears once for each of them, each copy
                        // with its own AttributesCode.
                        documents.Add(doc);
                    }
                }

                // The returned list keeps the row order of the query.
                return documents;
            } catch (System.Exception ex) {
                // The exception is written to the log before the method falls back to null, so the
                // cause of a null result can only be found there.
                RalnoRa.Utils.Log.Write(ex);
                // Null means the query or a conversion failed. An empty list means no line
                // matched.
                return null;
            }
        }
    }
}
