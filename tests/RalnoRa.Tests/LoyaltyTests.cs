/*
 * Each test replaces global lists and settings in GlobalVars, and the fields snapshot them first.
 * xUnit builds one instance per test and calls Dispose after it, so each test's swaps are undone.
 * The points tests run PointSystemManager.GetPoints over the two-line document from Document, with
 * rules from Rule and ScriptRule. The campaign tests set GlobalListCampaign and the session date,
 * then ask MobileCampaignsManager about items. The discount test saves and reads rows through
 * AdvancedDiscountProvider on Db.CurrentDatabase.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using RalnoRa.Business;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// Loyalty points, campaigns and advanced discounts: PointSystemManager giving a document its points
    /// from the point rules in GlobalVars, MobileCampaignsManager finding the campaign of an item,
    /// AdvancedDiscountProvider on the program's own schema.
    /// </summary>
    [Collection("Widgets")]
    public class LoyaltyTests : IDisposable
    {
        /// <summary>
        /// Read when xUnit constructs the class for a test, before the test body swaps the globals.
        /// </summary>
        readonly List<PointsConfig> _oldRules = GlobalVars.GlobalPointSystemSettings.ConfigList;
        readonly List<Campaign> _oldCampaigns = GlobalVars.GlobalListCampaign;
        readonly XConfigBE _oldConfig = GlobalVars.GlobalXConfigBE;
        readonly List<ItemBE> _oldItems = GlobalVars.GlobalListItemBE;
        readonly Dictionary<string, ItemBE> _oldItemsByKey = GlobalVars.GlobalDictionaryItems;

        public void Dispose()
        {
            GlobalVars.GlobalPointSystemSettings.ConfigList = _oldRules;
            GlobalVars.GlobalListCampaign = _oldCampaigns;
            GlobalVars.GlobalXConfigBE = _oldConfig;
            GlobalVars.GlobalListItemBE = _oldItems;
            GlobalVars.GlobalDictionaryItems = _oldItemsByKey;
        }

        /// <summary>
        /// Two lines: family 5 with net 47 and quantity 2, and family 6 with net 100 and quantity
        /// 1. Every points figure in these tests comes from them.
        /// </summary>
        static SalesDocument Document()
        {
            return new SalesDocument
            {
                Details = new ObservableCollection<SalesDocumentDetail>
                {
                    new SalesDocumentDetail { ItemGroup = new ItemGroupBE { Id = 5 }, Quantity = 2, TotalNetAmount = 47m },
                    new SalesDocumentDetail { ItemGroup = new ItemGroupBE { Id = 6 }, Quantity = 1, TotalNetAmount = 100m },
                }
            };
        }

        /// <summary>
        /// Builds a rule giving PointsBase (1) point for each EachY (10) of net amount in one
        /// family. It runs from ten days ago until daysLeft days ahead, so a negative daysLeft
        /// makes a rule that has already ended. For family 5's line, 47 / 10 truncates to 4 points.
        /// </summary>
        static PointsConfig Rule(int order, int group, bool cumulative, int daysLeft = 1)
        {
            return new PointsConfig
            {
                Order = order, Active = true, Cumulative = cumulative, IsPreCompiled = true,
                StartDate = DateTime.Now.AddDays(-10), EndDate = DateTime.Now.AddDays(daysLeft),
                Criteria = new DefaultDetailsWithFamilySearchCriteria
                {
                    FormulaBase = FormulaBaseEnum.XForY, EachY = 10, PointsBase = 1, DetailField = DetailFieldsEnum.NetAmount,
                    SearchPool = new List<ItemGroupBE> { new ItemGroupBE { Id = group } }
                }
            };
        }

        /// <summary>
        /// Unlike Rule, the config holding this criteria leaves IsPreCompiled unset, and its
        /// expression uses Params[0] = 3. Over the document's quantities 2 and 1 that gives (2 + 1)
        /// × 3 = 9 points.
        /// </summary>
        class ScriptRule : IPointsCriteria
        {
            public string GetExpression() { return "foreach (var detail in Document.Details) TotalPoints += detail.Quantity * (decimal)Params[0];"; }
            public object[] GetParams() { return new object[] { 3m }; }
        }

        [Fact]
        public void DocumentGetsThePointsOfItsFamilyRule()
        {
            var manager = new PointSystemManager();
            GlobalVars.GlobalPointSystemSettings.ConfigList = new List<PointsConfig> { Rule(1, 5, true), Rule(2, 6, true, -1) };

            // 47 of family 5 at one point each 10, truncated; the rule of family 6 has ended.
            Assert.True(manager.HasPointsConfig());
            Assert.Equal(4m, manager.GetPoints(Document()));
        }

        [Fact]
        public void RulesRunInOrderAndANonCumulativeOneEndsTheCount()
        {
            var manager = new PointSystemManager();
            var script = new PointsConfig { Order = 3, Active = true, Cumulative = true, StartDate = DateTime.Now.AddDays(-1), EndDate = DateTime.Now.AddDays(1), Criteria = new ScriptRule() };
            // Order 1 (family 6: 100 at one point each 10) is not cumulative and gives points: the count ends there.
            GlobalVars.GlobalPointSystemSettings.ConfigList = new List<PointsConfig> { Rule(2, 5, true), Rule(1, 6, false), script };
            // List position differs from Order here. A pass in list order would start with family
            // 5 and give 4, not 10.
            Assert.Equal(10m, manager.GetPoints(Document()));

            // All cumulative: then family 5 and the script rule, compiled from its expression (3 points a unit).
            GlobalVars.GlobalPointSystemSettings.ConfigList = new List<PointsConfig> { Rule(2, 5, true), Rule(1, 6, true), script };
            Assert.Equal(10m + 4m + 9m, manager.GetPoints(Document()));
        }

        [Fact]
        public void AdvancedDiscountIsSavedReadBackInOrderAndUpdated()
        {
            var provider = new AdvancedDiscountProvider(Db.CurrentDatabase);
            // second carries every kind of stored field (terminals, dates, applies-to, two weekday
            // flags and a six-entry filter group) so the read back can check each. first is saved
            // after it with a lower Order, showing that GetAll sorts by Order and not by
            // insertion.
            var second = new AdvancedDiscount { Id = Guid.NewGuid(), Active = true, Description = "2nd", Order = 2, IncludedTerminals = new[] { 1, 2 }, StartDate = new DateTime(2026, 1, 1), EndDate = new DateTime(2026, 12, 31), AppliedTo = AdvancedDiscount.AppliesTo.Item, WeekDaysAvailability = WeekDay.Sunday | WeekDay.Tuesday };
            var first = new AdvancedDiscount { Id = Guid.NewGuid(), Description = "1st", Order = 1, IncludedTerminals = new int[0] };
            var target = new FilterCriteriaGroup { Operator = CriteriaOperatorType.Or };
            target.Items.AddRange(Enumerable.Range(1, 6).Select(i => new FilterCriteria { Field = "ItemGroupId", Condition = Conditions.Equal, Value = i.ToString() }));
            second.TargetObject = target;
            try
            {
                // Both new ids are saved with the flag true; the later re-save of an existing id
                // passes false.
                Assert.True(provider.Save(second, true));
                Assert.True(provider.Save(first, true));

                var all = provider.GetAll();
                Assert.Equal(new[] { "1st", "2nd" }, all.Select(d => d.Description));
                Assert.Equal(second.Id, all[1].Id);
                Assert.Equal(new[] { 1, 2 }, all[1].IncludedTerminals);
                Assert.Equal(AdvancedDiscount.AppliesTo.Item, all[1].AppliedTo);
                Assert.Equal(WeekDay.Sunday | WeekDay.Tuesday, all[1].WeekDaysAvailability);
                // Index 5 is the sixth criterion, built from i = 6. Its Value reads "6" only if
                // the group's items come back whole and in order.
                Assert.Equal("6", ((FilterCriteria)((FilterCriteriaGroup)all[1].TargetObject).Items[5]).Value);

                // Lowering second's Order to 0, below first's 1, must move it to the head of
                // GetAll after the update.
                second.Order = 0;
                second.WeekDaysAvailability = WeekDay.Monday;
                provider.Save(second, false);
                var stored = provider.Get(second.Id.ToString());
                Assert.Equal(second.Id, stored.Id);
                Assert.Equal(0, stored.Order);
                Assert.Equal(WeekDay.Monday, stored.WeekDaysAvailability);
                Assert.Equal("2nd", provider.GetAll()[0].Description);
            }
            finally
            {
                // Deleting in finally keeps both rows out of the database even when an assertion
                // fails.
                provider.Delete(second);
                provider.Delete(first);
            }
        }

        [Fact]
        public void CampaignCountsForItsItemOrFamilyOnItsDaysAndTerminals()
        {
            // The campaign runs from 18:00 on 1 March to 08:00 on 31 March. A 09:00 session on 1
            // March and a 23:00 session on 31 March still fall inside it.
            var promo = new SalesPromoBE
            {
                InitialDate = new DateTime(2026, 3, 1, 18, 0, 0), EndDate = new DateTime(2026, 3, 31, 8, 0, 0), TerminalList = "",
                PromoItems = new List<PromoObject> { new PromoObject { Id = "7", Type = PromoType.Family, Percentage = 10, Quantity = 3, AfterQuantity = true } }
            };
            GlobalVars.GlobalListCampaign = new List<Campaign> { promo };
            // The manager is judged on this session date, so these fixed dates give the same
            // results on whatever day the test runs.
            GlobalVars.GlobalXConfigBE = new XConfigBE { SessionDate = new DateTime(2026, 3, 1, 9, 0, 0) };
            var manager = new MobileCampaignsManager();
            bool afterQuantity;
            decimal quantity;

            // Whole days count, both ends included; the family's entry holds for its items only.
            Assert.True(manager.ItemHasActiveCampaign(new ItemBE { KeyId = "A1", GroupId = 7 }, out afterQuantity, out quantity));
            Assert.True(afterQuantity);
            Assert.Equal(3m, quantity);
            // Family 8 is not in the campaign, so the item gets nothing.
            Assert.False(manager.ItemHasActiveCampaign(new ItemBE { KeyId = "A2", GroupId = 8 }, out afterQuantity, out quantity));
            GlobalVars.GlobalXConfigBE.SessionDate = new DateTime(2026, 4, 1);
            // 1 April is one day past the end.
            Assert.False(manager.ItemHasActiveCampaign(new ItemBE { KeyId = "A1", GroupId = 7 }, out afterQuantity, out quantity));
            GlobalVars.GlobalXConfigBE.SessionDate = new DateTime(2026, 3, 31, 23, 0, 0);
            // An empty TerminalList put no terminal restriction on the earlier checks. A list
            // naming another terminal shuts this one out, and naming IniFile.Terminal lets it in
            // again.
            promo.TerminalList = "2";
            Assert.False(manager.ItemHasActiveCampaign(new ItemBE { KeyId = "A1", GroupId = 7 }, out afterQuantity, out quantity));
            promo.TerminalList = IniFile.Terminal.ToString();
            Assert.True(manager.ItemHasActiveCampaign(new ItemBE { KeyId = "A1", GroupId = 7 }, out afterQuantity, out quantity));

            // A stored campaign is read with what it discounts.
            Db.CurrentDatabase.ExecuteCommand("insert into Promo (Id, Description, InitialDate, EndDate, ShopDescription, TerminalList) values (1, 'Março', '2026-03-01', '2026-03-31', '', '');"
                + "insert into PromoObject (IdPromo, IdObject, ObjectType, Percentage) values (1, '7', 1, 10);");
            // The rows are deleted in finally right after LoadListPromos, so the tables are empty
            // again even if loading throws. The last assertion uses the list loaded into
            // GlobalVars, with the session still on 31 March.
            try
            {
                GlobalVars.LoadListPromos();
            }
            finally
            {
                Db.CurrentDatabase.ExecuteCommand("delete from PromoObject; delete from Promo;");
            }
            Assert.True(manager.ItemHasActiveCampaign(new ItemBE { KeyId = "A1", GroupId = 7 }, out afterQuantity, out quantity));
        }

        [Fact]
        public void CampaignCountsWhatTheBoardAlreadyHoldsInThisTerminalsTable()
        {
            // Sets up a one-day campaign on item B1 that needs a quantity of two and gives 10
            // percent.
            GlobalVars.GlobalListCampaign = new List<Campaign> { new SalesPromoBE
            {
                InitialDate = DateTime.Today, EndDate = DateTime.Today, TerminalList = "",
                PromoItems = new List<PromoObject> { new PromoObject { Id = "B1", Type = PromoType.Item, Percentage = 10, Quantity = 2 } }
            } };
            GlobalVars.GlobalXConfigBE = new XConfigBE { SessionDate = DateTime.Today };
            // B1 is put in GlobalListItemBE and the item dictionary is replaced with an empty one,
            // so the item is known only through the list.
            GlobalVars.GlobalListItemBE = new List<ItemBE> { new ItemBE { KeyId = "B1", GroupId = 7 } };
            GlobalVars.GlobalDictionaryItems = new Dictionary<string, ItemBE>();
            // The body table's name ends with IniFile.Terminal, and its rows are read back by the
            // area id 41.
            string table = "TmpDocumentsBodys" + IniFile.Terminal;
            new DocumentBodyBO().DbInsert(new DocumentBodyBE { ItemKeyId = "B1", EntityKeyId = "0", Quantity = 1, SaleZoneAreaObjectId = 41 }, table);

            // One on the board and one more reach the campaign's quantity of two.
            var body = new DocumentBodyBE { ItemKeyId = "B1", Quantity = 1, SaleZoneAreaObjectId = 41 };
            // The discount lands on the new line and on the row already stored for area 41. Single
            // also shows that this row is still the only one there.
            new MobileCampaignsManager().ApplyActiveCampaign(new List<DocumentBodyBE> { body }, body);
            Assert.Equal(10m, StringUtils.StringToDecimal(body.Discount));
            Assert.Equal(10m, StringUtils.StringToDecimal(Db.CurrentDatabase.GetAllDocumentBody(table, 41).Single().Discount));
        }
    }
}
