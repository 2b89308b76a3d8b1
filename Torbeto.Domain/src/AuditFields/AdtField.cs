/*
 * Entity for the AdtFields table: a numbered audit field tied to several documents by Id, with a
 * block of result-summary values. AdtPrgDocumentId and AdtRslGnrDocumentId are required, and the
 * other document links are nullable.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Torbeto.Domain.AuditFields
{
    [Table("AdtFields")]
    public class AdtField
    {
        public int? Id { get; set; }
        public int No { get; set; }
        public string Description { get; set; }
        public string GntDescription { get; set; }
        public int AdtPrgDocumentId { get; set; }
        public int AdtRslGnrDocumentId { get; set; }
        public int? AdtPrgSmrDocumentId { get; set; }
        public int? AcnTrnDocumentId { get; set; }
        public int? AcnAnlDtDocumentId { get; set; }
        public int? AcnSlcClcDocumentId { get; set; }
        /// <summary>
        /// Required flag, unlike RslSmrExpSelection below, which may be null.
        /// </summary>
        public Boolean RslSummary { get; set; }

        /// <summary>
        /// The RslSmr members repeat the same names and types used on BlnProfit and its view
        /// models.
        /// </summary>
        public string RslSmrDescription { get; set; }
        public Boolean? RslSmrExpSelection { get; set; }
        /// <summary>
        /// Stored with the database numeric type.
        /// </summary>
        [Column(TypeName = "numeric")]
        public decimal? RslSmrExpSlcAmount { get; set; }
        public string RslSmrMstAgreed { get; set; }
        public string RslSmrCrcAgreed { get; set; }
        public DateTime? RslSmrCrcDate { get; set; }
        public string RslSmrCorrected { get; set; }
        public DateTime? RslSmrCrcVrfDate { get; set; }
    }
}
