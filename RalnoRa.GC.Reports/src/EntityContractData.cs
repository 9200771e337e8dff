/*
 * Defines two report row types whose properties carry grid metadata as attributes: localized
 * header ids, column widths, and cell templates for entity links, amounts and enum values. An
 * EntityContractData row describes one contract of an entity, and its EntityContractType list
 * holds EntityContractTypeData rows with the details of the contract types.
 */
using System;
using System.Collections.Generic;

using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.GC.Reports
{
	[ClassTranslation(37515, 37492)]

	public class EntityContractData
	{
		[DisplayNameLocalized(31638)]
		[ColumnWidth(60)]
		[EntityLinkCellTemplate(typeof(EntityContract))]
		public Int32 Id { get; set; }

		/// <summary>
		/// The key column renders as a link to the Entity and sorts with the
		/// SortByEntityDescription mode instead of the default ordering of the key text.
		/// </summary>
		[DisplayNameLocalized(31253)]
		[ColumnWidth(80)]
		[EntityType(typeof(Entity), "EntityKeyId")]
		[EntityLinkCellTemplate(typeof(Entity))]
		[ColumnCustomSort(ColumnCustomSort.ColumnCustomSortMode.SortByEntityDescription)]
		public String EntityKeyId { get; set; }

		[DisplayNameLocalized(37388)]
		[ColumnWidth(200)]
		public String EntityName { get; set; }

		[DisplayNameLocalized(37490)]
		[ColumnWidth(120)]
		public String ContractGroupDescription { 	get; set; }

		[DisplayNameLocalized(37491)]
		[ColumnWidth(120)]
		public String ContractTypeDescription { get; set; }
        
		/// <summary>
		/// ContractCostValue, ContractValue and ContractValueRP all use the same amount template
		/// argument, so changing one without the others makes the three amount columns render
		/// differently.
		/// </summary>
		[DisplayNameLocalized(37534)]
		[ColumnWidth(80)]
		[AmountCellTemplate(true)] 
		public Decimal ContractCostValue { get; set; }
        
		[DisplayNameLocalized(32166)]
		[ColumnWidth(80)]
        [AmountCellTemplate(true)]
        public Decimal ContractValue { get; set; }

        [DisplayNameLocalized(33905)]
        [ColumnWidth(80)]
        [AmountCellTemplate(true)]
        public Decimal ContractValueRP { get; set; }

		[DisplayNameLocalized(31842)]
		[ColumnWidth(100)]
        public DateTime StartDate { get; set; }

		[DisplayNameLocalized(31843)]
		[ColumnWidth(100)]
        public DateTime EndDate { get; set; }

		[DisplayNameLocalized(37405)]
		[ColumnWidth(100)]
        public Decimal TotalHours { get; set; }

		[DisplayNameLocalized(37535)]
		[ColumnWidth(100)]
        public Decimal UsedHours { get; set; }

		/// <summary>
		/// AvailableHours is a plain settable value; nothing in this type derives it from
		/// TotalHours and UsedHours.
		/// </summary>
		[DisplayNameLocalized(37536)]
		[ColumnWidth(100)]
        public Decimal AvailableHours { get; set; }

		[DisplayNameLocalized(30157)]
		[ColumnWidth(50)]
        public Boolean Canceled { get; set; }

		[DisplayNameLocalized(32897)]
		[ColumnWidth(400)]
        public String Observation { get; set; }

        /// <summary>
        /// The nested list reuses the same display id as ContractTypeDescription and sets no
        /// ColumnWidth.
        /// </summary>
        [DisplayNameLocalized(37491)]
		public List<EntityContractTypeData> EntityContractType { get; set; }

		#region Constructor

		/// <summary>
		/// All properties keep their defaults, so EntityContractType stays null until a caller
		/// assigns a list.
		/// </summary>
		public EntityContractData()
		{
		}
		#endregion
		
}
	
	[ClassTranslation(37491, 37491)]

    public class EntityContractTypeData
    {
		[DisplayNameLocalized(37415)]
		[ColumnWidth(60)]
		[EntityLinkCellTemplate(typeof(EntityContractType))]
		public Int32 Id { get; set; }

		[DisplayNameLocalized(37416)]
		[ColumnWidth(300)]
        public String Description { get; set; }

		[DisplayNameLocalized(37488)]
		[ColumnWidth(70)]
        public Boolean Renewable { get; set; }

		/// <summary>
		/// The enum cell template is given the same enum type as the property, so both must change
		/// together.
		/// </summary>
		[DisplayNameLocalized(37489)]
		[ColumnWidth(100)]
		[EnumCellTemplate(typeof(SimplePeriodicityType))]
        public SimplePeriodicityType Periodicity { get; set; }

		[DisplayNameLocalized(37516)]
		[ColumnWidth(100)]
		[EnumCellTemplate(typeof(ContractServiceType))]
        public ContractServiceType ContractServiceType { get; set; }
    }
}
