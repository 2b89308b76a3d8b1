/*
 * Entity for the BlnProfit table, one line of a tree built through ParentId, carrying flags and
 * before-audit, last-year and prognosis sums. BlnProfitCalculator takes a list of these and copies
 * Id, ParentId, Code, Name, Type, Debit, Accumulative, ClnBlnBfrAdtSum and SgnLvlGroupId into
 * report lines, so those members feed the report.
 */
using Torbeto.Domain.Common;
using Torbeto.Domain.Documents;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Torbeto.Domain.BlnProfit
{
    [Table("BlnProfit")]
    public class BlnProfit : IParent, IReqursiveNo, IReqursiveSortType
    {
        /// <summary>
        /// Nullable here, but BlnProfitCalculator reads Id.Value, so any row passed to it must
        /// already have an Id.
        /// </summary>
        public int? Id { get; set; }
        public int? ParentId { get; set; }
        public string Code { get; set; }
        public int No { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Copied to BlnProfitReportLine.TypeId, which DfrView casts to BlnPrfType.
        /// </summary>
        public int Type { get; set; }
        /// <summary>
        /// CodeType and SortType are Booleans here, while the view models carry them as int ids.
        /// </summary>
        public Boolean CodeType { get; set; }
        public Boolean SortType { get; set; }
        public Boolean Debit { get; set; }
        /// <summary>
        /// BlnProfitCalculator makes the report line accumulative when this is true or when any
        /// input row names this row as its parent.
        /// </summary>
        public Boolean Accumulative { get; set; }
        /// <summary>
        /// The calculator replaces this value with the sum over the row's children on the report
        /// line only; the entity keeps its own value.
        /// </summary>
        [Column(TypeName = "numeric")]
        public decimal? ClnBlnBfrAdtSum { get; set; }
        [Column(TypeName = "numeric")]
        public decimal? LstYrFnnDtSum { get; set; }
        [Column(TypeName = "numeric")]
        public decimal? AdtYrPrognosisSum { get; set; }
        public string PrgComment { get; set; }
        public Boolean AdtPrgSmrGroup { get; set; }
        public string AdtPrgSmrComment { get; set; }

        [Column(TypeName = "numeric")]
        public decimal? SumBfr1 { get; set; }
        [Column(TypeName = "numeric")]
        public decimal? SumBfr2 { get; set; }
        [Column(TypeName = "numeric")]
        public decimal? SumBfr3 { get; set; }
        [Column(TypeName = "numeric")]
        public decimal? SumPrognosis { get; set; }

        /// <summary>
        /// The result-summary block has the same names and types as on AdtField.
        /// </summary>
        public Boolean? RslSmrExpSelection { get; set; }
        [Column(TypeName = "numeric")]
        public decimal? RslSmrExpSlcAmount { get; set; }
        public string RslSmrMstAgreed { get; set; }
        public string RslSmrCrcAgreed { get; set; }
        public DateTime? RslSmrCrcDate { get; set; }
        public string RslSmrCorrected { get; set; }
        public DateTime? RslSmrCrcVrfDate { get; set; }

        public int? SgnLvlGroupId { get; set; }
        /// <summary>
        /// Stored with the database numeric type like the other sums.
        /// </summary>
        [Column(TypeName = "numeric")]
        public decimal? SgnLvlIntAmount { get; set; }
    }
}
