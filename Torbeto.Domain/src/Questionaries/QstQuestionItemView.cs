/*
 * Flat questionnaire row, either a group or a question, implementing IShiftableNumber. It holds
 * the parent link, owning document, number, question, method reference and answer, the risk fields
 * (estimated flag, assertion id, spread flag, probability, influence), FllNo and a related
 * document id.
 */
using Torbeto.Domain.Common;
using System.ComponentModel.DataAnnotations.Schema;

namespace Torbeto.Domain.Questionaries
{
	public class QstQuestionItemView : IShiftableNumber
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
		/// RskProbability and RskInfluence are ints here, whereas Questionaries and
		/// TotalUnitedImpact hold them as decimals.
		/// </summary>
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

		public int? RelatedDocumentId
		{
			get;
			set;
		}
	}
}
