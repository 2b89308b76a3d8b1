/*
 * Read model mapped to vwAllDocuments: one document with its group and parent group, code,
 * descriptions, form file name, remarks, comment, conclusion and sort key.
 */
namespace Torbeto.Domain.Documents
{
    using System.ComponentModel.DataAnnotations.Schema;
    [Table("vwAllDocuments")]
    public class DocumentVW
    {
        public int? Id { get; set; }
        public int? DocGroupId { get; set; }
        public int? DocGroupParentId { get; set; }
        public string DocCode { get; set; }
        public string Description { get; set; }
        public string CntDescription { get; set; }
        /// <summary>
        /// IsExternal is a nullable int rather than a Boolean.
        /// </summary>
        public int? IsExternal { get; set; }
        public string WebFrmFlName { get; set; }
        /// <summary>
        /// HasRsrRmr is a non-nullable int, so a missing value reads as 0.
        /// </summary>
        public int HasRsrRmr { get; set; }
        public string RsrRmrAdtConclusion { get; set; }
        public string RsrRmrAdtReport { get; set; }
        public string RsrRmrLtrDirection { get; set; }
        public string Comment { get; set; }
        public string Conclusion { get; set; }
        public string Sort { get; set; }
        /// <summary>
        /// Group is an int here, unlike the Boolean Group on the BlnProfit views.
        /// </summary>
        public int Group { get; set; }
    }
}
