/*
 * Holds the calculation fields that FileSettings also carries: source user and import/export
 * times, four decimal rates, six BlnProfitId ids, an account id and two balances. There is no
 * table mapping, and every member except Id can be null.
 */
using System;

namespace Torbeto.Domain.FileSettings
{
	public class CalculationSetting
	{
		/// <summary>
		/// Id is a plain int, so a new instance starts at 0 rather than null.
		/// </summary>
		public int Id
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

		public decimal? SgnLvlIntPrmErrRate
		{
			get;
			set;
		}

		public decimal? SgnLvlIntMinPrmErrRate
		{
			get;
			set;
		}

		public decimal? SgnLvlFnlPrmErrRate
		{
			get;
			set;
		}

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

		public decimal? SclScrIntBalance
		{
			get;
			set;
		}

		public decimal? SclScrEndBalance
		{
			get;
			set;
		}

		public CalculationSetting()
		{
		}
	}
}
