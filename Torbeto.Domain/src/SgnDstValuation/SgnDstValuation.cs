/*
 * Node of a valuation tree holding two risk levels for a document or group. It also records the
 * estimation group it belongs to and whether it is the total-estimation row.
 */
namespace Torbeto.Domain.SgnDstValuation
{
	public class SgnDstValuation
	{
		public int? Id
		{
			get;
			set;
		}
		public int? ParentId
		{
			get;
			set;
		}
		public bool Group
		{
			get;
			set;
		}
		public bool RskLvlEstimated
		{
			get;
			set;
		}
		public int? CntRskLevel
		{
			get;
			set;
		}
		public int? InbRskLevel
		{
			get;
			set;
		}
		public int? DocumentId
		{
			get;
			set;
		}
		public int? EstimationGroupId
		{
			get;
			set;
		}
		public bool? IsTotalEstimation
		{
			get;
			set;
		}

		public SgnDstValuation()
		{
		}
	}
}
