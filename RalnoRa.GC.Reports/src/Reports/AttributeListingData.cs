using System;
using RalnoRa.Entities;
using System.ComponentModel;
using RalnoRa.Utils;

namespace RalnoRa.GC.Reports.Reports
{
	/// <summary>
	/// The properties below give the row columns, and ItemKeyId is sorted ascending.
	/// </summary>
	[ClassTranslation(46371)]
	public class AttributeListingData : ItemAttributesHolder
	{
		/// <summary>
		/// Gets and sets item key id field
		/// </summary>
        [EntityLinkCellTemplate(typeof(ItemBE))]
        [DisplayNameLocalized(35197), ColumnWidth(100)]
        [ColumnCustomSort(ColumnCustomSort.ColumnCustomSortMode.Asc)]
        public string ItemKeyId { get; set; }

        /// <summary>
        /// Gets and sets description field
        /// </summary>
        [DisplayNameLocalized(35198), ColumnWidth(250)]
        public string Description { get; set; }

        /// <summary>
        /// Gets and sets group id field
        /// </summary>
        [DisplayNameLocalized(35126), ColumnWidth(100), EntityLinkCellTemplate(typeof(ItemGroupBE))]
        public int GroupId { get; set; }

        /// <summary>
        /// Gets and sets group description
        /// </summary>
        [DisplayNameLocalized(35127), ColumnWidth(150)]
        public string GroupDescription { get; set; }

	}
}
