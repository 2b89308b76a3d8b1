/*
 * Entity for the Settings table with one row's version strings, source server, company names,
 * task, year, file number, status and licence data. It also holds the same calculation fields as
 * CalculationSetting. FileName is produced by the database, and the decimal rates and balances use
 * numeric columns.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Torbeto.Domain.FileSettings
{
	[Table("Settings")]
	public class FileSettings
	{
		public int Id
		{
			get;
			set;
		}

		public string Version
		{
			get;
			set;
		}

		public string IntVersion
		{
			get;
			set;
		}

		public string SrcServer
		{
			get;
			set;
		}

        /// <summary>
        /// Because FileName is marked as computed, Entity Framework reads it back from the database
        /// after insert or update and never writes a value assigned here.
        /// </summary>
        [DatabaseGeneratedAttribute(DatabaseGeneratedOption.Computed)]
		public string FileName
		{
			get;
			set;
		}

		public string AdtCmpCode
		{
			get;
			set;
		}

		public string AdtCmpName
		{
			get;
			set;
		}

		public string ClnCmpName
		{
			get;
			set;
		}

		public string Task
		{
			get;
			set;
		}

		/// <summary>
		/// Year is a nullable decimal, not an int.
		/// </summary>
		public decimal? Year
		{
			get;
			set;
		}

		public string FileNo
		{
			get;
			set;
		}

		/// <summary>
		/// Status is a non-nullable int, so it reads 0 until set.
		/// </summary>
		public int Status
		{
			get;
			set;
		}

		public string LicenceNo
		{
			get;
			set;
		}

		/// <summary>
		/// Both licence dates are nullable, so a row can exist with no issue or expiry date.
		/// </summary>
		public DateTime? DateOfIssue
		{
			get;
			set;
		}

		public DateTime? ValidUntil
		{
			get;
			set;
		}

		public string Licence
		{
			get;
			set;
		}

		public string SrcUserId
		{
			get;
			set;
		}

		public DateTime? SrcImpDtTime
		{
			get;
			set;
		}

		public DateTime? SrcExpDtTime
		{
			get;
			set;
		}

		/// <summary>
		/// TypeName numeric makes the mapping use a numeric column instead of the default decimal
		/// column type; the same applies to the other rates and the two balances.
		/// </summary>
		[Column(TypeName="numeric")]
		public decimal? SgnLvlIntPrmErrRate
		{
			get;
			set;
		}

		[Column(TypeName="numeric")]
		public decimal? SgnLvlIntMinPrmErrRate
		{
			get;
			set;
		}

		[Column(TypeName="numeric")]
		public decimal? SgnLvlFnlPrmErrRate
		{
			get;
			set;
		}

		[Column(TypeName="numeric")]
		public decimal? SgnLvlFnlMinPrmErrRate
		{
			get;
			set;
		}

		public int? SlsIncBlnProfitId
		{
			get;
			set;
		}

		public int? SlsCstBlnProfitId
		{
			get;
			set;
		}

		public int? SlsExpBlnProfitId
		{
			get;
			set;
		}

		public int? AdmExpBlnProfitId
		{
			get;
			set;
		}

		public int? OthActBlnProfitId
		{
			get;
			set;
		}

		public int? FnsInvActBlnProfitId
		{
			get;
			set;
		}

		public int? SclScrPblAccountId
		{
			get;
			set;
		}

		[Column(TypeName="numeric")]
		public decimal? SclScrIntBalance
		{
			get;
			set;
		}

		[Column(TypeName="numeric")]
		public decimal? SclScrEndBalance
		{
			get;
			set;
		}

		public FileSettings()
		{
		}
	}
}
