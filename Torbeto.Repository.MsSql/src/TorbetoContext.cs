/*
 * Entity Framework context whose database connection is built from the database name and
 * credentials stored in the current HTTP session. Callers get an instance only through
 * CurrentUserContext, which builds a new context on every read, so each caller owns disposing its
 * context. OnModelCreating sets decimal precision and scale for the money and rate columns and
 * declares the composite key of Comment.
 */
using Torbeto.Domain.Accounts;
using Torbeto.Domain.AuditFields;
using Torbeto.Domain.Assertions;
using Torbeto.Domain.BlnProfit;
using Torbeto.Domain.Documents;
using Torbeto.Domain.FileSettings;
using Torbeto.Domain.Questionaries;
using Torbeto.Domain.SgnDstValuation;
using Torbeto.Domain.SgnLvlGroup;
using Torbeto.Domain.User;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Web;
using Account = Torbeto.Domain.Accounts.Account;
using Torbeto.Domain;
using Torbeto.Domain.Comments;

namespace Torbeto.Repository.MsSql
{
    public class TorbetoContext : DbContext
    {
        /// <summary>
        /// Each read calls the private constructor, which reads the session at that moment; two
        /// reads give two independent contexts that share no tracked entities.
        /// </summary>
        public static TorbetoContext CurrentUserContext => new TorbetoContext();

        private static string SessionConnection
        {
            get
            {
                // This needs a live request with session state. HttpContext.Current is null
                // outside a request, and a missing DBName, UserId or Password key makes ToString
                // throw NullReferenceException.
                var session = HttpContext.Current.Session;

                // Points at a named instance on the local machine; for example, an instance value
                // of INST gives the data source .\INST.
                var dataSource = @".\" + GlobalSettings.DbSeverInstance;
                var catalog = session["DBName"].ToString();
                var userId = session["UserId"].ToString();
                var password = session["Password"].ToString();

                // Pooling is off, so each open creates a new physical login and each close tears
                // it down; a connection attempt gives up after 10 seconds.
                return new SqlConnectionStringBuilder
                {
                    DataSource = dataSource,
                    InitialCatalog = catalog,
                    UserID = userId,
                    Password = password,
                    Pooling = false,
                    ConnectTimeout = 10
                }.ConnectionString;
            }
        }
        private TorbetoContext() : base(SessionConnection)
        {
            // With lazy loading off, navigation properties stay empty unless a query loads them
            // explicitly, for example with Include.
            Configuration.LazyLoadingEnabled = false;
        }
        /// <summary>
        /// The FileSettings entity is exposed under the name Authors, so queries for FileSettings
        /// go through this set.
        /// </summary>
        public virtual DbSet<FileSettings> Authors { get; set; }
        public virtual DbSet<Users> Users { get; set; }
        public virtual DbSet<DocGroup> DocGroups { get; set; }
        public virtual DbSet<DocumentVW> DocumentsVW { get; set; }
        public virtual DbSet<Document> Documents { get; set; }
        public virtual DbSet<DocFile> DocFiles { get; set; }
        public virtual DbSet<QstTree> QuestionTree { get; set; }
        public virtual DbSet<Questionaries> Questionary { get; set; }
        public virtual DbSet<UserDocument> UserDocuments { get; set; }
        public virtual DbSet<Assertion> Assertions { get; set; }
        public virtual DbSet<AdtFldAssertion> AdtFldAssertions { get; set; }
        public virtual DbSet<AssertionType> AssertionTypes { get; set; }
        public virtual DbSet<SgnDstEvaluations> SgnDstEvaluations { get; set; }
        public virtual DbSet<SgnDstEvlItems> SgnDstEvlItems { get; set; }
        public virtual DbSet<SgnLvlGroup> SgnLvlGroups { get; set; }
        public virtual DbSet<BlnProfit> BlnProfits { get; set; }
        public virtual DbSet<Account> Account { get; set; }
        public virtual DbSet<AccMonthTrnDC> AccMonthTrnDC { get; set; }
        public virtual DbSet<AccAnlData> AccAnlData { get; set; }
        public virtual DbSet<AdtField> AdtFields { get; set; }
        public virtual DbSet<Comment> Comments { get; set; }


        /// <summary>
        /// Without these calls Entity Framework 6 maps decimal properties to decimal(18,2), so a
        /// rate such as 0.0125 would lose the digits after the second decimal place.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Apibrezimai kaip kazka gauti is DB
            modelBuilder.Entity<FileSettings>().Property(e => e.Year).HasPrecision(4, 0);
            // Precision (5,4) holds one integer digit and four decimals, so rates reach at most
            // 9.9999 in magnitude and 0.05 is stored as 0.0500.
            modelBuilder.Entity<FileSettings>().Property(e => e.SgnLvlIntPrmErrRate).HasPrecision(5, 4);
            modelBuilder.Entity<FileSettings>().Property(e => e.SgnLvlIntMinPrmErrRate).HasPrecision(5, 4);
            modelBuilder.Entity<FileSettings>().Property(e => e.SgnLvlFnlPrmErrRate).HasPrecision(5, 4);
            modelBuilder.Entity<FileSettings>().Property(e => e.SgnLvlFnlMinPrmErrRate).HasPrecision(5, 4);
            // Precision (12,2) allows ten integer digits and two decimals, so values reach up to
            // 9,999,999,999.99.
            modelBuilder.Entity<FileSettings>().Property(e => e.SclScrIntBalance).HasPrecision(12, 2);
            modelBuilder.Entity<FileSettings>().Property(e => e.SclScrEndBalance).HasPrecision(12, 2);

            modelBuilder.Entity<SgnLvlGroup>().Property(e => e.MinRate).HasPrecision(5, 4);
            modelBuilder.Entity<SgnLvlGroup>().Property(e => e.MaxRate).HasPrecision(5, 4);
            modelBuilder.Entity<SgnLvlGroup>().Property(e => e.RtIncrement).HasPrecision(5, 4);
            modelBuilder.Entity<SgnLvlGroup>().Property(e => e.IntAmount).HasPrecision(12, 2);
            modelBuilder.Entity<SgnLvlGroup>().Property(e => e.IntSgnLvlRate).HasPrecision(5, 4);
            modelBuilder.Entity<SgnLvlGroup>().Property(e => e.FnlSgnLvlRate).HasPrecision(5, 4);
            modelBuilder.Entity<SgnLvlGroup>().Property(e => e.IntPrmErrRatePrc).HasPrecision(5, 4);
            modelBuilder.Entity<SgnLvlGroup>().Property(e => e.IntPrmMinErrRatePrc).HasPrecision(5, 4);
            modelBuilder.Entity<SgnLvlGroup>().Property(e => e.FnlPrmErrRatePrc).HasPrecision(5, 4);
            modelBuilder.Entity<SgnLvlGroup>().Property(e => e.FnlPrmMinErrRatePrc).HasPrecision(5, 4);

            modelBuilder.Entity<BlnProfit>().Property(e => e.ClnBlnBfrAdtSum).HasPrecision(12, 2);
            modelBuilder.Entity<BlnProfit>().Property(e => e.LstYrFnnDtSum).HasPrecision(12, 2);
            modelBuilder.Entity<BlnProfit>().Property(e => e.AdtYrPrognosisSum).HasPrecision(12, 2);
            modelBuilder.Entity<BlnProfit>().Property(e => e.SumBfr1).HasPrecision(12, 2);
            modelBuilder.Entity<BlnProfit>().Property(e => e.SumBfr2).HasPrecision(12, 2);
            modelBuilder.Entity<BlnProfit>().Property(e => e.SumBfr3).HasPrecision(12, 2);
            modelBuilder.Entity<BlnProfit>().Property(e => e.SumPrognosis).HasPrecision(12, 2);
            modelBuilder.Entity<BlnProfit>().Property(e => e.RslSmrExpSlcAmount).HasPrecision(12, 2);
            modelBuilder.Entity<BlnProfit>().Property(e => e.SgnLvlIntAmount).HasPrecision(12, 2);

            modelBuilder.Entity<Account>().Property(e => e.IntBalance).HasPrecision(12, 2);
            modelBuilder.Entity<Account>().Property(e => e.ClnCorrectionD).HasPrecision(12, 2);
            modelBuilder.Entity<Account>().Property(e => e.ClnCorrectionC).HasPrecision(12, 2);
            modelBuilder.Entity<Account>().Property(e => e.EndBalance).HasPrecision(12, 2);
            modelBuilder.Entity<Account>().Property(e => e.AnlDtNtAdtSum).HasPrecision(12, 2);
            modelBuilder.Entity<Account>().Property(e => e.IndChcPositions).HasPrecision(12, 2);

            modelBuilder.Entity<AccMonthTrnDC>().Property(e => e.Debit).HasPrecision(12, 2);
            modelBuilder.Entity<AccMonthTrnDC>().Property(e => e.Credit).HasPrecision(12, 2);

            modelBuilder.Entity<AccAnlData>().Property(e => e.SumRegistered).HasPrecision(12, 2);
            modelBuilder.Entity<AccAnlData>().Property(e => e.SumByDocs).HasPrecision(12, 2);
            // SumDiff gets 13 digits, one more than SumRegistered and SumByDocs, so that the
            // difference of two (12,2) values fits: 9,999,999,999.99 minus -9,999,999,999.99 is
            // 19,999,999,999.98, which needs 13 digits.
            modelBuilder.Entity<AccAnlData>().Property(e => e.SumDiff).HasPrecision(13, 2);
            modelBuilder.Entity<AccAnlData>().Property(e => e.CrcAmount).HasPrecision(12, 2);

            modelBuilder.Entity<AdtField>().Property(e => e.RslSmrExpSlcAmount).HasPrecision(12, 2);

            // The key joins four columns in this order. Two comments with equal TableId, ColumnId
            // and RowId are told apart only by DtTime, and inserting a second one with the same
            // DtTime clashes on the key.
            modelBuilder.Entity<Comment>().HasKey(f => new {f.DtTime, f.TableId, f.ColumnId, f.RowId});
        }
    }
}
