/*
 * Describes one supplier's terms for an item: the item and supplier codes, prices, discounts,
 * minimum order and the last document's series, number, quantity and amount. Most properties
 * plainly get and set a backing field, and each property carries attributes for its display name,
 * column width and where it is browsable. Three read-only properties are rebuilt on every read.
 * SupplierName comes from the global entity dictionary, AttributesHolder from the global
 * item-attribute dictionary via GetAttributesHolder, and DocumentHolder from the three
 * last-document fields. Because nothing is cached between reads, these follow later changes to the
 * global dictionaries.
 */
using RalnoRa.Utils;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;

namespace RalnoRa.Entities
{
	/// <summary>
	/// The key attribute names ItemId, SupplierId and SupplierItemId as strings, so renaming any of
	/// those properties must be mirrored here.
	/// </summary>
	[UniqueKeyId(new[] { "ItemId", "SupplierId", "SupplierItemId" })]
	[ClassTranslation(32182, 32181)] //"Fornecedores do Artigo", "Fornecedor do Artigo"
	public class ItemSupplier
	{
		#region Fields
		private string _itemId;
		private List<ItemAttributeElement> _itemAttributes; 
		string _supplierId;
		// Written only by the SupplierName getter, which overwrites it on every read, so it holds
		// no value of its own.
		string _supplierName;
		string _supplierItemId;
		decimal _netPrice;
		decimal _retailPrice;
		// Stays at DateTime.MinValue until set; the CostPriceDate getter turns that into today's
		// date.
		DateTime _costPriceDate;
		string _currencyKeyId;
		decimal _currencyRate;
		decimal _discount1;
		decimal _discount2;
		decimal _discount3;
		decimal _minOrder;
		int _lastDocSeries;
		string _lastDocType;
		int _lastDocNumber;
		decimal _lastQuantity;
		decimal _lastNetAmount;
		int _unitOfMeasure;
		#endregion

		#region Properties
		[BrowsableFlags(BrowsableFlagTypes.InQuicksearches)]
		[DisplayNameLocalized(32163)] //Artigo
		[ColumnWidth(75)]
		public string ItemId
		{
			get { return _itemId; }
			set { _itemId = value; }
		}

		[Browsable(false)]
		public List<ItemAttributeElement> ItemAttributes
		{
			get { return _itemAttributes; }
			set { _itemAttributes = value; } 
		}

		public bool HasAttributes()
		{
			// False both for a null list and for an empty one, so callers need no separate null
			// check.
			return ItemAttributes != null && ItemAttributes.Count > 0;
		}

		public string AttributeKey
		{
			get
			{
				// Returns an empty string, not null, when HasAttributes is false.
				return HasAttributes() ? ItemAttributeElement.GetKey(_itemAttributes) : "";
			}
		}

		[BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches | BrowsableFlagTypes.InReports)]
		[DisplayNameLocalized(32164)] //Fornecedor
		[ColumnWidth(75)]
		public string SupplierId
		{
			// A null id is read back as an empty string, but SupplierName tests the raw field with
			// IsNullOrEmpty instead.
			get { return _supplierId ?? string.Empty; }
			set { _supplierId = value; }
		}

		[BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches | BrowsableFlagTypes.InReports)]
		[DisplayNameLocalized(32232)] //Nome do Fornecedor
		[ColumnWidth(150)]
		public string SupplierName
		{
			get
			{
				// The name is empty when the id is null or empty, when it is missing from
				// GlobalVars.GlobalDictionaryEntities, or when the entity found has IsSuplier
				// false.
				if (!string.IsNullOrEmpty(_supplierId) && GlobalVars.GlobalDictionaryEntities.ContainsKey(_supplierId))
				{
					var supplier = GlobalVars.GlobalDictionaryEntities[_supplierId];
					_supplierName = supplier.IsSuplier ? supplier.Name : String.Empty;
				}
				else _supplierName = String.Empty;
				
				return _supplierName;
			}
		}

		[BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches | BrowsableFlagTypes.InReports)]
		[DisplayNameLocalized(32165)] //Código do Fornecedor
		[ColumnWidth(75)]
		public string SupplierItemId
		{
			get { return _supplierItemId; }
			set { _supplierItemId = value; }
		}

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches | BrowsableFlagTypes.InReports)]
        [DisplayNameLocalized(40243)] //Attributes
        [ColumnWidth(120)]
        public string AttributesHolder
        {
           get
		   {
		   		// A null list gives null here, which keeps GetAttributesHolder from enumerating a
		   		// null list.
		   		if (ItemAttributes==null)
		   			return null;

		   		return GetAttributesHolder();
		   }
        }

		// Builds a "Name: Value" text for each attribute and joins them with "; ", so two
		// attributes resolving to Color/Red and Size/M give "Color: Red; Size: M". The result is
		// all-or-nothing, and any of three cases stops the loop and returns null: a null element,
		// an attribute id missing from GlobalVars.GlobalDicItemAttribute, or a value id not found
		// among that attribute's Values. An empty list returns an empty string, and the caller
		// must ensure ItemAttributes is not null.
		public string GetAttributesHolder()
		{
			var sucess = true;
			var list = new List<string>();
		    foreach (var attribute in ItemAttributes)
			{
				if (attribute!=null)
				{
					string value = null;
					if (GlobalVars.GlobalDicItemAttribute.ContainsKey(attribute.ItemAttributeId))
					{
						var dicItemAttribute = GlobalVars.GlobalDicItemAttribute[attribute.ItemAttributeId];
						// Takes the first value whose Id matches, and yields null when none does.
						var attributeValue = dicItemAttribute.Values.FirstOrDefault(x => x.Id == attribute.ItemAttributeValueId);
						if (attributeValue != null)
							value = dicItemAttribute.Name + ": " + attributeValue.Value;
					}

					if (value != null)
						list.Add(value);
					else
					{
						sucess = false;
						break;
					}
				}
				else
				{
					sucess = false;
                    break;
				}
			}
			// sucess stays true only if every element resolved; the Select with ToString leaves
			// the strings unchanged.
			return sucess ? String.Join("; ", list.Select(x => x.ToString()).ToArray()) : null;
		}

		[BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches | BrowsableFlagTypes.InReports)]
		[AmountCellTemplate(true)]
		[DisplayNameLocalized(32166)] //Preço de Custo Líquido
		[ColumnWidth(75)]
		public decimal NetPrice
		{
			get { return _netPrice; }
			set { _netPrice = value; }
		}

		[BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches | BrowsableFlagTypes.InReports)]
		[AmountCellTemplate(true)]
		[DisplayNameLocalized(32167)] //Preço de Venda ao Público
		[ColumnWidth(75)]
		public decimal RetailPrice
		{
			get { return _retailPrice; }
			set { _retailPrice = value; }
		}

		[BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches | BrowsableFlagTypes.InReports)]
		[DisplayNameLocalized(32168)] //Data de Preço de Custo
		[ColumnWidth(75)]
		public DateTime CostPriceDate
		{
			// An unset date reads as today, so the value shown shifts with the current day until a
			// real date is stored.
			get { return _costPriceDate == DateTime.MinValue ? DateTime.Today : _costPriceDate; }
			set { _costPriceDate = value; }
		}

		[DisplayNameLocalized(32169)] //Moeda
		[ColumnWidth(75)]
		public string CurrencyKeyId
		{
			get { return _currencyKeyId; }
			set { _currencyKeyId = value; }
		}

		[DisplayNameLocalized(32170)] //Taxa Câmbio
		[ColumnWidth(75)]
		public decimal CurrencyRate
		{
			get { return _currencyRate; }
			set { _currencyRate = value; }
		}

		[BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches | BrowsableFlagTypes.InReports)]
		[PercentageCellTemplate]
		[DisplayNameLocalized(32171)] //Desconto 1
		[ColumnWidth(75)]
		public decimal Discount1
		{
			get { return _discount1; }
			set { _discount1 = value; }
		}

		[BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches | BrowsableFlagTypes.InReports)]
		[PercentageCellTemplate]
		[DisplayNameLocalized(32172)] //Desconto 2
		[ColumnWidth(75)]
		public decimal Discount2
		{
			get { return _discount2; }
			set { _discount2 = value; }
		}

		[BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches | BrowsableFlagTypes.InReports)]
		[PercentageCellTemplate]
		[DisplayNameLocalized(32173)] //Desconto 3
		[ColumnWidth(75)]
		public decimal Discount3
		{
			get { return _discount3; }
			set { _discount3 = value; }
		}

		[BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches | BrowsableFlagTypes.InReports)]
		[QuantityCellTemplate]
		[DisplayNameLocalized(32174)] //Encomenda Mínima
		[ColumnWidth(75)]
		public decimal MinOrder
		{
			get { return _minOrder; }
			set { _minOrder = value; }
		}

		[DisplayNameLocalized(32175)] //Série do Ultimo Documento
		[ColumnWidth(75)]
		public int LastDocSeries
		{
			get { return _lastDocSeries; }
			set { _lastDocSeries = value; }
		}

		[DisplayNameLocalized(32176)] //Ultimo Documento
		[ColumnWidth(75)]
		public string LastDocType
		{
			get { return _lastDocType; }
			set { _lastDocType = value; }
		}

		[DisplayNameLocalized(32177)] //Número de Ultimo Documento
		[ColumnWidth(75)]
		public int LastDocNumber
		{
			get { return _lastDocNumber; }
			set { _lastDocNumber = value; }
		}

		[BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches | BrowsableFlagTypes.InReports)]
		[QuantityCellTemplate]
		[DisplayNameLocalized(32178)] //Quantidade Ultimo Documento
		[ColumnWidth(75)]
		public decimal LastQuantity
		{
			get { return _lastQuantity; }
			set { _lastQuantity = value; }
		}

		[BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches | BrowsableFlagTypes.InReports)]
		[AmountCellTemplate(true)]
		[DisplayNameLocalized(32033)] //Valor
		[ColumnWidth(75)]
		public decimal LastNetAmount
		{
			get { return _lastNetAmount; }
			set { _lastNetAmount = value; }
		}

		[DisplayNameLocalized(32180)] //Unidade de Medida
		[ColumnWidth(75)]
		public int UnitOfMeasure
		{
			get { return _unitOfMeasure; }
			set { _unitOfMeasure = value; }
		}

		// The link attribute names LastDocType, LastDocSeries and LastDocNumber as strings, so
		// renaming those properties must update it.
		[BrowsableFlags(BrowsableFlagTypes.InLists|BrowsableFlagTypes.InReports)]
		[EntityLinkCellTemplate("LastDocType", DocTypeField.KeyId, "LastDocSeries", "LastDocNumber")]
		[DisplayNameLocalized(31810)] //Último Documento
		[ColumnWidth(75)]
		public string DocumentHolder
		{
			get
			{
				// Any one of the three fields being set is enough to build the text. For example,
				// type "FT", series 2 and number 15 give "FT 2/15", while all three empty or zero
				// give an empty string.
				if (!string.IsNullOrEmpty(_lastDocType) || _lastDocSeries!=0 || _lastDocNumber!=0)
				{
				    return _lastDocType + " " + _lastDocSeries.ToString() + "/" + _lastDocNumber.ToString();
				}
				return "";
			}
		}
		#endregion
	}
}
