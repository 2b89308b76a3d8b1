/*
 * Maps the vwAvlUsrDocuments view to rows holding only a document id, which is declared as the
 * key.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Torbeto.Domain.Documents
{
	[Table("vwAvlUsrDocuments")]
	public class UserDocument
	{
		[Key]
		public int? DocumentId
		{
			get;
			set;
		}

		public UserDocument()
		{
		}
	}
}
