/*
 * Keeps the global discount list in step with edits: new entries are appended, while existing ones
 * are replaced or removed by matching Points.
 */
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Business
{
	public static class PointsConfigDiscountHelper
	{
		public static void SaveToList(PointsConfigDiscount value, bool isNew)
		{
			if(isNew)
				GlobalVars.GlobalPointSystemSettings.ConfigDiscountList.Add(value);
			else
			{
				// Matching uses Points alone, so an update whose Points value has no match changes
				// nothing.
				int index = GlobalVars.GlobalPointSystemSettings.ConfigDiscountList.FindIndex(x => x.Points == value.Points);
				if(index >= 0)
					GlobalVars.GlobalPointSystemSettings.ConfigDiscountList[index] = value;
			}
		}

		public static void DeleteFromList(PointsConfigDiscount value)
		{
			// Only the first entry with equal Points is removed.
			int index = GlobalVars.GlobalPointSystemSettings.ConfigDiscountList.FindIndex(x => x.Points == value.Points);
			if(index >= 0)
				GlobalVars.GlobalPointSystemSettings.ConfigDiscountList.RemoveAt(index);
		}
	}
}
