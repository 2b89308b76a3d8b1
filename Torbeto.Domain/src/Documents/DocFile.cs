/*
 * Entity for the DocFile table that stores one named binary file and the id of the document it
 * belongs to.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Torbeto.Domain.Documents
{
	[Table("DocFile")]
	public class DocFile
	{
		public int? Id
		{
			get;
			set;
		}

		public int DocumentId
		{
			get;
			set;
		}

		public string DocName
		{
			get;
			set;
		}

		public byte[] Data
		{
			get;
			set;
		}

		public DocFile()
		{
		}
	}
}
