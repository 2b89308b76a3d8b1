/*
 * Node of an estimation tree. SumChild totals Estimation values down a parent-to-children map and
 * caches each group's total in ClcEstimation.
 */
using System.Collections.Generic;

namespace Torbeto.Domain.Questionaries
{
	public class QstEstimation
	{
		public int Id;

		public int? ParentId;

		public int? Estimation;

		public int? ClcEstimation;

		public bool Group;

		public QstEstimation()
		{
		}

		public int SumChild(Dictionary<int, List<QstEstimation>> dicParentChilds)
		{
			int num = Estimation.GetValueOrDefault();
			// A cached ClcEstimation is returned at once. A non-group node returns its own
			// Estimation (null counts as 0) and is not cached.
			if (ClcEstimation.HasValue)
			{
				return ClcEstimation.Value;
			}
			if (!Group)
			{
				return num;
			}
			if (dicParentChilds.ContainsKey(Id))
			{
				foreach (QstEstimation estimation in dicParentChilds[Id])
				{
					// A group's total starts from its own Estimation and adds each child's sum.
					// For example, 2 with children 3 and 4 gives 9. A group with no entry in the
					// map keeps just its own value.
					num += estimation.SumChild(dicParentChilds);
				}
			}
			ClcEstimation = new int?(num);
			return num;
		}
	}
}
