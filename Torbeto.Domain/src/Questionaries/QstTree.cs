/*
 * Maps the vwQuestionariesTree view to rows that link a tree node to its parent and to a document.
 */
using Torbeto.Domain.Documents;
using System.ComponentModel.DataAnnotations.Schema;

namespace Torbeto.Domain.Questionaries
{
	[Table("vwQuestionariesTree")]
	public class QstTree : IParent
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

		public QstTree()
		{
		}
	}
}
