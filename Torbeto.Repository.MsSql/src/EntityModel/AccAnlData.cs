/*
 * Maps one row of the AccAnlData table for Entity Framework 6: scalar columns with length and
 * numeric-type limits, and navigation properties to accounts, a group and other rows of the same
 * table. The constructor seeds the child collection. SumDiff is filled by the database and not by
 * this code.
 */
namespace Torbeto.Repository.MsSql.EntityModel
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;

    /// <summary>
    /// Pins the table name so the mapping does not depend on the name Entity Framework would derive
    /// from the class.
    /// </summary>
    [Table("AccAnlData")]
    public class AccAnlData
    {
        public AccAnlData()
        {
            // Starts with an empty set so child rows can be added to a new, unsaved entity without
            // a null check.
            this.AccAnlData1 = new HashSet<AccAnlData>();
        }
    
        public int Id { get; set; }
        public Nullable<int> ParentId { get; set; }
        public int AccountId { get; set; }

        [StringLength(300)]
        public string Description { get; set; }

        [StringLength(500)]
        public string Notes { get; set; }

        [Column(TypeName = "numeric")]
        public Nullable<decimal> SumRegistered { get; set; }

        [Column(TypeName = "numeric")]
        public Nullable<decimal> SumByDocs { get; set; }

        /// <summary>
        /// Computed: Entity Framework never writes this column on insert or update and reads the
        /// database value back after SaveChanges, so a value set in code is overwritten.
        /// </summary>
        [Column(TypeName = "numeric")]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public Nullable<decimal> SumDiff { get; set; }
        public Nullable<bool> AllDcsPresent { get; set; }
        public Nullable<bool> DcsCpPresent { get; set; }

        [StringLength(1000)]
        public string DcsCpArchivesNo { get; set; }
        public Nullable<bool> CrcNeeded { get; set; }

        [Column(TypeName = "numeric")]
        public Nullable<decimal> CrcAmount { get; set; }
        public Nullable<int> CrcCrsAccountId { get; set; }
        public Nullable<bool> CrcSystematic { get; set; }

        [StringLength(500)]
        public string OthNotes { get; set; }
        public Nullable<System.DateTime> BgnDate { get; set; }
        public Nullable<System.DateTime> EndDate { get; set; }
        public Nullable<bool> Existence { get; set; }
        public bool IsLstYear { get; set; }
        public int AccAnlDtGroupId { get; set; }
    
        /// <summary>
        /// A collection and a single reference of the same type form a self-reference; with
        /// ParentId nullable, a row may have no parent.
        /// </summary>
        public virtual ICollection<AccAnlData> AccAnlData1 { get; set; }
        public virtual AccAnlData AccAnlData2 { get; set; }
        /// <summary>
        /// Two references to Accounts, matched on the Accounts side by two AccAnlData collections;
        /// no attribute here says which of AccountId or CrcCrsAccountId each follows.
        /// </summary>
        public virtual Accounts Accounts { get; set; }
        public virtual Accounts Accounts1 { get; set; }
        public virtual AccAnlDtGroups AccAnlDtGroups { get; set; }
    }
}
