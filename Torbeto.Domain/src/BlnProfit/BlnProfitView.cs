/*
 * Read model of a BlnProfit line implementing IParent, with the same member set as
 * BlnProfitReportView: the entity's sums and result-summary fields, type ids as ints, and FllNo,
 * Group and Sort added.
 */
using Torbeto.Domain.Documents;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Torbeto.Domain.BlnProfit
{
    public class BlnProfitView : IParent
    {
        public int? Id { get; set; }
        public int? ParentId { get; set; }
        public string Code { get; set; }
        public int No { get; set; }
        public string Name { get; set; }
        public int TypeId { get; set; }
        public int CodeTypeId { get; set; }
        public int SortTypeId { get; set; }
        public Boolean Debit { get; set; }
        public Boolean Accumulative { get; set; }
        /// <summary>
        /// Sums are nullable decimals without a numeric column type, since this type carries no
        /// table mapping.
        /// </summary>
        public decimal? ClnBlnBfrAdtSum { get; set; }
        public decimal? LstYrFnnDtSum { get; set; }
        public decimal? AdtYrPrognosisSum { get; set; }
        public string PrgComment { get; set; }
        public Boolean AdtPrgSmrGroup { get; set; }
        public string AdtPrgSmrComment { get; set; }

        public decimal? SumBfr1 { get; set; }
        public decimal? SumBfr2 { get; set; }
        public decimal? SumBfr3 { get; set; }
        public decimal? SumPrognosis { get; set; }

        /// <summary>
        /// Result-summary fields with the same names and types as on BlnProfit.
        /// </summary>
        public Boolean? RslSmrExpSelection { get; set; }
        public decimal? RslSmrExpSlcAmount { get; set; }
        public string RslSmrMstAgreed { get; set; }
        public string RslSmrCrcAgreed { get; set; }
        public DateTime? RslSmrCrcDate { get; set; }
        public string RslSmrCorrected { get; set; }
        public DateTime? RslSmrCrcVrfDate { get; set; }

        /// <summary>
        /// Significance-level group and amount, both nullable as on the entity.
        /// </summary>
        public int? SgnLvlGroupId { get; set; }
        public decimal? SgnLvlIntAmount { get; set; }

        /// <summary>
        /// FllNo, Group and Sort have no counterpart on the BlnProfit entity.
        /// </summary>
        public string FllNo { get; set; }
        public Boolean Group { get; set; }
        public string Sort { get; set; }
    }

}
