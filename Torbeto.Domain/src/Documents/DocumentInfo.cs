/*
 * Flattened document summary that pairs a full group number string with the document number and
 * its text fields. Unlike Document, it has no table mapping, group id or flags.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Torbeto.Domain.Documents
{
	public class DocumentInfo
	{
		public int? Id
		{
			get;
			set;
		}

		public string FllGroupNo
		{
			get;
			set;
		}

		public int DocNo
		{
			get;
			set;
		}

		public string Description
		{
			get;
			set;
		}

		public string Comment
		{
			get;
			set;
		}

		public string Conclusion
		{
			get;
			set;
		}

		public string RsrRmrAdtConclusion
		{
			get;
			set;
		}

		public string RsrRmrAdtReport
		{
			get;
			set;
		}

		public string RsrRmrLtrDirection
		{
			get;
			set;
		}

		public DocumentInfo()
		{
		}
	}
}
