/*
 * Applies date- and terminal-limited sales campaigns to document lines, writing the resulting
 * discount percentage onto each line. ItemHasActiveCampaign tells the callers whether a campaign
 * covers an item, either by its key or by its group. VerifyPriceCampaign then compares the board's
 * stored quantity against each promo threshold and picks the percentage.
 * ApplyItemCampaignDiscounts writes that percentage into the stored lines of both temporary
 * tables. All lookups read the shared GlobalVars item list, campaign list and session
 * configuration, and the current terminal from IniFile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Business
{
    public class MobileCampaignsManager
    {
        /// <summary>
        /// Recalculates lines after their discount changes, and inserts or updates them in the
        /// temporary tables.
        /// </summary>
        private DocumentBodyBO _bodyController;

        public MobileCampaignsManager()
        {
            _bodyController = new DocumentBodyBO();
        }

        /// <summary>
        /// Sets the discount on the line being added and may split it in two, so that only the
        /// units reaching a campaign threshold carry the discount. VerifyPriceCampaign can also
        /// rewrite stored lines of the same item or group as a side effect.
        /// </summary>
        public void ApplyActiveCampaign(List<DocumentBodyBE> bodyList, DocumentBodyBE body)
        {
            bool itemHasCampaign = false;
            bool oneDuplicates = false;
            decimal discount = 0;
            decimal parcialQuantity = 0;
            decimal campaignQuantity; 
            
            // The second out value is the AfterQuantity flag of the first matching promo entry,
            // not a plain yes or no.
            if (ItemHasActiveCampaign(body.ItemKeyId, out itemHasCampaign, out campaignQuantity))
            {

                decimal reamainingQuantity = body.Quantity;
                // Matches the key ignoring case and surrounding spaces. SingleOrDefault throws if
                // more than one item matches.
                var item = GlobalVars.GlobalListItemBE.SingleOrDefault(o => (o.KeyId.Trim().ToUpper() == body.ItemKeyId.Trim().ToUpper()));

                if (item == null)
                    return;
                               
                // Splitting only happens when the promo is flagged AfterQuantity and more than one
                // unit is being added. Otherwise the whole quantity is priced in one call.
                if (reamainingQuantity > Decimal.One && itemHasCampaign)
                {

                    parcialQuantity = reamainingQuantity;
                    List<decimal> oneQuantity = new List<decimal>();

                    // Breaks the quantity into unit pieces with a fractional remainder, so 3.5
                    // becomes [1, 1, 1, 0.5]. parcialQuantity ends at zero, which the next loop
                    // relies on.
                    do
                    {
                        if(parcialQuantity - Decimal.One < Decimal.Zero)
                        {
                            oneQuantity.Add(parcialQuantity);
                            parcialQuantity -= parcialQuantity;
                        }
                        else
                        {
                            oneQuantity.Add(Decimal.One);
                            parcialQuantity -= Decimal.One;
                        }
                    } while (parcialQuantity > Decimal.Zero);

                    // Adds the pieces back one at a time until VerifyPriceCampaign returns a
                    // discount. For example, with 5 units and a threshold reached at 3, i=0 gives
                    // 1 and i=1 gives 2 with no discount. At i=2 the total is 3 and a discount is
                    // found, so parcialQuantity is set back to 2. If no piece ever triggers,
                    // discount stays 0 and parcialQuantity ends as the full quantity.
                    oneDuplicates = false;
                    for(int i = 0; i < oneQuantity.Count;i++)
                    {
                        parcialQuantity += oneQuantity[i];
                        discount = VerifyPriceCampaign(item, parcialQuantity, body.SaleZoneAreaObjectId, bodyList);

                        // The threshold is already reached by the first unit, so the whole line
                        // takes the discount and no split is made.
                        if (i == 0 && discount > 0)
                            break;

                        // Removes the triggering piece, so parcialQuantity holds only the units
                        // below the threshold, which go on a separate line.
                        if(discount > 0)
                        {
                            parcialQuantity -= oneQuantity[i];
                            oneDuplicates = true;
                            break;
                        }
                    }
                }
                else
                {
                    discount = VerifyPriceCampaign(item, reamainingQuantity, body.SaleZoneAreaObjectId, bodyList);
                }                
            }

            // The cloned line keeps the below-threshold units under a fresh SortKey and is stored
            // in the terminal's temporary body table before the original line is shrunk.
            if(oneDuplicates)
            {
                var newBody = body.Clone(true);
                newBody.SortKey = StringUtils.GetUniqueId(false);
                newBody.Quantity = parcialQuantity;

                _bodyController.CalculateBody(newBody);
                _bodyController.DbInsert(newBody, "tmpDocumentsBodys" + IniFile.Terminal.ToString());

                // In the example, the original line keeps 5 - 2 = 3 units. If the subtraction
                // leaves zero or less, the quantity is held at 1.
                body.Quantity -= parcialQuantity;
                if (body.Quantity <= 0)
                    body.Quantity = 1;
            }

            // A zero result leaves the line's existing discount untouched. The discount is stored
            // as the percentage's string form.
            if (discount > Decimal.Zero)
            {
                body.Discount = discount.ToString();
                _bodyController.CalculateBody(body);
            }
        }

        /// <summary>
        /// Returns the discount percentage of the first in-range campaign that has a promo entry
        /// for the item's key or group, or 0 if none applies. Thresholds are compared against the
        /// board's stored quantity plus the quantity being added. Several branches also push the
        /// percentage into stored lines through ApplyItemCampaignDiscounts.
        /// </summary>
        private decimal VerifyPriceCampaign(ItemBE itemBE, decimal quantity, int boardNumber, List<DocumentBodyBE> bodyList)
        {
            decimal discount = 0.00m;

            if (GlobalVars.GlobalListCampaign == null)
                return discount;

            XConfigBE _session = GlobalVars.GlobalXConfigBE;
            ItemStockProvider _stockProvider = new ItemStockProvider();

            if (GlobalVars.GlobalListCampaign.Count > 0)
            {
                foreach (SalesPromoBE campaign in GlobalVars.GlobalListCampaign)
                {
                    // Strips the time of day, so a campaign is active on both its start and end
                    // dates inclusive.
                    var sessionDate = new DateTime(_session.SessionDate.Year, _session.SessionDate.Month, _session.SessionDate.Day, 0, 0, 0);
                    var initialDate = new DateTime(campaign.InitialDate.Date.Year, campaign.InitialDate.Date.Month, campaign.InitialDate.Date.Day, 0, 0, 0);
                    var endDate = new DateTime(campaign.EndDate.Date.Year, campaign.EndDate.Date.Month, campaign.EndDate.Date.Day,0 ,0 ,0);

                    if (sessionDate >= initialDate && sessionDate <= endDate)
                    {
                        // An empty terminal list makes the campaign apply on every terminal.
                        if (campaign.TerminalList.Contains(IniFile.Terminal.ToString()) || campaign.TerminalList.Length == 0)
                        {
                            // For example, with 2 units already on the board and 1 being added,
                            // totalQuantity is 3. A promo with Quantity 3 then qualifies.
                            var totalQuantity = _stockProvider.GetBoardQuantityOfItemByKeyId(boardNumber, itemBE);
                            totalQuantity += quantity;

                            // An item-level promo is checked first. The first matching campaign
                            // ends the loop either way, and existing lines are only rewritten when
                            // the promo is not AfterQuantity.
                            if (campaign.PromoItems.Any(x => x.Id == itemBE.KeyId && x.Type == PromoType.Item && x.Quantity <= totalQuantity))
                            {
                                var promo = campaign.PromoItems.FirstOrDefault(x => x.Id == itemBE.KeyId && x.Type == PromoType.Item);
                                discount = promo.Percentage;

                                if(promo.AfterQuantity)
                                {
                                    break;
                                }
                                else
                                {
                                    ApplyItemCampaignDiscounts(itemBE, discount, boardNumber);
                                    break;
                                }
                            }
                            // The same check for a family promo keyed by the item's group id,
                            // still measured against this item's quantity alone.
                            if (campaign.PromoItems.Any(x => x.Id == itemBE.GroupId.ToString() && x.Type == PromoType.Family && x.Quantity <= totalQuantity))
                            {
                                var promo = campaign.PromoItems.FirstOrDefault(x => x.Id == itemBE.GroupId.ToString() && x.Type == PromoType.Family);
                                discount = promo.Percentage;
                                if(promo.AfterQuantity)
                                {
                                    break;
                                }
                                else
                                {
                                    ApplyItemCampaignDiscounts(itemBE, discount, boardNumber);
                                    break;
                                }                                 
                            }

                            // Reached when a family promo exists but this item's own quantity is
                            // below its threshold. The whole group's quantity on the board is then
                            // counted instead.
                            if (campaign.PromoItems.Any(x => x.Id == itemBE.GroupId.ToString() && x.Type == PromoType.Family))
                            {
                                decimal groupQuantity = _stockProvider.GetBoardQuantityOfItemGroupById(boardNumber, itemBE.GroupId);
                                groupQuantity += quantity;

                                // An item-level entry takes precedence over the family entry for
                                // the threshold and the percentage.
                                var itemPromo = campaign.PromoItems.FirstOrDefault(x => x.Id == itemBE.KeyId && x.Type == PromoType.Item);
                                if (itemPromo == null)
                                    itemPromo = campaign.PromoItems.FirstOrDefault(x => x.Id == itemBE.GroupId.ToString() && x.Type == PromoType.Family);

                                if (itemPromo != null && itemPromo.Quantity <= groupQuantity)
                                {
                                    discount = itemPromo.Percentage;
                                    ApplyItemCampaignDiscounts(itemBE, itemPromo.Percentage, boardNumber);

                                    if (itemPromo.AfterQuantity)
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        // When the promo is not AfterQuantity, every item in the
                                        // passed lines that belongs to the group is rewritten too,
                                        // so the whole family shares the discount once the group
                                        // threshold is met.
                                        var bodyListToBeChanged = bodyList.Where(o => o.ItemGroupId == itemBE.GroupId);
                                        ItemBE item = null;
                                        foreach(var db in bodyListToBeChanged)
                                        {
                                            item = GlobalVars.GlobalListItemBE.FirstOrDefault(o => o.KeyId.Equals(db.ItemKeyId, StringComparison.InvariantCultureIgnoreCase));
                                            if (item != null)
                                                ApplyItemCampaignDiscounts(item, itemPromo.Percentage, boardNumber);
                                        }
                                        break;
                                    }
                                }
                                else
                                {
                                    // The group threshold is not reached either, so this campaign
                                    // yields no discount and later campaigns are not checked.
                                    discount = 0;
                                    break;
                                }                                    
                            }                           
                        }
                    }
                }
            }

            return discount;
        }

        /// <summary>
        /// Sets the same discount on every stored line of the item for the given board, in the
        /// shared tables table and in the current terminal's body table. A null item does nothing,
        /// and a null result from either query skips that table.
        /// </summary>
        private void ApplyItemCampaignDiscounts(ItemBE item, decimal discount, int boardNumber)
        {
            if (item != null)
            {
                var allDocumentBody = Db.CurrentDatabase.GetAllDocumentBody("TmpDocumentsTables", boardNumber);

                if (allDocumentBody != null)
                {
                    for (int i = 0; i < allDocumentBody.Count; i++)
                    {
                        if (allDocumentBody[i].ItemKeyId.Equals(item.KeyId, StringComparison.InvariantCultureIgnoreCase))
                        {
                            allDocumentBody[i].Discount = discount.ToString();
                            _bodyController.CalculateBody(allDocumentBody[i]);
                            _bodyController.DbUpdate(allDocumentBody[i], "TmpDocumentsTables");
                        }
                    }
                }

                // The per-terminal table name is built from IniFile.Terminal, matching the table
                // ApplyActiveCampaign inserts into.
                allDocumentBody = Db.CurrentDatabase.GetAllDocumentBody("TmpDocumentsBodys" + IniFile.Terminal.ToString(), boardNumber);

                if (allDocumentBody != null)
                {
                    for (int i = 0; i < allDocumentBody.Count; i++)
                    {
                        if (allDocumentBody[i].ItemKeyId.Equals(item.KeyId, StringComparison.InvariantCultureIgnoreCase))
                        {
                            allDocumentBody[i].Discount = discount.ToString();
                            _bodyController.CalculateBody(allDocumentBody[i]);
                            _bodyController.DbUpdate(allDocumentBody[i], "TmpDocumentsBodys" + IniFile.Terminal.ToString());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Recomputes campaign discounts after a line has been voided, using only the quantities
        /// still stored on the board. Nothing is added to those quantities here. It returns early
        /// when the item has no active campaign, or when the first matching promo's threshold is
        /// zero or less.
        /// </summary>
        public void VerifyCampaignAndVoid(DocumentBodyBE body, int boardNumber, List<DocumentBodyBE> bodyList)
        {
            bool itemHaveCampaign;
            decimal campaignQuantity;
            ItemBE item = null;

            if (ItemHasActiveCampaign(body.ItemKeyId, out itemHaveCampaign, out campaignQuantity))
            {
                if (campaignQuantity <= decimal.Zero)
                    return;

                // Uses an exact, case-sensitive key match, unlike the trimmed, upper-cased lookup
                // in ApplyActiveCampaign.
                item = GlobalVars.GlobalListItemBE.FirstOrDefault(o => o.KeyId == body.ItemKeyId);
            }

            if (item == null)
                return;

            decimal discount = 0;
            XConfigBE _session = GlobalVars.GlobalXConfigBE;
            ItemStockProvider _stockProvider = new ItemStockProvider();

            if (GlobalVars.GlobalListCampaign.Count > 0)
            {
                foreach (SalesPromoBE campaign in GlobalVars.GlobalListCampaign)
                {
                    var sessionDate = new DateTime(_session.SessionDate.Year, _session.SessionDate.Month, _session.SessionDate.Day, 0, 0, 0);
                    var initialDate = new DateTime(campaign.InitialDate.Date.Year, campaign.InitialDate.Date.Month, campaign.InitialDate.Date.Day, 0, 0, 0);
                    var endDate = new DateTime(campaign.EndDate.Date.Year, campaign.EndDate.Date.Month, campaign.EndDate.Date.Day, 0, 0, 0);

                    if (sessionDate >= initialDate && sessionDate <= endDate)
                    {
                        if (campaign.TerminalList.Contains(IniFile.Terminal.ToString()) || campaign.TerminalList.Length == 0)
                        {
                            // The voided line is assumed to be gone, so the remaining board
                            // quantity decides whether the discount still holds.
                            var totalQuantity = _stockProvider.GetBoardQuantityOfItemByKeyId(boardNumber, item);

                            // When the item or family threshold is still met, the discount is
                            // reapplied to the item's lines and the method ends.
                            if (campaign.PromoItems.Any(x => x.Id == item.KeyId && x.Type == PromoType.Item && x.Quantity <= totalQuantity))
                            {
                                discount = campaign.PromoItems.FirstOrDefault(x => x.Id == item.KeyId && x.Type == PromoType.Item).Percentage;
                                ApplyItemCampaignDiscounts(item, discount, boardNumber);
                                return;
                            }
                            if (campaign.PromoItems.Any(x => x.Id == item.GroupId.ToString() && x.Type == PromoType.Family && x.Quantity <= totalQuantity))
                            {
                                discount = campaign.PromoItems.FirstOrDefault(x => x.Id == item.GroupId.ToString() && x.Type == PromoType.Family).Percentage;
                                ApplyItemCampaignDiscounts(item, discount, boardNumber);
                                return;
                            }

                            if (campaign.PromoItems.Any(x => x.Id == item.GroupId.ToString() && x.Type == PromoType.Family))
                            {
                                decimal groupQuantity = _stockProvider.GetBoardQuantityOfItemGroupById(boardNumber, item.GroupId);

                                var itemPromo = campaign.PromoItems.FirstOrDefault(x => x.Id == item.KeyId && x.Type == PromoType.Item);
                                if (itemPromo == null)
                                    itemPromo = campaign.PromoItems.FirstOrDefault(x => x.Id == item.GroupId.ToString() && x.Type == PromoType.Family);

                                if (itemPromo != null && itemPromo.Quantity <= groupQuantity)
                                {
                                    discount = itemPromo.Percentage;
                                    ApplyItemCampaignDiscounts(item, itemPromo.Percentage, boardNumber);

                                    if (itemPromo.AfterQuantity)
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        var bodyListToBeChanged = bodyList.Where(o => o.ItemGroupId == item.GroupId);
                                        ItemBE itemBE = null;
                                        foreach (var db in bodyListToBeChanged)
                                        {
                                            itemBE = GlobalVars.GlobalListItemBE.FirstOrDefault(o => o.KeyId.Equals(db.ItemKeyId, StringComparison.InvariantCultureIgnoreCase));
                                            if (itemBE != null)
                                                ApplyItemCampaignDiscounts(itemBE, itemPromo.Percentage, boardNumber);
                                        }
                                        break;
                                    }
                                }
                                else
                                {
                                    // The group has fallen below its threshold, so every distinct
                                    // item in the group of the voided line has its discount set to
                                    // 0. itemsDoneList keeps an item with several lines from being
                                    // rewritten more than once.
                                    List<string> itemsDoneList = new List<string>();

                                    foreach (var db in bodyList)
                                    {
                                        if (db.ItemGroupId == body.ItemGroupId && !itemsDoneList.Contains(db.ItemKeyId))
                                        {
                                            var itemBE = GlobalVars.GlobalListItemBE.FirstOrDefault(o => o.KeyId == db.ItemKeyId);
                                            if (itemBE != null)
                                            {
                                                ApplyItemCampaignDiscounts(itemBE, 0, boardNumber);
                                                itemsDoneList.Add(itemBE.KeyId);
                                            }
                                        }
                                    }
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resolves the key by exact match against the global item list and returns false for an
        /// unknown key. SingleOrDefault throws if the key appears twice.
        /// </summary>
        public bool ItemHasActiveCampaign(string itemKeyId, out bool isAfterQuantity, out decimal campaignQuantity)
        {
            isAfterQuantity = false;
            campaignQuantity = 0;

            var item = GlobalVars.GlobalListItemBE.SingleOrDefault(o => o.KeyId == itemKeyId);

            if (item == null)
                return false;

            return ItemHasActiveCampaign(item, out isAfterQuantity, out campaignQuantity);
        }

        /// <summary>
        /// Returns true for the first campaign whose dates include the session date and whose
        /// terminal list admits this terminal, when it has an entry for the item's key or group.
        /// That entry's AfterQuantity and Quantity are reported.
        /// </summary>
        public bool ItemHasActiveCampaign(ItemBE item, out bool isAfterQuantity, out decimal campaignQuantity)
        {
            isAfterQuantity = false;
            campaignQuantity = 0;

            if (GlobalVars.GlobalListCampaign != null)
            {
                if (GlobalVars.GlobalListCampaign.Count > 0)
                {
                    foreach (SalesPromoBE campaign in GlobalVars.GlobalListCampaign)
                    {
                        var sessionDate = new DateTime(GlobalVars.GlobalXConfigBE.SessionDate.Year, GlobalVars.GlobalXConfigBE.SessionDate.Month, GlobalVars.GlobalXConfigBE.SessionDate.Day, 0, 0, 0);
                        var initialDate = new DateTime(campaign.InitialDate.Date.Year, campaign.InitialDate.Date.Month, campaign.InitialDate.Date.Day, 0, 0, 0);
                        var endDate = new DateTime(campaign.EndDate.Date.Year, campaign.EndDate.Date.Month, campaign.EndDate.Date.Day, 0, 0, 0);

                        if (sessionDate >= initialDate && sessionDate <= endDate)
                        {
                            if (campaign.TerminalList.Contains(IniFile.Terminal.ToString()) || campaign.TerminalList.Length == 0)
                            {
                                // Item and family entries are collected together in the campaign's
                                // own order, so neither kind takes precedence here.
                                var lista = campaign.PromoItems.Where(x => (x.Id == item.KeyId && x.Type == PromoType.Item) || (x.Id == item.GroupId.ToString() && x.Type == PromoType.Family)).ToList();

                                if (lista != null && lista.Count > 0)
                                {
                                    // Only the first matching entry is reported, so with both an
                                    // item and a family entry the reported threshold depends on
                                    // list order.
                                    isAfterQuantity = lista[0].AfterQuantity;
                                    campaignQuantity = lista[0].Quantity;
                                    return true;
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }
    }
}
