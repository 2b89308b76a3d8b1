/*
 * Entity for the Documents table: a numbered document inside the group named by DocGroupId. It
 * carries several description and result texts plus a set of flags.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Torbeto.Domain.Documents
{
	[Table("Documents")]
	public class Document
	{
		public int? Id
		{
			get;
			set;
		}

		public int DocGroupId
		{
			get;
			set;
		}

		public int No
		{
			get;
			set;
		}

		public string Description
		{
			get;
			set;
		}

		public string CntDescription
		{
			get;
			set;
		}

		/// <summary>
		/// The flags are nullable bools, so null stays distinct from false.
		/// </summary>
		public bool? IsExternal
		{
			get;
			set;
		}

		public string WebFrmFlName
		{
			get;
			set;
		}

		/// <summary>
		/// HasRsrRmr is the only non-nullable flag, so a new instance starts with false here rather
		/// than null.
		/// </summary>
		public bool HasRsrRmr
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

		public Document()
		{
		}
	}
}
