/*
 * Holds one row of a report grid that lists delivery-note detail lines with their production
 * quantities, pending quantity and current stock. The attributes on each property configure its
 * grid column: localized header, entity link, width, sort mode or quantity formatting.
 * ItemDescription is computed on read from the global item dictionary and the attribute code. The
 * auto-properties do not notify on their own, so a caller that changes a value calls
 * RaisePropertyChanged with that property's name.
 */
using System;
using System.ComponentModel;

using RalnoRa.Utils;
using System.ComponentModel.DataAnnotations;
using RalnoRa.Entities;


namespace RalnoRa.GC.Reports.Model
{
    using Utils = RalnoRa.Utils;
    public class ProductionOrderNEDetailDeliveryData : ItemAttributesHolder, INotifyPropertyChanged
    {

        #region EntityData
        /// <summary>
        /// Hidden from the grid; the DocumentDescription link cell names this property as the key
        /// of the document it opens.
        /// </summary>
        [Browsable(false)]
        public Guid DocumentGuid { get; set; }

        [EntityLinkCellTemplate(typeof(ItemTransactionDocument), "DocumentGuid")]
        [DisplayNameLocalized(10412)]   //Numero del documento
        public String DocumentDescription { get; set; }

        [DisplayNameLocalized(33460)]   //Fecha
        public DateTime DocumentDate { get; set; }


        /// <summary>
        /// Hidden key of the detail line, not shown as a column.
        /// </summary>
        [Browsable(false)]
        public Guid DetailGuid { get; set; }

        [EntityType(typeof(Entity), "EntityKeyId",true)]
        [EntityLinkCellTemplate(typeof(Entity),null)]
        [RalnoRa.Utils.ColumnCustomSort(Utils.ColumnCustomSort.ColumnCustomSortMode.CustomSort)]
        [DisplayNameLocalized(35060)] //Cliente
        [ColumnWidth(60)]
        public String EntityKeyId { get; set; }

        [DisplayNameLocalized(35061)]   //Nombre Cliente
        [ColumnWidth(120)]
        [RalnoRa.Utils.SensitiveDataCellTemplateAttribute(typeof(Entity), "Name", "EntityKeyId")]
        public String EntityName { get; set; }


        [EntityType(typeof(ItemBE), "ItemKeyId", true)]
        [EntityLinkCellTemplate(typeof(ItemBE), "ItemKeyId")]
        [DisplayNameLocalized(33902)] //Modelo
        public String ItemKeyId { get; set; }

        /// <summary>
        /// Read-only and recomputed on every read, so it follows later changes to ItemKeyId or
        /// AttributeCode without being stored.
        /// </summary>
        [EntityLinkCellTemplate(typeof(ItemBE), "ItemKeyId")]
        [DisplayNameLocalized(33903)] //Descripcion Modelo
        public String ItemDescription
        {
            get
            {
                if (GlobalVars.GlobalDictionaryItems.ContainsKey(ItemKeyId))
                {
                    // With no attribute code, only the item's own description is shown.
                    if (String.IsNullOrEmpty(AttributeCode))
                    {
                        return GlobalVars.GlobalDictionaryItems[ItemKeyId].Description;
                    }
                    else
                    {
                        // For an item with an attribute code, the cell shows two lines: the item
                        // description, then the attribute element's description.
                        return GlobalVars.GlobalDictionaryItems[ItemKeyId].Description + "\n" + ItemAttributeElement.FromKey(AttributeCode).GetDescription(true);
                    }
                }
                else
                {
                    // An item key missing from the global dictionary yields an empty cell rather
                    // than an exception.
                    return String.Empty;
                }
            }
        }

        [DisplayNameLocalized(43245)]   //NE Cant
        [QuantityCellTemplate]
        public decimal NeQuantity { get; set; }

        [DisplayNameLocalized(43246)]   //Procesados
        [QuantityCellTemplate]
        public decimal ProcessedQuantity { get; set; }

        [DisplayNameLocalized(43247)]   //Producidos
        [QuantityCellTemplate]
        public decimal ProducedQuantity { get; set; }

        [DisplayNameLocalized(43248)]   //Produccion
        [QuantityCellTemplate]
        public decimal ProductionQuantity { get; set; }

        [DisplayNameLocalized(43249)]   //Fecha Final Prod
        public DateTime? ProductionFinalDate { get; set; }

        [DisplayNameLocalized(43250)]   //Cant Pdte
        [QuantityCellTemplate]
        public decimal MissingQuantity { get; set; }

        [DisplayNameLocalized(35201)]   //Stock Actual
        [QuantityCellTemplate]
        public decimal ActualStock { get; set; }


        /// <summary>
        /// A shallow copy: reference-type members and the PropertyChanged subscribers are shared
        /// with the original.
        /// </summary>
        public ProductionOrderNEDetailDeliveryData Clone()
        {
            return (ProductionOrderNEDetailDeliveryData)this.MemberwiseClone();
        }

        #endregion

        #region INotifyPropertyChanged Mebers
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The null check lets this be called when no handler is subscribed; setters never call it
        /// themselves.
        /// </summary>
        public void RaisePropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
