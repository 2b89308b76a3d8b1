/*
 * Same shape as DocFile: a file name, its bytes and the owning document id. It has no table
 * mapping.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Torbeto.Domain.Documents
{
	public class DocFileInfo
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

		public DocFileInfo()
		{
		}
	}
}
