/*
 * Entity mapped to the AccAnlData table that records, for one account (AccountId), a registered
 * sum against a sum taken from documents, document and copy presence flags, correction details and
 * a validity period. ParentId lets rows nest under other rows, and AccAnlDtGroupId is the one
 * required grouping key besides AccountId.
 */
using Torbeto.Domain.Documents;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Torbeto.Domain.Accounts
{
    [Table("AccAnlData")]
    public class AccAnlData 
    {
        public int Id { get; set; }
        public int? ParentId { get; set; }
        public int AccountId { get; set; }
        public string Description { get; set; }
        public string Notes { get; set; }
        /// <summary>
        /// Sums use the database numeric type rather than the provider's default decimal mapping.
        /// </summary>
        [Column(TypeName = "numeric")]
        public decimal? SumRegistered { get; set; }
        [Column(TypeName = "numeric")]
        public decimal? SumByDocs { get; set; }
        /// <summary>
        /// Marked as computed, so Entity Framework never writes this column and reads the
        /// database's value back after inserts and updates; setting it in code has no effect on the
        /// stored row.
        /// </summary>
        [Column(TypeName = "numeric")]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public decimal? SumDiff { get; set; }
        public Boolean? AllDcsPresent { get; set; }
        public Boolean? DcsCpPresent { get; set; }
        /// <summary>
        /// Archive numbers are capped at 1000 characters by the validation attribute.
        /// </summary>
        [StringLength(1000)]
        public string DcsCpArchivesNo { get; set; }
        public Boolean? CrcNeeded { get; set; }
        [Column(TypeName = "numeric")]
        public decimal? CrcAmount { get; set; }
        public int? CrcCrsAccountId { get; set; }
        public Boolean? CrcSystematic { get; set; }
        [StringLength(500)]
        public string OthNotes { get; set; }
        public DateTime? BgnDate { get; set; }
        public DateTime? EndDate { get; set; }
        public int? Existence { get; set; }
        public Boolean IsLstYear { get; set; }

        public int AccAnlDtGroupId { get; set; }
    }
}
