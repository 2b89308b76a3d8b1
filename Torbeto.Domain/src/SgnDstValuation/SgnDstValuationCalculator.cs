/*
 * Computes risk levels over a list of valuation rows, in place, in four ordered passes. First,
 * rows in estimation group 0 whose document has RiskEstimation get InbRskLevel from their
 * questions' impacts. Next, every row gets UnitedRskLevel as the product of its two levels. Then
 * each parent's united level is replaced by a value distributed from its children's. Last, the
 * total-estimation row fills any missing levels from leaf rows in estimation groups 0 to 2.
 * CalculateDistributedRiskLevel maps each sum onto a level list by cutting the range into equal
 * bands.
 */
using Torbeto.Domain.Questionaries;
using Torbeto.Domain.Types;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Torbeto.Domain.SgnDstValuation
{
	public class SgnDstValuationCalculator
	{
		/// <summary>
		/// Positive RiskLevel values in ascending order, since Enum.GetValues sorts by value. Zero
		/// and negative members are dropped, and the count sets how many bands a range is split
		/// into.
		/// </summary>
		private static List<int> riskLevels = Enum.GetValues(typeof(RiskLevel)).Cast<int>().Where<int>((int s) => s > 0).ToList<int>();

		/// <summary>
		/// The same for UnitedRisk, used when recomputing parents' united levels.
		/// </summary>
		private static List<int> unitedRiskLevels = Enum.GetValues(typeof(UnitedRisk)).Cast<int>().Where<int>((int s) => s > 0).ToList<int>();

		/// <summary>
		/// The scale maximum is the number of estimated leaf questions, and the value placed on it
		/// is the summed TotalImpact of the root nodes.
		/// </summary>
		private int? CalculateEstimatedDocumentRisk(Dictionary<int, TotalUnitedImpact> dicUnititedImpact)
		{
			// Counts non-group entries whose RskIsFctEstimated is true. With three levels, 6 such
			// questions give step 2, so a root total of 3 falls in (2,4] and takes the second
			// level.
			int num = dicUnititedImpact.Count<KeyValuePair<int, TotalUnitedImpact>>((KeyValuePair<int, TotalUnitedImpact> w) => (w.Value.Group || !w.Value.RskIsFctEstimated.HasValue ? false : w.Value.RskIsFctEstimated.Value));
			double num1 = (double)num / (double)SgnDstValuationCalculator.riskLevels.Count<int>();
			int? nullable = null;
			// Only roots that have a TotalImpact are summed. If there are none the total stays
			// null, and so does the result.
			foreach (KeyValuePair<int, TotalUnitedImpact> keyValuePair in 
				from s in dicUnititedImpact
				where (s.Value.ParentId.HasValue ? false : s.Value.TotalImpact.HasValue)
				select s)
			{
				if (!nullable.HasValue)
				{
					nullable = new int?(0);
				}
				int? nullable1 = nullable;
				int? totalImpact = keyValuePair.Value.TotalImpact;
				nullable = (nullable1.HasValue & totalImpact.HasValue ? new int?(nullable1.GetValueOrDefault() + totalImpact.GetValueOrDefault()) : null);
			}
			int? nullable2 = nullable;
			double? nullable3 = (nullable2.HasValue ? new double?((double)nullable2.GetValueOrDefault()) : null);
			return this.CalculateDistributedRiskLevel(nullable3, num1, SgnDstValuationCalculator.riskLevels);
		}

		/// <summary>
		/// Returns -1 unchanged, and gives null for a null or 0 total. Otherwise it returns the
		/// i-th positive level, counting from 1, where (i-1)*step &lt; total &lt;= i*step. For
		/// example, step 1.5 with levels [1,2,3] and total 2 fails band 1 (2 &gt; 1.5) and meets
		/// band 2 (1.5 &lt; 2 &lt;= 3), giving 2. Totals beyond the last band, other negatives, or
		/// a step of 0 give null.
		/// </summary>
		public int? CalculateDistributedRiskLevel(double? totalValue, double step, List<int> rskLevels)
		{
			int? nullable;
			if (totalValue.HasValue)
			{
				double? nullable1 = totalValue;
				double num = -1;
				if (nullable1.GetValueOrDefault() == num & nullable1.HasValue)
				{
					return -1;
				}
				nullable1 = totalValue;
				num = 0;
				if (nullable1.GetValueOrDefault() == num & nullable1.HasValue)
				{
					nullable = null;
					return nullable;
				}
				int num1 = 1;
				foreach (int rskLevel in rskLevels)
				{
					// A skipped entry does not advance num1, so bands count only positive levels.
					if (rskLevel <= 0)
					{
						continue;
					}
					double num2 = (num1 - 1) * step;
					nullable1 = totalValue;
					if (num2 < nullable1.GetValueOrDefault() & nullable1.HasValue)
					{
						nullable1 = totalValue;
						double num3 = num1 * step;
						if (nullable1.GetValueOrDefault() <= num3 & nullable1.HasValue)
						{
							return new int?(rskLevel);
						}
					}
					num1++;
				}
			}
			nullable = null;
			return nullable;
		}

		/// <summary>
		/// Every row needs a unique, non-null Id, and every ParentId must equal some row's Id.
		/// Otherwise building the dictionary or the parent lookup throws.
		/// </summary>
		public void CaclulateSgnDstValuations(List<SgnDstEvaluationView> list, IQstQuestionRepository iQuestionRepository, IQstDocumentRepository documentRepository)
		{
			// The first row flagged IsTotalEstimation is kept for the last pass. There may be
			// none, in which case that pass changes nothing.
			SgnDstEvaluationView sgnDstEvaluationView = list.FirstOrDefault<SgnDstEvaluationView>((SgnDstEvaluationView s) => (!s.IsTotalEstimation.HasValue ? false : s.IsTotalEstimation.Value));
			// Only rows whose EstimationGroupId is exactly 0 (not null) are considered. Rows that
			// already have an InbRskLevel, or that have no document, are skipped.
			foreach (SgnDstEvaluationView sgnDstEvaluationView1 in 
				from s in list
				where s.EstimationGroupId.GetValueOrDefault() == 0 & s.EstimationGroupId.HasValue
				select s)
			{
				int? inbRskLevel = sgnDstEvaluationView1.InbRskLevel;
				if ((inbRskLevel.HasValue ? true : !sgnDstEvaluationView1.DocumentId.HasValue))
				{
					continue;
				}
				QstDocumentView qstDocument = documentRepository.GetQstDocument(sgnDstEvaluationView1.DocumentId.Value);
				// Only documents flagged RiskEstimation get a computed level, and
				// InbRskLevelCalculated records that this pass set it.
				if ((!qstDocument.RiskEstimation.HasValue ? false : qstDocument.RiskEstimation.Value))
				{
					Dictionary<int, TotalUnitedImpact> dictionary = iQuestionRepository.CalculateUnitedImpact(sgnDstEvaluationView1.DocumentId.Value);
					sgnDstEvaluationView1.InbRskLevel = this.CalculateEstimatedDocumentRisk(dictionary);
					sgnDstEvaluationView1.InbRskLevelCalculated = new bool?(true);
				}
			}
			// Every row, groups included, gets a united level here. Parents are overwritten in the
			// next loop.
			foreach (SgnDstEvaluationView sgnDstEvaluationView2 in list)
			{
				sgnDstEvaluationView2.UnitedRskLevel = SgnDstValuationCalculator.CalculateUnitedRisk(sgnDstEvaluationView2.InbRskLevel, sgnDstEvaluationView2.CntRskLevel);
			}
			Dictionary<int, SgnDstEvaluationView> sgnDstEvaluationViews = list.ToDictionary<SgnDstEvaluationView, int>((SgnDstEvaluationView s) => s.Id.Value);
			// Rows are grouped by ParentId, so only rows that have at least one child are
			// recomputed.
			foreach (KeyValuePair<int, List<SgnDstEvaluationView>> keyValuePair in (
				from s in list
				where s.ParentId.HasValue
				select s).GroupBy<SgnDstEvaluationView, int>((SgnDstEvaluationView s) => s.ParentId.Value).ToDictionary<IGrouping<int, SgnDstEvaluationView>, int, List<SgnDstEvaluationView>>((IGrouping<int, SgnDstEvaluationView> s) => s.Key, (IGrouping<int, SgnDstEvaluationView> s) => s.ToList<SgnDstEvaluationView>()))
			{
				int? nullable = null;
				int num = 0;
				int num1 = 0;
				// Positive child levels are summed and counted in num, and negative ones are
				// counted in num1. Null and 0 children count in neither.
				foreach (SgnDstEvaluationView value in keyValuePair.Value)
				{
					int? unitedRskLevel = value.UnitedRskLevel;
					if ((!unitedRskLevel.HasValue ? false : unitedRskLevel.Value > 0))
					{
						if (!nullable.HasValue)
						{
							nullable = new int?(0);
						}
						int? nullable1 = nullable;
						unitedRskLevel = value.UnitedRskLevel;
						nullable = (nullable1.HasValue & unitedRskLevel.HasValue ? new int?(nullable1.GetValueOrDefault() + unitedRskLevel.GetValueOrDefault()) : null);
						num++;
					}
					unitedRskLevel = value.UnitedRskLevel;
					if ((!unitedRskLevel.HasValue ? false : unitedRskLevel.Value < 0))
					{
						num1++;
					}
				}
				// If every child is negative the total becomes -1, which passes straight through.
				// A mix of negative and null children leaves the total null, and so the result.
				if (num1 == keyValuePair.Value.Count)
				{
					nullable = -1;
				}
				SgnDstEvaluationView sgnDstEvaluationView3 = sgnDstEvaluationViews[keyValuePair.Key];
				int? nullable2 = nullable;
				// Each counted child adds 9 to the scale, and num*9/count is integer division. For
				// example, 2 children over 3 levels give step 6, and levels 4 and 9 sum to 13,
				// which lies in (12,18] and gives the third level.
				sgnDstEvaluationView3.UnitedRskLevel = this.CalculateDistributedRiskLevel((nullable2.HasValue ? new double?((double)nullable2.GetValueOrDefault()) : null), num * 9 / SgnDstValuationCalculator.unitedRiskLevels.Count<int>(), SgnDstValuationCalculator.unitedRiskLevels);
			}
			// The last pass reads non-group rows whose EstimationGroupId is 0, 1 or 2.
			HashSet<int> nums = new HashSet<int>()
			{
				0,
				1,
				2
			};
			// num2 and num4 count and sum positive InbRskLevel values, and num3 and num5 do the
			// same for CntRskLevel. num6 and num7 count non-positive ones, and num8 counts every
			// matching row.
			int num2 = 0;
			int num3 = 0;
			int num4 = 0;
			int num5 = 0;
			int num6 = 0;
			int num7 = 0;
			int num8 = 0;
			foreach (SgnDstEvaluationView item in 
				from w in list
				where (!w.EstimationGroupId.HasValue || w.Group ? false : nums.Contains(w.EstimationGroupId.Value))
				select w)
			{
				int? nullable3 = item.InbRskLevel;
				if (nullable3.HasValue)
				{
					nullable3 = item.InbRskLevel;
					if (nullable3.Value <= 0)
					{
						num6++;
					}
					else
					{
						num2++;
						int num9 = num4;
						nullable3 = item.InbRskLevel;
						num4 = num9 + nullable3.Value;
					}
				}
				nullable3 = item.CntRskLevel;
				if (nullable3.HasValue)
				{
					nullable3 = item.CntRskLevel;
					if (nullable3.Value <= 0)
					{
						num7++;
					}
					else
					{
						num3++;
						int num10 = num5;
						nullable3 = item.CntRskLevel;
						num5 = num10 + nullable3.Value;
					}
				}
				num8++;
			}
			// The sum becomes -1 only when every matching row has a non-positive level, which
			// includes the case of no matching rows. A null level counts toward num8 but not num6
			// or num7, so it prevents -1.
			if (num8 == num7)
			{
				num5 = -1;
			}
			if (num8 == num6)
			{
				num4 = -1;
			}
			// Multiplying by 3 and dividing by 3 leaves the step equal to the count of positive
			// levels. For example, InbRskLevel values 1, 2 and 3 give step 3 and sum 6, which lies
			// in (3,6] and gives the second level.
			double num11 = (double)(num2 * 3);
			double num12 = (double)(num3 * 3);
			double num13 = num11 / (double)3;
			double num14 = num12 / (double)3;
			// Levels the total row already has are kept, and its united level is recomputed from
			// the resulting pair.
			if (sgnDstEvaluationView != null)
			{
				int? inbRskLevel1 = sgnDstEvaluationView.InbRskLevel;
				if (!inbRskLevel1.HasValue)
				{
					sgnDstEvaluationView.InbRskLevel = this.CalculateDistributedRiskLevel(new double?((double)num4), num13, SgnDstValuationCalculator.riskLevels);
				}
				inbRskLevel1 = sgnDstEvaluationView.CntRskLevel;
				if (!inbRskLevel1.HasValue)
				{
					sgnDstEvaluationView.CntRskLevel = this.CalculateDistributedRiskLevel(new double?((double)num5), num14, SgnDstValuationCalculator.riskLevels);
				}
				sgnDstEvaluationView.UnitedRskLevel = SgnDstValuationCalculator.CalculateUnitedRisk(sgnDstEvaluationView.InbRskLevel, sgnDstEvaluationView.CntRskLevel);
			}
		}

		/// <summary>
		/// Multiplies the two levels. Both negative gives -1, a single negative is treated as 1,
		/// and a null on either side gives null. For example, (-1, 3) gives 1*3 = 3 and (2, null)
		/// gives null.
		/// </summary>
		public static int? CalculateUnitedRisk(int? inbRskLevel, int? cntRskLevel)
		{
			if (inbRskLevel.HasValue && inbRskLevel.Value < 0 && cntRskLevel.HasValue && cntRskLevel.Value < 0)
			{
				return new int?(-1);
			}
			int? inbRskLevel1 = (!inbRskLevel.HasValue || inbRskLevel.Value >= 0 ? inbRskLevel : new int?(1));
			int? cntRskLevel1 = (!cntRskLevel.HasValue || cntRskLevel.Value >= 0 ? cntRskLevel : new int?(1));
			int? nullable;
			if (inbRskLevel1.HasValue & cntRskLevel1.HasValue)
			{
				nullable = new int?(inbRskLevel1.GetValueOrDefault() * cntRskLevel1.GetValueOrDefault());
			}
			else
			{
				nullable = null;
			}
			return nullable;
		}
	}
}
