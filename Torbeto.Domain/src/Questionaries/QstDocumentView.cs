/*
 * Document row used in questionnaires. It implements IShiftableNumber by presenting DocGroupId as
 * a read-only ParentId and DocNo as No, and it adds the estimation flags, sort key and conclusion
 * text.
 */
using Torbeto.Domain.Common;

namespace Torbeto.Domain.Questionaries
{
	public class QstDocumentView : IShiftableNumber
	{
		public int? Id
		{
			get;
			set;
		}

		public int? ParentId
		{
			// Computed from DocGroupId on each read, so ParentId is never null and cannot be
			// assigned.
			get
			{
				return new int?(this.DocGroupId);
			}
		}

		public int No
		{
			// No is an alias for DocNo, so a change through either one is seen by the other.
			get
			{
				return this.DocNo;
			}
			set
			{
				this.DocNo = value;
			}
		}

		public int DocGroupId
		{
			get;
			set;
		}

		public int DocNo
		{
			get;
			set;
		}

		public string FllNo
		{
			get;
			set;
		}

		public string DocName
		{
			get;
			set;
		}

		public bool? Memorandum
		{
			get;
			set;
		}

		public bool? Estimation
		{
			get;
			set;
		}

		public bool? RiskEstimation
		{
			get;
			set;
		}

		public bool? OvrEstimation
		{
			get;
			set;
		}

		public string Sort
		{
			get;
			set;
		}

		public string Conclusion
		{
			get;
			set;
		}

		public QstDocumentView()
		{
		}
	}
}
