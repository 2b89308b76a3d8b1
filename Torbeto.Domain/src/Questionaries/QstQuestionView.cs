/*
 * Variant of QstQuestionItemView that adds Comment and Sort and carries the assertion as text
 * instead of an id. It keeps the same question, answer and risk fields but does not implement
 * IShiftableNumber.
 */
namespace Torbeto.Domain.Questionaries
{
	public class QstQuestionView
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

		/// <summary>
		/// Holds assertion text, not the RskAssertionId used by the other question types.
		/// </summary>
		public string RskAssertionDescr
		{
			get;
			set;
		}

		public bool? RskIsSpread
		{
			get;
			set;
		}

		public int? RskProbability
		{
			get;
			set;
		}

		public int? RskInfluence
		{
			get;
			set;
		}

		public string FllNo
		{
			get;
			set;
		}

		public string Sort
		{
			get;
			set;
		}

		public int? RelatedDocumentId
		{
			get;
			set;
		}
	}
}
