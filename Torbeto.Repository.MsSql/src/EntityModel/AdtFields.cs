/*
 * Maps a field row that ties together accounts, assertion links, summary rows and procedures
 * through collections. It points at up to six Documents rows through its document id columns. The
 * result-summary columns are all optional except the RslSummary flag.
 */
namespace Torbeto.Repository.MsSql.EntityModel
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

public class AdtFields
{
    /// <summary>
    /// Seeds all four collections with empty sets so related rows can be attached to a new field
    /// before saving.
    /// </summary>
    public AdtFields()
    {
        this.Accounts = new HashSet<Accounts>();
        this.AdtFldAssertions = new HashSet<AdtFldAssertions>();
        this.AdtPrgSummary = new HashSet<AdtPrgSummary>();
        this.AdtProcedures = new HashSet<AdtProcedures>();
    }

    public int Id { get; set; }
    public int No { get; set; }
    
    [Required]
    [StringLength(300)]
    public string Description { get; set; }
    
    [Required]
    [StringLength(300)]
    public string GntDescription { get; set; }
    /// <summary>
    /// Two document ids are non-nullable and four are nullable, so every row carries the first two
    /// while the rest may be absent.
    /// </summary>
    public int AdtPrgDocumentId { get; set; }
    public int AdtRslGnrDocumentId { get; set; }
    public Nullable<int> AdtPrgSmrDocumentId { get; set; }
    public Nullable<int> AcnTrnDocumentId { get; set; }
    public Nullable<int> AcnAnlDtDocumentId { get; set; }
    public Nullable<int> AcnSlcClcDocumentId { get; set; }
    public bool RslSummary { get; set; }

    [StringLength(300)]
    public string RslSmrDescription { get; set; }
    public Nullable<bool> RslSmrExpSelection { get; set; }

    [Column(TypeName = "numeric")]
    public Nullable<decimal> RslSmrExpSlcAmount { get; set; }

    [StringLength(300)]
    public string RslSmrMstAgreed { get; set; }

    [StringLength(300)]
    public string RslSmrCrcAgreed { get; set; }
    public Nullable<System.DateTime> RslSmrCrcDate { get; set; }

    [StringLength(300)]
    public string RslSmrCorrected { get; set; }
    public Nullable<System.DateTime> RslSmrCrcVrfDate { get; set; }

    public virtual ICollection<Accounts> Accounts { get; set; }
    /// <summary>
    /// Six references to Documents, one for each document id column; the names alone do not show
    /// which column each one follows.
    /// </summary>
    public virtual Documents Documents { get; set; }
    public virtual Documents Documents1 { get; set; }
    public virtual Documents Documents2 { get; set; }
    public virtual Documents Documents3 { get; set; }
    public virtual Documents Documents4 { get; set; }
    public virtual Documents Documents5 { get; set; }
    public virtual ICollection<AdtFldAssertions> AdtFldAssertions { get; set; }
    public virtual ICollection<AdtPrgSummary> AdtPrgSummary { get; set; }
    public virtual ICollection<AdtProcedures> AdtProcedures { get; set; }
}
}
