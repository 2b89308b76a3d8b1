/*
 * Entity Framework 6 code-first mapping for an SQL database. A single DbContext exposes one DbSet
 * per mapped type. When EF builds the model, the context fixes decimal precision and string
 * encoding, and declares the foreign keys and navigation pairs that link the types. Eleven types
 * point back to themselves through a nullable ParentId, which forms trees whose roots have no
 * parent. Where one type references another through several keys, each key gets its own numbered
 * navigation pair, and every required link declared here has cascading delete switched off.
 */
namespace Torbeto.Repository.MsSql.EntityModel
{
    using System;
    using System.Data.Entity;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Linq;
    
    /// <summary>
    /// The context owns its connection and change tracker, so an instance should be short-lived and
    /// disposed after use; entities loaded through one instance are tracked only by that instance.
    /// </summary>
    public class Model1 : DbContext
    {
        /// <summary>
        /// The "name=" form makes EF look up a connection string called Model1 in the application's
        /// config file, and EF throws instead of falling back to a conventional database when that
        /// entry is absent.
        /// </summary>
        public Model1()
            : base("name=Model1")
        {
        }
    
        /// <summary>
        /// DbContext fills these public get/set DbSet properties itself when it is constructed.
        /// Keeping them virtual lets tests or subclasses override them with in-memory doubles
        /// without touching the mapping below.
        /// </summary>
        public virtual DbSet<AccAnlData> AccAnlData { get; set; }
        public virtual DbSet<AccAnlDtGroups> AccAnlDtGroups { get; set; }
        public virtual DbSet<AccAnlDtTypes> AccAnlDtTypes { get; set; }
        public virtual DbSet<AccMonthTrnDC> AccMonthTrnDC { get; set; }
        public virtual DbSet<Accounts> Accounts { get; set; }
        public virtual DbSet<AdtConclusions> AdtConclusions { get; set; }
        public virtual DbSet<AdtFields> AdtFields { get; set; }
        public virtual DbSet<AdtFldAssertions> AdtFldAssertions { get; set; }
        public virtual DbSet<AdtPrgSmmTypes> AdtPrgSmmTypes { get; set; }
        public virtual DbSet<AdtPrgSummary> AdtPrgSummary { get; set; }
        public virtual DbSet<AdtProcedures> AdtProcedures { get; set; }
        public virtual DbSet<Assertions> Assertions { get; set; }
        public virtual DbSet<BlnProfit> BlnProfit { get; set; }
        public virtual DbSet<CnsDtLines> CnsDtLines { get; set; }
        public virtual DbSet<CnsDtTypes> CnsDtTypes { get; set; }
        public virtual DbSet<Comments> Comments { get; set; }
        public virtual DbSet<CshAudit> CshAudit { get; set; }
        public virtual DbSet<CshNotes> CshNotes { get; set; }
        public virtual DbSet<CstBsnInfo> CstBsnInfo { get; set; }
        public virtual DbSet<DocGroups> DocGroups { get; set; }
        public virtual DbSet<Documents> Documents { get; set; }
        public virtual DbSet<IntCstData> IntCstData { get; set; }
        public virtual DbSet<Log> Log { get; set; }
        public virtual DbSet<Months> Months { get; set; }
        public virtual DbSet<PsbDoAdtEstimations> PsbDoAdtEstimations { get; set; }
        public virtual DbSet<Questionaries> Questionaries { get; set; }
        public virtual DbSet<SclScrTurnovers> SclScrTurnovers { get; set; }
        public virtual DbSet<SgnDstEvaluations> SgnDstEvaluations { get; set; }
        public virtual DbSet<SgnDstEvlItems> SgnDstEvlItems { get; set; }
        public virtual DbSet<SgnLvlGroups> SgnLvlGroups { get; set; }
        public virtual DbSet<Users> Users { get; set; }
        public virtual DbSet<WrkAdtPlan> WrkAdtPlan { get; set; }
        public virtual DbSet<Settings> Settings { get; set; }
        /// <summary>
        /// The five sets from here down receive only string-encoding settings in OnModelCreating,
        /// with no relations or precision configured for them.
        /// </summary>
        public virtual DbSet<vwAccountsPrnDepth> vwAccountsPrnDepth { get; set; }
        public virtual DbSet<vwAllDocuments> vwAllDocuments { get; set; }
        public virtual DbSet<vwAllReportsParts> vwAllReportsParts { get; set; }
        public virtual DbSet<vwBlnProfitCalcTree> vwBlnProfitCalcTree { get; set; }
        public virtual DbSet<vwRoles> vwRoles { get; set; }
    
        /// <summary>
        /// EF6 calls this once per context type and caches the resulting model for the life of the
        /// AppDomain, so edits here take effect only after a restart, and the mapping must match
        /// the existing database schema.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Precision 12 with scale 2 leaves ten digits before the point, so the largest
            // storable amount is 9,999,999,999.99; most money columns in this model use the same
            // shape.
            modelBuilder.Entity<AccAnlData>()
                .Property(e => e.SumRegistered)
                .HasPrecision(12, 2);
    
            modelBuilder.Entity<AccAnlData>()
                .Property(e => e.SumByDocs)
                .HasPrecision(12, 2);
    
            // This column gets one more integer digit than the sums beside it, reaching
            // 99,999,999,999.99. For example, 9,999,999,999.99 minus -9,999,999,999.99 gives
            // 19,999,999,999.98, which fits here but would not fit in (12, 2).
            modelBuilder.Entity<AccAnlData>()
                .Property(e => e.SumDiff)
                .HasPrecision(13, 2);
    
            modelBuilder.Entity<AccAnlData>()
                .Property(e => e.CrcAmount)
                .HasPrecision(12, 2);
    
            // Self-referencing tree: AccAnlData1 holds the children and AccAnlData2 the parent.
            // ParentId is optional, so a row with null ParentId is a root. The same numbered
            // pattern repeats for the other types with a ParentId below.
            modelBuilder.Entity<AccAnlData>()
                .HasMany(e => e.AccAnlData1)
                .WithOptional(e => e.AccAnlData2)
                .HasForeignKey(e => e.ParentId);
    
            // The relation is required, and EF would cascade deletes by default. With cascading
            // off, deleting a group that still has AccAnlData rows fails at the foreign key
            // instead of silently removing those rows.
            modelBuilder.Entity<AccAnlDtGroups>()
                .HasMany(e => e.AccAnlData)
                .WithRequired(e => e.AccAnlDtGroups)
                .HasForeignKey(e => e.AccAnlDtGroupId)
                .WillCascadeOnDelete(false);
    
            // Many-to-many with no entity class of its own: EF stores the pairs in the
            // AccAnlDtTypeGroups table, with AccAnlDtGroupId as the left column and AccAnlDtTypeId
            // as the right one. Adding a type to a group's collection inserts a row there on
            // SaveChanges.
            modelBuilder.Entity<AccAnlDtGroups>()
                .HasMany(e => e.AccAnlDtTypes)
                .WithMany(e => e.AccAnlDtGroups)
                .Map(m => m.ToTable("AccAnlDtTypeGroups").MapLeftKey("AccAnlDtGroupId").MapRightKey("AccAnlDtTypeId"));
    
            modelBuilder.Entity<AccAnlDtTypes>()
                .HasMany(e => e.Accounts)
                .WithOptional(e => e.AccAnlDtTypes)
                .HasForeignKey(e => e.AccAnlDtTypeId);
    
            modelBuilder.Entity<AccMonthTrnDC>()
                .Property(e => e.Debit)
                .HasPrecision(12, 2);
    
            modelBuilder.Entity<AccMonthTrnDC>()
                .Property(e => e.Credit)
                .HasPrecision(12, 2);
    
            // All six balance and correction columns on Accounts share the (12, 2) money shape, so
            // each is capped at 9,999,999,999.99.
            modelBuilder.Entity<Accounts>()
                .Property(e => e.IntBalance)
                .HasPrecision(12, 2);
    
            modelBuilder.Entity<Accounts>()
                .Property(e => e.ClnCorrectionD)
                .HasPrecision(12, 2);
    
            modelBuilder.Entity<Accounts>()
                .Property(e => e.ClnCorrectionC)
                .HasPrecision(12, 2);
    
            modelBuilder.Entity<Accounts>()
                .Property(e => e.EndBalance)
                .HasPrecision(12, 2);
    
            modelBuilder.Entity<Accounts>()
                .Property(e => e.AnlDtNtAdtSum)
                .HasPrecision(12, 2);
    
            modelBuilder.Entity<Accounts>()
                .Property(e => e.IndChcPositions)
                .HasPrecision(12, 2);
    
            // AccAnlData references Accounts twice: through the required AccountId and, just
            // below, through the optional CrcCrsAccountId. The numbered names AccAnlData1 and
            // Accounts1 mark the second link, so renaming either side must keep the pairs matched.
            modelBuilder.Entity<Accounts>()
                .HasMany(e => e.AccAnlData)
                .WithRequired(e => e.Accounts)
                .HasForeignKey(e => e.AccountId)
                .WillCascadeOnDelete(false);
    
            modelBuilder.Entity<Accounts>()
                .HasMany(e => e.AccAnlData1)
                .WithOptional(e => e.Accounts1)
                .HasForeignKey(e => e.CrcCrsAccountId);
    
            modelBuilder.Entity<Accounts>()
                .HasMany(e => e.AccMonthTrnDC)
                .WithRequired(e => e.Accounts)
                .HasForeignKey(e => e.AccountId)
                .WillCascadeOnDelete(false);
    
            // Accounts1 is the child collection and Accounts2 the parent. Do not confuse this with
            // the Accounts1 navigation on AccAnlData above, which is a different relation.
            modelBuilder.Entity<Accounts>()
                .HasMany(e => e.Accounts1)
                .WithOptional(e => e.Accounts2)
                .HasForeignKey(e => e.ParentId);
    
            // Settings rows may leave SclScrPblAccountId null. Because this optional link does not
            // cascade, deleting an account that Settings still points to fails at the foreign key.
            modelBuilder.Entity<Accounts>()
                .HasMany(e => e.Settings)
                .WithOptional(e => e.Accounts)
                .HasForeignKey(e => e.SclScrPblAccountId);
    
            modelBuilder.Entity<AdtFields>()
                .Property(e => e.RslSmrExpSlcAmount)
                .HasPrecision(12, 2);
    
            modelBuilder.Entity<AdtFields>()
                .HasMany(e => e.Accounts)
                .WithOptional(e => e.AdtFields)
                .HasForeignKey(e => e.AdtFieldId);
    
            // Both AdtFldAssertions and AdtPrgSummary rows require an AdtFields parent, and
            // neither cascades. Child rows must be removed or re-pointed before an AdtFields row
            // can be deleted.
            modelBuilder.Entity<AdtFields>()
                .HasMany(e => e.AdtFldAssertions)
                .WithRequired(e => e.AdtFields)
                .HasForeignKey(e => e.AdtFieldId)
                .WillCascadeOnDelete(false);
    
            modelBuilder.Entity<AdtFields>()
                .HasMany(e => e.AdtPrgSummary)
                .WithRequired(e => e.AdtFields)
                .HasForeignKey(e => e.AdtFieldId)
                .WillCascadeOnDelete(false);
    
            modelBuilder.Entity<AdtFields>()
                .HasMany(e => e.AdtProcedures)
                .WithOptional(e => e.AdtFields)
                .HasForeignKey(e => e.AdtFieldId);
    
            modelBuilder.Entity<AdtPrgSmmTypes>()
                .HasMany(e => e.AdtPrgSummary)
                .WithRequired(e => e.AdtPrgSmmTypes)
                .HasForeignKey(e => e.AdtPrgSmmTypeId)
                .WillCascadeOnDelete(false);
    
            // Precision 4 with scale 1 allows values up to 999.9. This shape is used by all three
            // duration columns, so a value such as 1000 or 12.25 cannot be stored as is.
            modelBuilder.Entity<AdtProcedures>()
                .Property(e => e.TrgDuration)
                .HasPrecision(4, 1);
    
            modelBuilder.Entity<AdtProcedures>()
                .Property(e => e.ExcDuration)
                .HasPrecision(4, 1);
    
            modelBuilder.Entity<AdtProcedures>()
                .Property(e => e.VrfDuration)
                .HasPrecision(4, 1);
    
            modelBuilder.Entity<AdtProcedures>()
                .Property(e => e.Sum)
                .HasPrecision(12, 2);
    
            // AdtProcedures forms its own tree through ParentId. Separately, it hangs optionally
            // off AdtFields, Assertions, Documents and two user keys configured elsewhere in this
            // method.
            modelBuilder.Entity<AdtProcedures>()
                .HasMany(e => e.AdtProcedures1)
                .WithOptional(e => e.AdtProcedures2)
                .HasForeignKey(e => e.ParentId);
    
            modelBuilder.Entity<Assertions>()
                .HasMany(e => e.AdtFldAssertions)
                .WithRequired(e => e.Assertions)
                .HasForeignKey(e => e.AssertionId)
                .WillCascadeOnDelete(false);
    
            modelBuilder.Entity<Assertions>()
                .HasMany(e => e.AdtProcedures)
                .WithOptional(e => e.Assertions)
                .HasForeignKey(e => e.AssertionId);
    
            modelBuilder.Entity<BlnProfit>()
                .Property(e => e.ClnBlnBfrAdtSum)
                .HasPrecision(12, 2);
    
            modelBuilder.Entity<BlnProfit>()
                .Property(e => e.LstYrFnnDtSum)
                .HasPrecision(12, 2);
    
            modelBuilder.Entity<BlnProfit>()
                .Property(e => e.AdtYrPrognosisSum)
                .HasPrecision(12, 2);
    
            modelBuilder.Entity<BlnProfit>()
                .Property(e => e.SumBfr1)
                .HasPrecision(12, 2);
    
            modelBuilder.Entity<BlnProfit>()
                .Property(e => e.SumBfr2)
                .HasPrecision(12, 2);
    
            modelBuilder.Entity<BlnProfit>()
                .Property(e => e.SumBfr3)
                .HasPrecision(12, 2);
    
            modelBuilder.Entity<BlnProfit>()
                .Property(e => e.SumPrognosis)
                .HasPrecision(12, 2);
    
            modelBuilder.Entity<BlnProfit>()
                .Property(e => e.RslSmrExpSlcAmount)
                .HasPrecision(12, 2);
    
            modelBuilder.Entity<BlnProfit>()
                .Property(e => e.SgnLvlIntAmount)
                .HasPrecision(12, 2);
    
            // BlnProfit1 is the child collection and BlnProfit2 the parent. The same names
            // reappear on Settings with different meanings, so check the entity type before
            // following a navigation called BlnProfit1 or BlnProfit2.
            modelBuilder.Entity<BlnProfit>()
                .HasMany(e => e.BlnProfit1)
                .WithOptional(e => e.BlnProfit2)
                .HasForeignKey(e => e.ParentId);
    
            // Settings points to BlnProfit through six separate optional keys, paired with
            // Settings..Settings5 on this side and BlnProfit..BlnProfit5 on the Settings side.
            // Each numbered pair is bound to exactly one foreign key, so adding or reordering a
            // key means updating both navigation names consistently.
            modelBuilder.Entity<BlnProfit>()
                .HasMany(e => e.Settings)
                .WithOptional(e => e.BlnProfit)
                .HasForeignKey(e => e.SlsIncBlnProfitId);
    
            modelBuilder.Entity<BlnProfit>()
                .HasMany(e => e.Settings1)
                .WithOptional(e => e.BlnProfit1)
                .HasForeignKey(e => e.SlsCstBlnProfitId);
    
            modelBuilder.Entity<BlnProfit>()
                .HasMany(e => e.Settings2)
                .WithOptional(e => e.BlnProfit2)
                .HasForeignKey(e => e.SlsExpBlnProfitId);
    
            modelBuilder.Entity<BlnProfit>()
                .HasMany(e => e.Settings3)
                .WithOptional(e => e.BlnProfit3)
                .HasForeignKey(e => e.AdmExpBlnProfitId);
    
            modelBuilder.Entity<BlnProfit>()
                .HasMany(e => e.Settings4)
                .WithOptional(e => e.BlnProfit4)
                .HasForeignKey(e => e.OthActBlnProfitId);
    
            modelBuilder.Entity<BlnProfit>()
                .HasMany(e => e.Settings5)
                .WithOptional(e => e.BlnProfit5)
                .HasForeignKey(e => e.FnsInvActBlnProfitId);
    
            modelBuilder.Entity<CnsDtTypes>()
                .HasMany(e => e.CnsDtLines)
                .WithOptional(e => e.CnsDtTypes)
                .HasForeignKey(e => e.CnsDtTypeId);
    
            modelBuilder.Entity<CshAudit>()
                .Property(e => e.IncAmount)
                .HasPrecision(12, 2);
    
            modelBuilder.Entity<CshAudit>()
                .Property(e => e.ExpAmount)
                .HasPrecision(12, 2);
    
            modelBuilder.Entity<CshNotes>()
                .Property(e => e.Amount)
                .HasPrecision(12, 2);
    
            // CstBsnInfo, DocGroups, IntCstData, PsbDoAdtEstimations and Questionaries repeat the
            // same optional ParentId tree shape in the following blocks.
            modelBuilder.Entity<CstBsnInfo>()
                .HasMany(e => e.CstBsnInfo1)
                .WithOptional(e => e.CstBsnInfo2)
                .HasForeignKey(e => e.ParentId);
    
            modelBuilder.Entity<DocGroups>()
                .HasMany(e => e.DocGroups1)
                .WithOptional(e => e.DocGroups2)
                .HasForeignKey(e => e.ParentId);
    
            modelBuilder.Entity<DocGroups>()
                .HasMany(e => e.Documents)
                .WithRequired(e => e.DocGroups)
                .HasForeignKey(e => e.DocGroupId)
                .WillCascadeOnDelete(false);
    
            // AdtFields has two required keys into Documents: AdtPrgDocumentId here and
            // AdtRslGnrDocumentId next. SQL Server rejects two cascading paths from one table to
            // another, so both must keep cascading off; turning it on for either would break
            // schema creation or migration.
            modelBuilder.Entity<Documents>()
                .HasMany(e => e.AdtFields)
                .WithRequired(e => e.Documents)
                .HasForeignKey(e => e.AdtPrgDocumentId)
                .WillCascadeOnDelete(false);
    
            modelBuilder.Entity<Documents>()
                .HasMany(e => e.AdtFields1)
                .WithRequired(e => e.Documents1)
                .HasForeignKey(e => e.AdtRslGnrDocumentId)
                .WillCascadeOnDelete(false);
    
            // These four further links from AdtFields to Documents are optional, so an AdtFields
            // row may carry null in any of AdtPrgSmrDocumentId, AcnTrnDocumentId,
            // AcnAnlDtDocumentId and AcnSlcClcDocumentId.
            modelBuilder.Entity<Documents>()
                .HasMany(e => e.AdtFields2)
                .WithOptional(e => e.Documents2)
                .HasForeignKey(e => e.AdtPrgSmrDocumentId);
    
            modelBuilder.Entity<Documents>()
                .HasMany(e => e.AdtFields3)
                .WithOptional(e => e.Documents3)
                .HasForeignKey(e => e.AcnTrnDocumentId);
    
            modelBuilder.Entity<Documents>()
                .HasMany(e => e.AdtFields4)
                .WithOptional(e => e.Documents4)
                .HasForeignKey(e => e.AcnAnlDtDocumentId);
    
            modelBuilder.Entity<Documents>()
                .HasMany(e => e.AdtFields5)
                .WithOptional(e => e.Documents5)
                .HasForeignKey(e => e.AcnSlcClcDocumentId);
    
            // Documents is the common optional target for procedures, comments, log entries,
            // questionnaires and work-plan rows, all through a column named DocumentId on each
            // child type.
            modelBuilder.Entity<Documents>()
                .HasMany(e => e.AdtProcedures)
                .WithOptional(e => e.Documents)
                .HasForeignKey(e => e.DocumentId);
    
            modelBuilder.Entity<Documents>()
                .HasMany(e => e.Comments)
                .WithOptional(e => e.Documents)
                .HasForeignKey(e => e.DocumentId);
    
            modelBuilder.Entity<Documents>()
                .HasMany(e => e.Log)
                .WithOptional(e => e.Documents)
                .HasForeignKey(e => e.DocumentId);
    
            modelBuilder.Entity<Documents>()
                .HasMany(e => e.Questionaries)
                .WithOptional(e => e.Documents)
                .HasForeignKey(e => e.DocumentId);
    
            modelBuilder.Entity<Documents>()
                .HasMany(e => e.WrkAdtPlan)
                .WithOptional(e => e.Documents)
                .HasForeignKey(e => e.DocumentId);
    
            modelBuilder.Entity<IntCstData>()
                .HasMany(e => e.IntCstData1)
                .WithOptional(e => e.IntCstData2)
                .HasForeignKey(e => e.ParentId);
    
            modelBuilder.Entity<PsbDoAdtEstimations>()
                .HasMany(e => e.PsbDoAdtEstimations1)
                .WithOptional(e => e.PsbDoAdtEstimations2)
                .HasForeignKey(e => e.ParentId);
    
            modelBuilder.Entity<Questionaries>()
                .HasMany(e => e.Questionaries1)
                .WithOptional(e => e.Questionaries2)
                .HasForeignKey(e => e.ParentId);
    
            modelBuilder.Entity<SclScrTurnovers>()
                .Property(e => e.Debit)
                .HasPrecision(12, 2);
    
            modelBuilder.Entity<SclScrTurnovers>()
                .Property(e => e.Credit)
                .HasPrecision(12, 2);
    
            // Precision 3 with scale 2 keeps a single digit before the point, so both risk-level
            // columns range from -9.99 to 9.99.
            modelBuilder.Entity<SgnDstEvaluations>()
                .Property(e => e.CntRskLevel)
                .HasPrecision(3, 2);
    
            modelBuilder.Entity<SgnDstEvaluations>()
                .Property(e => e.InbRskLevel)
                .HasPrecision(3, 2);
    
            // SgnDstEvaluations is referenced by Accounts and SgnDstEvlItems through
            // SgnDstEvaluationId, and it also forms its own ParentId tree. Each of these links is
            // optional.
            modelBuilder.Entity<SgnDstEvaluations>()
                .HasMany(e => e.Accounts)
                .WithOptional(e => e.SgnDstEvaluations)
                .HasForeignKey(e => e.SgnDstEvaluationId);
    
            modelBuilder.Entity<SgnDstEvaluations>()
                .HasMany(e => e.SgnDstEvaluations1)
                .WithOptional(e => e.SgnDstEvaluations2)
                .HasForeignKey(e => e.ParentId);
    
            modelBuilder.Entity<SgnDstEvaluations>()
                .HasMany(e => e.SgnDstEvlItems)
                .WithOptional(e => e.SgnDstEvaluations)
                .HasForeignKey(e => e.SgnDstEvaluationId);
    
            modelBuilder.Entity<SgnDstEvlItems>()
                .HasMany(e => e.SgnDstEvlItems1)
                .WithOptional(e => e.SgnDstEvlItems2)
                .HasForeignKey(e => e.ParentId);
    
            // Precision 5 with scale 4 stores rates up to 9.9999 with four decimals. For example,
            // 0.0525 fits exactly, while 0.05255 carries a fifth decimal that the column cannot
            // hold.
            modelBuilder.Entity<SgnLvlGroups>()
                .Property(e => e.MinRate)
                .HasPrecision(5, 4);
    
            modelBuilder.Entity<SgnLvlGroups>()
                .Property(e => e.MaxRate)
                .HasPrecision(5, 4);
    
            modelBuilder.Entity<SgnLvlGroups>()
                .Property(e => e.RtIncrement)
                .HasPrecision(5, 4);
    
            modelBuilder.Entity<SgnLvlGroups>()
                .Property(e => e.IntAmount)
                .HasPrecision(12, 2);
    
            modelBuilder.Entity<SgnLvlGroups>()
                .Property(e => e.IntSgnLvlRate)
                .HasPrecision(5, 4);
    
            // Scale 6 is exactly what an amount with two decimals times a rate with four produces.
            // For example, 1,234.56 × 0.0525 = 64.8144, so such a product fits without losing
            // digits, and the twelve integer digits leave room above the (12, 2) amount range.
            modelBuilder.Entity<SgnLvlGroups>()
                .Property(e => e.IntSgnLvlAmount)
                .HasPrecision(18, 6);
    
            modelBuilder.Entity<SgnLvlGroups>()
                .Property(e => e.FnlSgnLvlRate)
                .HasPrecision(5, 4);
    
            modelBuilder.Entity<SgnLvlGroups>()
                .HasMany(e => e.BlnProfit)
                .WithOptional(e => e.SgnLvlGroups)
                .HasForeignKey(e => e.SgnLvlGroupId);
    
            // Users is linked to AdtProcedures twice, through ExcUserId (Users/AdtProcedures) and
            // through VrfUserId (Users1/AdtProcedures1). Both are optional, so a procedure may
            // have neither user set.
            modelBuilder.Entity<Users>()
                .HasMany(e => e.AdtProcedures)
                .WithOptional(e => e.Users)
                .HasForeignKey(e => e.ExcUserId);
    
            modelBuilder.Entity<Users>()
                .HasMany(e => e.AdtProcedures1)
                .WithOptional(e => e.Users1)
                .HasForeignKey(e => e.VrfUserId);
    
            // Comments is the only type here that requires a user. With cascading off, a user who
            // has comments cannot be deleted until those comments are removed or reassigned.
            modelBuilder.Entity<Users>()
                .HasMany(e => e.Comments)
                .WithRequired(e => e.Users)
                .HasForeignKey(e => e.UserId)
                .WillCascadeOnDelete(false);
    
            modelBuilder.Entity<Users>()
                .HasMany(e => e.Log)
                .WithOptional(e => e.Users)
                .HasForeignKey(e => e.UserId);
    
            modelBuilder.Entity<Users>()
                .HasMany(e => e.Settings)
                .WithOptional(e => e.Users)
                .HasForeignKey(e => e.SrcUserId);
    
            // WrkAdtPlan also uses a column named ExcUserId, but it is a separate relation from
            // the AdtProcedures one above, paired with its own Users and WrkAdtPlan navigations.
            modelBuilder.Entity<Users>()
                .HasMany(e => e.WrkAdtPlan)
                .WithOptional(e => e.Users)
                .HasForeignKey(e => e.ExcUserId);
    
            // Precision 4 with scale 0 makes Year a whole-number decimal between -9999 and 9999.
            modelBuilder.Entity<Settings>()
                .Property(e => e.Year)
                .HasPrecision(4, 0);
    
            // The four error-rate settings use the same (5, 4) rate shape as the rate columns on
            // SgnLvlGroups.
            modelBuilder.Entity<Settings>()
                .Property(e => e.SgnLvlIntPrmErrRate)
                .HasPrecision(5, 4);
    
            modelBuilder.Entity<Settings>()
                .Property(e => e.SgnLvlIntMinPrmErrRate)
                .HasPrecision(5, 4);
    
            modelBuilder.Entity<Settings>()
                .Property(e => e.SgnLvlFnlPrmErrRate)
                .HasPrecision(5, 4);
    
            modelBuilder.Entity<Settings>()
                .Property(e => e.SgnLvlFnlMinPrmErrRate)
                .HasPrecision(5, 4);
    
            modelBuilder.Entity<Settings>()
                .Property(e => e.SclScrIntBalance)
                .HasPrecision(12, 2);
    
            modelBuilder.Entity<Settings>()
                .Property(e => e.SclScrEndBalance)
                .HasPrecision(12, 2);
    
            // IsUnicode(false) maps these strings as varchar rather than nvarchar, so EF sends
            // query parameters as non-Unicode. Characters outside the database code page cannot be
            // stored or matched.
            modelBuilder.Entity<vwAllDocuments>()
                .Property(e => e.DocCode)
                .IsUnicode(false);
    
            modelBuilder.Entity<vwAllDocuments>()
                .Property(e => e.Sort)
                .IsUnicode(false);
    
            modelBuilder.Entity<vwAllReportsParts>()
                .Property(e => e.Description)
                .IsUnicode(false);
    
            // Both Code and ParentCode are non-Unicode. Comparing one with the other therefore
            // avoids a Unicode conversion on either side.
            modelBuilder.Entity<vwBlnProfitCalcTree>()
                .Property(e => e.Code)
                .IsUnicode(false);
    
            modelBuilder.Entity<vwBlnProfitCalcTree>()
                .Property(e => e.ParentCode)
                .IsUnicode(false);
    
            // This is the last encoding rule. Any further string property on the vw types keeps
            // EF's default Unicode mapping.
            modelBuilder.Entity<vwRoles>()
                .Property(e => e.Name)
                .IsUnicode(false);
        }
    }
}
