/*
 * Turns an order response in JSON into a list of Order objects, one per entry under "orders".
 * GetOrders parses the text. For each entry it builds the header and the customer details from
 * extraInfo. It also builds an AmTable, named from the entry key, which may be renamed by an order
 * type. RecursiveFamily then walks the family tree under each order table. With
 * ManageRecursiveFamily and SetupCurrentAmRelation it attaches families, menus, items and
 * complements either to their parent relation or to a top-level list, carrying a count multiplier
 * down from menus.
 */
using System;
using System.Collections.Generic;
using RalnoRa.Entities.AirMenu;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using RalnoRa.Utils;
using RalnoRa.Entities;
using Localization = RalnoRa.Utils.Localization.Localization;

namespace RalnoRa.Business
{
    /// <summary>
    /// Holds no state of its own; each call works only on the JSON it is given, plus the global
    /// item dictionary, the reserved item list and the licence country.
    /// </summary>
    public class AirMenuOrderMapper
    {
        public List<Order> GetOrders(string responseOrder)
        {
            var orders = new List<Order>();
            var fullOrders = GetJObjectFromResponse(responseOrder);

            var tables = fullOrders["orders"];

            // Each child of "orders" is keyed by its table name. GetOrderTables uses that key to
            // fetch the entry's value. Element 0 of that value supplies the header and extraInfo,
            // while every element feeds the family list.
            foreach (var tableBase in tables)
            {
                var orderTables = GetOrderTables(tables, tableBase);
                var table = orderTables[0];
                // The table name is the first value read from the entry's text, its key;
                // BuildAmTableOrder runs after this and can overwrite that name with an order
                // type, so the two calls must stay in this order.
                var currentAmTable = GetAmTableBase(tableBase);
                var currentOrder = GetHeaderOrderDetails(table);

                currentOrder.ExtraInfo = GetExtraInfoOrder(table);
                BuildAmTableOrder(table, currentAmTable);
                BuildAmTableFamilyList(orderTables, currentAmTable);
                currentOrder.Table = currentAmTable;
                orders.Add(currentOrder);
            }

            return orders;
        }

        private Entities.AirMenu.Order GetHeaderOrderDetails(JToken table)
        {
            // OrderDate is the local time at mapping, not a value from the response; string fields
            // missing from the JSON stay null.
            var order = new Entities.AirMenu.Order
            {
                OrderDate = DateTime.Now,
                Title = table.Value<string>("title"),
                MenuRelation = table.Value<string>("menuRelation"),
                UserName = table.Value<string>("username"),
                OrderId = table.Value<int>("orderId"),
                OrderCounter = table.Value<int>("orderCounter"),
                EmployeeId = table.Value<string>("employee"),
                PaymentMethod = table.Value<string>("paymentMethod"),
                UserId = table.Value<string>("userId")
            };

            // activeFlags is turned back into JSON text and deserialized into a list of
            // ActiveFlags.
            if (table.Contains("activeFlags"))
            {
                order.activeFlags = JsonConvert.DeserializeObject<List<ActiveFlags>>(table["activeFlags"].ToString());
            }
            return order;
        }

        private Entities.AirMenu.ExtraInfo GetExtraInfoOrder(JToken table)
        {
            // Name starts as firstName, and Country comes from the licence's client country code
            // rather than from the order.
            ExtraInfo extraInfo = new ExtraInfo()
            {
                Name = table.Value<string>("firstName"),
                Country = Localization.GetCountryCode(XDLicence.ClientCountryCode)
            };

            if (table.Contains("lastName"))
            {
                // With firstName "A" and lastName "B" the name becomes "A B"; a missing firstName
                // leaves a leading space before the last name.
                extraInfo.Name = $"{extraInfo.Name} {table.Value<string>("lastName")}";
            }

            if (!table.Contains("extraInfo"))
            {
                return extraInfo;
            }

            // Every extraInfo entry is merged into the same object in order, so which value wins
            // depends on the rules in BuildExtraInfoData; each raw entry is also written to the
            // debug log.
            foreach (JToken tableExtraInfo in table["extraInfo"])
            {
                BuildExtraInfoData(tableExtraInfo, extraInfo);
                AirMenuManager.AirMenuDebug(tableExtraInfo.ToString());
            }
            return extraInfo;
        }

        /// <summary>
        /// Merges one extraInfo entry into the shared ExtraInfo. Most text fields are first-wins: a
        /// value already set by an earlier entry is kept, and this entry only fills fields that are
        /// still null. Vat, Obs, DeliveryDate and the billing flag follow their own rules below.
        /// </summary>
        private void BuildExtraInfoData(JToken extraInfoJToken, ExtraInfo currentExtraInfo)
        {
            currentExtraInfo.MobilePhone1 = currentExtraInfo.MobilePhone1 == null ? extraInfoJToken.Value<string>("phone") : currentExtraInfo.MobilePhone1;
            currentExtraInfo.MobilePhone2 = currentExtraInfo.MobilePhone2 == null ? extraInfoJToken.Value<string>("phone2") : currentExtraInfo.MobilePhone2;
            currentExtraInfo.PostalCode = currentExtraInfo.PostalCode == null ? extraInfoJToken.Value<string>("postalCode") : currentExtraInfo.PostalCode;
            currentExtraInfo.Address = currentExtraInfo.Address == null ? extraInfoJToken.Value<string>("address") : currentExtraInfo.Address;
            // A missing or non-numeric "number" parses to 0, and GetExpectedValue only replaces a
            // DoorNumber that is still 0, so the first non-zero door number wins.
            int.TryParse(extraInfoJToken.Value<string>("number"), out int doorNumResult);
            currentExtraInfo.DoorNumber = GetExpectedValue<int>(currentExtraInfo.DoorNumber, doorNumResult);
            currentExtraInfo.complement = currentExtraInfo.complement == null ? extraInfoJToken.Value<string>("complement") : currentExtraInfo.complement;
            currentExtraInfo.City = currentExtraInfo.City == null ? extraInfoJToken.Value<string>("city") : currentExtraInfo.City;
            currentExtraInfo.Neighborhood = currentExtraInfo.Neighborhood == null ? extraInfoJToken.Value<string>("neighborhood") : currentExtraInfo.Neighborhood;
            currentExtraInfo.ReferencePoint = currentExtraInfo.ReferencePoint == null ? extraInfoJToken.Value<string>("referencePoint") : currentExtraInfo.ReferencePoint;
            currentExtraInfo.Vat = currentExtraInfo.Vat == null ? extraInfoJToken.Value<string>("nif") : currentExtraInfo.Vat;

            // Within one entry Vat takes AM_TAX_PAYER_NUMBER if it is not blank, else vat if
            // present (even empty), else the earlier value. For example nif "1", vat "2" and
            // AM_TAX_PAYER_NUMBER "3" on an empty Vat gives "3"; with a blank tax payer number it
            // gives "2".
            var vat = extraInfoJToken.Value<string>("vat");
            currentExtraInfo.Vat = vat is null ? currentExtraInfo.Vat : vat;
            var taxPayerNumber = extraInfoJToken.Value<string>("AM_TAX_PAYER_NUMBER");
            currentExtraInfo.Vat = string.IsNullOrWhiteSpace(taxPayerNumber) ? currentExtraInfo.Vat : taxPayerNumber;

            // obs fills Obs only while Obs is null or empty, but a non-blank AM_NOTE always
            // replaces it, even a value set by an earlier entry.
            var obs = extraInfoJToken.Value<string>("obs");
            currentExtraInfo.Obs = string.IsNullOrEmpty(currentExtraInfo.Obs) ? obs : currentExtraInfo.Obs;
            var note = extraInfoJToken.Value<string>("AM_NOTE");
            currentExtraInfo.Obs = string.IsNullOrWhiteSpace(note) ? currentExtraInfo.Obs : note;

            // A missing or unparseable date leaves dateResult at DateTime.MinValue, which
            // GetExpectedValue treats as unset, so the first parsed date is kept.
            DateTime.TryParse(extraInfoJToken.Value<string>("date"), out DateTime dateResult);
            currentExtraInfo.DeliveryDate = GetExpectedValue(currentExtraInfo.DeliveryDate, dateResult);
            // Only the time of day of a parsed "time" is added on top of the date, so date
            // "2024-05-01" plus time "12:30" gives 12:30 on that day.
            currentExtraInfo.DeliveryDate = DateTime.TryParse(extraInfoJToken.Value<string>("time"), out DateTime timeResult) ? currentExtraInfo.DeliveryDate.Add(timeResult.TimeOfDay) : currentExtraInfo.DeliveryDate;
            currentExtraInfo.AM_PROVIDER_ORDER_ID = currentExtraInfo.AM_PROVIDER_ORDER_ID == null ? extraInfoJToken.Value<string>("AM_PROVIDER_ORDER_ID") : currentExtraInfo.AM_PROVIDER_ORDER_ID;
            currentExtraInfo.AM_PROVIDER_NAME = currentExtraInfo.AM_PROVIDER_NAME == null ? extraInfoJToken.Value<string>("AM_PROVIDER_NAME") : currentExtraInfo.AM_PROVIDER_NAME;
            currentExtraInfo.Payment = currentExtraInfo.Payment == null ? extraInfoJToken.Value<string>("pagamento") : currentExtraInfo.Payment;

            // Unlike the fields above, IssueBillingDocument is reset by every entry, so the last
            // entry decides it. NotifyPOS is touched only when that key is present, and a blank
            // value becomes the empty string.
            currentExtraInfo.IssueBillingDocument = extraInfoJToken.Contains("AM_CALL_NotifyPOS");
            if (currentExtraInfo.IssueBillingDocument)
            {
                var tempNotifyPOS = extraInfoJToken.Value<string>("AM_CALL_NotifyPOS");
                currentExtraInfo.NotifyPOS = string.IsNullOrWhiteSpace(tempNotifyPOS) ? string.Empty : tempNotifyPOS;
            }

        }

        /// <summary>
        /// The entry's key becomes the table name. Number is set only when that key parses as an
        /// integer: "12" gives 12, while "Bar" leaves Number at its default.
        /// </summary>
        private AmTable GetAmTableBase(JToken table)
        {
            var tableNumber = GetTableNumber(table);
            var amTable = new AmTable() { Name = tableNumber };

            if (int.TryParse(tableNumber, out var parseDouble))
            {
                amTable.Number = parseDouble;
            }
            return amTable;
        }

        private void BuildAmTableOrder(JToken table, AmTable currentAmTable)
        {
            if (!table.Contains("extraInfo"))
            {
                return;
            }

            // Entries are checked in order and a later one overwrites an earlier choice. A
            // non-blank AM_PROVIDER_NAME means Delivery; otherwise AM_ORDER_TYPE "PICK_UP" means
            // TakeAway and any other type means Delivery. Entries with neither key leave the name
            // unchanged.
            foreach (JToken tableExtraInfo in table["extraInfo"])
            {
                if (tableExtraInfo.Contains("AM_PROVIDER_NAME") && !string.IsNullOrWhiteSpace(tableExtraInfo.Value<string>("AM_PROVIDER_NAME")))
                {
                    currentAmTable.Name = AirMenuAPI.AmbrosioEnterpriseType.Delivery.ToString();
                }
                else if (tableExtraInfo.Contains("AM_ORDER_TYPE"))
                {
                    currentAmTable.Name = tableExtraInfo.Value<string>("AM_ORDER_TYPE") == "PICK_UP" ? AirMenuAPI.AmbrosioEnterpriseType.TakeAway.ToString() : AirMenuAPI.AmbrosioEnterpriseType.Delivery.ToString();
                }
            }
        }

        /// <summary>
        /// Walks every element of the order table value. An element whose menuRelation is "family"
        /// gets its own AmFamily as root, so its children attach under it. Otherwise root stays
        /// null and its children go straight into the list added to the table. The count multiplier
        /// starts at 1.
        /// </summary>
        private void BuildAmTableFamilyList(JToken tables, AmTable currentAmTable)
        {
            foreach (JToken tableBase in tables)
            {
                var currentTableList = new List<AmRelation>();
                AmFamily amRelationFamily = null;
                var jObject = JObject.Parse(tableBase.ToString());
                if (jObject.AreSame("menuRelation", "family"))
                {
                    amRelationFamily = new AmFamily()
                    {
                        Title = tableBase.Value<string>("title"),
                        MenuRelation = tableBase.Value<string>("menuRelation")
                    };

                    currentTableList.Add(amRelationFamily);
                }

                RecursiveFamily(amRelationFamily, currentTableList, jObject, 1);
                currentAmTable.AddRange(currentTableList);
            }
        }

        /// <summary>
        /// Walks the "childs" array of one node and handles each child by its menuRelation. The
        /// parent is carried in root, where null means top level. quantityMultiplier is the product
        /// of the counts of enclosing menus and scales item and complement counts. Children with
        /// any other menuRelation are skipped.
        /// </summary>
        private void RecursiveFamily(AmRelation root, List<AmRelation> familyList, JObject family, decimal quantityMultiplier)
        {
            foreach (JToken currentFamily in family["childs"])
            {
                if (currentFamily.AreSame("menuRelation", "enterprise"))
                {
                    // Enterprise levels add no node of their own: their children are walked with
                    // the same root and multiplier, flattening that level.
                    RecursiveFamily(root, familyList, JObject.Parse(currentFamily.ToString()), quantityMultiplier);
                }
                else if (currentFamily.AreSame("menuRelation", "complexItem") && currentFamily.ValueStartsWith("plu", "M"))
                {
                    // A complexItem whose plu starts with "M" becomes a menu. Its own Count is
                    // kept as read, but its children are walked with Count times the multiplier: a
                    // menu of count 2 under multiplier 3 passes 6 down.
                    AmMenu itemRelation = BuildAmRelationItem<AmMenu>(currentFamily);
                    ManageRecursiveFamily(familyList, root, itemRelation, currentFamily, true, itemRelation.Plu, itemRelation.Count * quantityMultiplier);
                }
                else if (currentFamily.AreSame("menuRelation", "complexItem") && currentFamily.ValueStartsWith("plu", "T"))
                {
                    // A plu starting with "T" becomes an item whose count is scaled by the
                    // multiplier; its children are not walked.
                    var item = BuildAmRelationItem<AmItem>(currentFamily);
                    item.Count = item.Count * quantityMultiplier;
                    ManageRecursiveFamily(familyList, root, item, currentFamily, false, item.Plu, quantityMultiplier);
                }
                else if (currentFamily.AreSame("menuRelation", "complexItem"))
                {
                    // Other complexItems are looked up by plu in the global item dictionary and
                    // the reserved list. Known menus and items are handled like the "M" and item
                    // cases, and a plu found in neither becomes a family.
                    var plu = currentFamily.Value<string>("plu");
                    if (GlobalVars.GlobalDictionaryItems.TryGetValue(plu, out var itembe) || ItemBE.Reserved.ReservedItems.Contains(plu))
                    {
                        // Item Reserva
                        if (ItemBE.Reserved.ReservedItems.Contains(plu))
                        {
                            var item = BuildAmRelationItem<AmItem>(currentFamily);
                            item.AuxPrice = currentFamily.Value<decimal>("auxPrice");
                            item.Count *= quantityMultiplier;
                            // A reserved item matching this plu with price 0 is neither attached
                            // nor logged.
                            if (!(item.Plu == "9019" && item.Price == 0))
                            {
                                ManageRecursiveFamily(familyList, root, item, currentFamily, false, item.Plu, quantityMultiplier);
                            }
                        }
                        else
                        {
                            //Produto ou Menú
                            if (itembe.ItemType == (int)ItemBase.SaleType.Menu)
                            {
                                AmMenu itemRelation = BuildAmRelationItem<AmMenu>(currentFamily);
                                ManageRecursiveFamily(familyList, root, itemRelation, currentFamily, true, itemRelation.Plu, itemRelation.Count * quantityMultiplier);
                            }
                            else
                            {
                                AmItem item = BuildAmRelationItem<AmItem>(currentFamily);
                                item.AuxPrice = currentFamily.Value<decimal>("auxPrice");
                                item.Count *= quantityMultiplier;
                                ManageRecursiveFamily(familyList, root, item, currentFamily, false, item.Plu, quantityMultiplier);
                            }
                        }
                    }
                    else
                    {
                        // An unknown plu is treated as a grouping family and walked with the
                        // "forcePLU" marker, which passes the empty-plu check in
                        // ManageRecursiveFamily.
                        AmFamily family1 = GetAmFamily(currentFamily);
                        ManageRecursiveFamily(familyList, root, family1, currentFamily, true, "forcePLU", quantityMultiplier);
                    }
                }
                else if (currentFamily.AreSame("menuRelation", "family") || currentFamily.AreSame("menuRelation", "complexItem"))
                {
                    // Family nodes become AmFamily entries whose children are walked beneath them.
                    AmFamily family1 = GetAmFamily(currentFamily);
                    ManageRecursiveFamily(familyList, root, family1, currentFamily, true, "forcePLU", quantityMultiplier);
                }
                else if (currentFamily.AreSame("menuRelation", "item"))
                {
                    // The item is attached first. Then each child of the item is walked with the
                    // item as root, so the entries found under those children become the item's
                    // sub-entries. Any extraInfo objects are copied onto the item as well.
                    var currentAmRelation = BuildAmRelationItem<AmItem>(currentFamily);
                    currentAmRelation.AuxPrice = currentFamily.Value<decimal>("auxPrice");
                    currentAmRelation.Count *= quantityMultiplier;
                    ManageRecursiveFamily(familyList, root, currentAmRelation, currentFamily, false, currentAmRelation.Plu, quantityMultiplier);
                    foreach (var subfamily in currentFamily["childs"])
                    {
                        RecursiveFamily(currentAmRelation, familyList, JObject.Parse(subfamily.ToString()), quantityMultiplier);
                    }

                    var extraInfo = currentFamily["extraInfo"];
                    if (extraInfo != null)
                    {
                        foreach (JObject itemExtraInfo in extraInfo)
                        {
                            currentAmRelation.ExtraInfo.Add(itemExtraInfo);
                        }
                    }
                }
                else if (currentFamily.AreSame("menuRelation", "complementItem"))
                {
                    // Complement items skip ManageRecursiveFamily, so they are attached even
                    // without a plu and their children are never walked.
                    var currentAmRelation = BuildAmRelationItem<AmComplementItem>(currentFamily);
                    currentAmRelation.Count *= quantityMultiplier;
                    SetupCurrentAmRelation(familyList, root, currentAmRelation);
                }
                else if (currentFamily.AreSame("menuRelation", "complement"))
                {
                    // Complements become families that keep their JSON title, and their children
                    // are walked beneath them.
                    AmFamily family1 = new AmFamily()
                    {
                        Title = currentFamily.Value<string>("title"),
                        MenuRelation = currentFamily.Value<string>("menuRelation")
                    };
                    ManageRecursiveFamily(familyList, root, family1, currentFamily, true, "forcePLU", quantityMultiplier);
                }
            }
        }

        /// <summary>
        /// Attaches currentAmRelation under root or at top level and, when callRecursiveFamily is
        /// set, walks the JSON node's children with that relation as the new root. A null or empty
        /// plu instead only logs the relation, so the node and its whole subtree are left out of
        /// the result.
        /// </summary>
        private void ManageRecursiveFamily(List<AmRelation> familyList, AmRelation root, AmRelation currentAmRelation, JToken currentFamily, bool callRecursiveFamily, string plu = "forcePLU", decimal quantityMultiplier = 1)
        {
            if (!string.IsNullOrEmpty(plu))
            {
                SetupCurrentAmRelation(familyList, root, currentAmRelation);
                if (callRecursiveFamily)
                {
                    RecursiveFamily(currentAmRelation, familyList, JObject.Parse(currentFamily.ToString()), quantityMultiplier);
                }

                return;
            }

            AirMenuManager.LogIMenuRelation(currentAmRelation, GetPLUMessageByAmRelation(currentAmRelation));

        }

        private AmFamily GetAmFamily(JToken currentFamily)
        {
            AmFamily family1 = new AmFamily();

            // A plu beginning with "XD" replaces the node title with this fixed name; otherwise
            // the JSON title is used.
            var nameNotEqual = "Airmenu";
            if (currentFamily.Contains("plu") && currentFamily.ValueStartsWith("plu", "XD"))
            {
                family1.Title = nameNotEqual;
            }
            else
            {
                family1.Title = currentFamily.Value<string>("title");
            }
            family1.MenuRelation = currentFamily.Value<string>("menuRelation");
            return family1;
        }

        /// <summary>
        /// Builds the log text for a relation that was left out for lacking a plu; menus get an
        /// extra sentence appended.
        /// </summary>
        private string GetPLUMessageByAmRelation(AmRelation amRelation)
        {
            var message = $"Sem PLU indicado!";
            if (amRelation is AmMenu)
            {
                message += " Tipo menu ignora niveis superiores!";
            }
            return message;
        }

        /// <summary>
        /// A null root marks the top level: the relation goes into familyList, which
        /// BuildAmTableFamilyList adds to the table. Otherwise the relation becomes a child of
        /// root.
        /// </summary>
        private void SetupCurrentAmRelation(List<AmRelation> familyList, AmRelation root, AmRelation currentAmRelation)
        {
            if (root != null)
            {
                root.Add(currentAmRelation);
            }
            else
            {
                familyList.Add(currentAmRelation);
            }
        }


        /// <summary>
        /// Fills the fields shared by every relation item from the node. Count falls back to 1 and
        /// tax to -1 through GetValueOrDefault when absent.
        /// </summary>
        private T BuildAmRelationItem<T>(JToken family) where T : AmRelationItemBase, new()
        {
            var amRelationItem = new T();
            amRelationItem.MenuRelation = family.Value<string>("menuRelation");
            amRelationItem.Title = family.Value<string>("title");
            amRelationItem.Price = family.Value<decimal>("price");
            amRelationItem.Count = family.GetValueOrDefault("count", 1);
            amRelationItem.Plu = family.Value<string>("plu");
            amRelationItem.Tax = family.GetValueOrDefault("tax", -1);
            return amRelationItem;
        }

        /// <summary>
        /// Reads the token's own JSON text and returns the first token value met, which for a named
        /// entry is its property name; returns an empty string when no value is found.
        /// </summary>
        private string GetTableNumber(JToken tableBase)
        {
            var reader = new JsonTextReader(new System.IO.StringReader(tableBase.ToString()));

            var tableNumber = string.Empty;
            while (reader.Read())
            {
                if (reader.Value != null)
                {
                    tableNumber = (string)reader.Value;
                    break;
                }
            }

            return tableNumber;
        }

        private JObject GetJObjectFromResponse(string responseOrder)
        {
            // Line breaks are removed everywhere before parsing, including inside string values.
            responseOrder = responseOrder.Replace("\n", "").Replace("\r", "");
            return JObject.Parse(responseOrder);
        }

        /// <summary>
        /// Finds the first value in the entry's text the same way GetTableNumber does and uses it
        /// as a key into orders, returning what is stored under that key.
        /// </summary>
        private JToken GetOrderTables(JToken orders, JToken tableBase)
        {
            var reader = new JsonTextReader(new System.IO.StringReader(tableBase.ToString()));

            while (reader.Read())
            {
                if (reader.Value != null)
                {
                    break;
                }
            }

            return orders[reader.Value];
        }

        /// <summary>
        /// Returns expectedValue only while currentValue still equals default(T), such as 0 for int
        /// or DateTime.MinValue; a value already set is kept. It is called here only with value
        /// types.
        /// </summary>
        private T GetExpectedValue<T>(T currentValue, T expectedValue)
        {
            if (currentValue.Equals(default(T)))
            {
                currentValue = expectedValue;
            }

            return currentValue;
        }
    }
}
