/*
 * Entity shaped for Entity Framework that holds one document: its scalar properties carry the
 * columns, with validation limits set by data annotations, and its virtual navigation properties
 * link it to related entities. The constructor gives every collection navigation an empty HashSet,
 * so callers can add related items to a new instance before it is saved or loaded.
 */
namespace Torbeto.Repository.MsSql.EntityModel
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    
    public partial class Documents
    {
        public Documents()
        {
            this.AdtFields = new HashSet<AdtFields>();
            this.AdtFields1 = new HashSet<AdtFields>();
            this.AdtFields2 = new HashSet<AdtFields>();
            this.AdtFields3 = new HashSet<AdtFields>();
            this.AdtFields4 = new HashSet<AdtFields>();
            this.AdtFields5 = new HashSet<AdtFields>();
            this.AdtProcedures = new HashSet<AdtProcedures>();
            this.Comments = new HashSet<Comments>();
            this.Log = new HashSet<Log>();
            this.Questionaries = new HashSet<Questionaries>();
            this.WrkAdtPlan = new HashSet<WrkAdtPlan>();
        }
    
        public int Id { get; set; }
        public int DocGroupId { get; set; }
        public int No { get; set; }

        /// <summary>
        /// Required rejects null and, by default, empty strings during validation, and StringLength
        /// caps the value at 300 characters; CntDescription below carries the same two rules.
        /// </summary>
        [Required]
        [StringLength(300)]
        public string Description { get; set; }

        [Required]
        [StringLength(300)]
        public string CntDescription { get; set; }
        /// <summary>
        /// Nullable, so there are three states; null is distinct from false and must be handled on
        /// its own.
        /// </summary>
        public Nullable<bool> IsExternal { get; set; }

        [StringLength(200)]
        public string WebFrmFlName { get; set; }
        /// <summary>
        /// Unlike IsExternal this flag is not nullable, so it defaults to false on a new instance.
        /// </summary>
        public bool HasRsrRmr { get; set; }

        [StringLength(500)]
        public string RsrRmrAdtConclusion { get; set; }

        [StringLength(500)]
        public string RsrRmrAdtReport { get; set; }

        [StringLength(500)]
        public string RsrRmrLtrDirection { get; set; }

        [StringLength(500)]
        public string Comment { get; set; }

        [StringLength(500)]
        public string Conclusion { get; set; }
    
        /// <summary>
        /// These six collections share the AdtFields element type and differ only by suffix; each
        /// is its own navigation property, so they are not interchangeable copies of one list.
        /// </summary>
        public virtual ICollection<AdtFields> AdtFields { get; set; }
        public virtual ICollection<AdtFields> AdtFields1 { get; set; }
        public virtual ICollection<AdtFields> AdtFields2 { get; set; }
        public virtual ICollection<AdtFields> AdtFields3 { get; set; }
        public virtual ICollection<AdtFields> AdtFields4 { get; set; }
        public virtual ICollection<AdtFields> AdtFields5 { get; set; }
        public virtual ICollection<AdtProcedures> AdtProcedures { get; set; }
        public virtual ICollection<Comments> Comments { get; set; }
        /// <summary>
        /// A single reference is not created by the constructor, so it stays null until it is
        /// assigned or loaded.
        /// </summary>
        public virtual DocGroups DocGroups { get; set; }
        public virtual ICollection<Log> Log { get; set; }
        public virtual ICollection<Questionaries> Questionaries { get; set; }
        public virtual ICollection<WrkAdtPlan> WrkAdtPlan { get; set; }
    }
}
