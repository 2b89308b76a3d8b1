/*
 * Tree node for counting questions whose probability times influence reaches 20. CalculateTotal
 * walks a parent-to-children map, scores each qualifying leaf 1, and sums those scores into every
 * enclosing group. Each result is cached in TotalImpact.
 */
using System.Collections.Generic;

namespace Torbeto.Domain.Questionaries
{
	public class TotalUnitedImpact
	{
		public int Id;

		public int? ParentId;

		public int? TotalImpact;

		public int? UnitedImpact;

		public bool Group;

		public bool? RskIsFctEstimated;

		public decimal? RskProbability;

		public decimal? RskInfluence;

		public TotalUnitedImpact()
		{
		}

		public int CalculateTotal(Dictionary<int, List<TotalUnitedImpact>> dicParentChilds)
		{
			int num = 0;
			if (this.TotalImpact.HasValue)
			{
				return this.TotalImpact.Value;
			}
			if (!this.Group)
			{
				// A leaf not marked as estimated gets product 0. The probability is truncated to
				// an int before multiplying, so 4.7 and 5 give 4*5=20, which scores 1.
				decimal num1 = (this.RskIsFctEstimated.GetValueOrDefault(false) ? (decimal)((int)this.RskProbability.GetValueOrDefault()) * this.RskInfluence.GetValueOrDefault() : new decimal(0));
				this.UnitedImpact = new int?((int)num1);
				num = (this.UnitedImpact.Value < 20 ? 0 : 1);
			}
			else if (dicParentChilds.ContainsKey(this.Id))
			{
				foreach (TotalUnitedImpact item in dicParentChilds[this.Id])
				{
					num = num + item.CalculateTotal(dicParentChilds);
				}
			}
			// Leaves and groups are both cached, and a group with no entry in the map stores 0.
			this.TotalImpact = new int?(num);
			return num;
		}
	}
}
