/*
 * Questionnaire node, a group or a question depending on Group, tied to a document and numbered by
 * No under its parent. It implements IReqursiveNo and IParent.
 */
using Torbeto.Domain.Documents;

namespace Torbeto.Domain.Questionaries
{
	public class Questionaries : IReqursiveNo, IParent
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

		public int? DocumentId
		{
			get;
			set;
		}

		public int No
		{
			get;
			set;
		}

		public string Question
		{
			get;
			set;
		}

		public bool Group
		{
			get;
			set;
		}

		public string MtdReference
		{
			get;
			set;
		}

		public string Answer
		{
			get;
			set;
		}

		public string Comment
		{
			get;
			set;
		}

		public bool? Memorandum
		{
			get;
			set;
		}

		public int? Estimation
		{
			get;
			set;
		}

		public bool? RskIsFctEstimated
		{
			get;
			set;
		}

		public int? RskAssertionId
		{
			get;
			set;
		}

		public bool? RskIsSpread
		{
			get;
			set;
		}

		/// <summary>
		/// Probability and influence are decimals here, the same type TotalUnitedImpact multiplies.
		/// </summary>
		public decimal? RskProbability
		{
			get;
			set;
		}

		public decimal? RskInfluence
		{
			get;
			set;
		}

		public int? RelatedDocumentId
		{
			get;
			set;
		}

		public Questionaries()
		{
		}
	}
}
