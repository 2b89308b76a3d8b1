using Torbeto.Domain;
using Torbeto.Repository.MsSql.Repositories;
using System.Data.Entity;

namespace Torbeto.Repository.MsSql
{
    /// <summary>
    /// Groups the repositories over one shared context so their changes are saved together by
    /// Complete and can be wrapped in one database transaction.
    /// </summary>
    public class UnitOfWork : IUnitOfWork
    {
        private readonly TorbetoContext _context;

        /// <summary>
        /// Get a new instance of the Unit of Work class
        /// </summary>
        /// <returns></returns>
        public static IUnitOfWork GetInstance()
        {
            return new UnitOfWork();
        }

        #region Transactions
        /// <summary>
        /// Holds the open transaction; stays null until StartTran, so CommitTran and RollBack do
        /// nothing if no transaction was started.
        /// </summary>
        DbContextTransaction _tran = null;
        public void StartTran()
        {
            // Calling this again replaces the stored transaction, so only the latest one is
            // committed or rolled back here.
            _tran = _context.Database.BeginTransaction();
        }
        public void CommitTran()
        {
            _tran?.Commit();
        }
        public void RollBack()
        {
            _tran?.Rollback();
        }
        #endregion

        /// <summary>
        /// Default constructor for the Unit of Work class. It creates a database context
        /// object that will be shared amongst all other objects instantiated using this 
        /// instance of the UnitOfWork.
        /// </summary>
        public UnitOfWork()
        {
            // Every repository below gets this same context, so entities loaded through one are
            // tracked for all and saved by a single SaveChanges.
            _context = TorbetoContext.CurrentUserContext;

            FileSettings = new FileSettingsRepository(_context);
            CalculationSettings = new CalculationSettingRepository(_context);
            Users = new UsersRepository(_context);

            Documents = new DocumentsRepository(_context);
            Assertions = new AssertionRepository(_context);
            AssertionTypes = new AssertionTypeRepository(_context);
            QstDocuments = new QstDocumentRepository(_context);
            QstQuestions = new QstQuestionRepository(_context);
            SgnDstEvaluations = new Repositories.SgnDstEvaluationRepository(_context);
            SgnLvlGroups = new SgnLvlGroupRepository(_context);
            BlnProfits = new BlnProfitRepository(_context);
            Comments = new CommentRepository(_context);
        }

        public Domain.FileSettings.IFileSettingsRepository FileSettings { get; }

        public Domain.FileSettings.ICalculationSettingRepository CalculationSettings { get; }

        public Domain.Users.IUsersRepository Users { get; }

        public Domain.Documents.IDocumentRepository Documents { get; }

        public Domain.Assertions.IAssertionRepository Assertions { get; }

        public Domain.Assertions.IAssertionTypeRepository AssertionTypes { get; }

        public Domain.Questionaries.IQstDocumentRepository QstDocuments { get; }

        public Domain.Questionaries.IQstQuestionRepository QstQuestions { get; }

        public Domain.SgnDstValuation.ISgnDstEvaluationRepository SgnDstEvaluations { get; }

        public Domain.SgnDstValuation.ISgnLvlGroupRepository SgnLvlGroups { get; }

        public Domain.BlnProfit.IBlnProfitRepository BlnProfits { get; }

        public Domain.Comments.ICommentRepository Comments { get; }

        /// <summary>
        /// Saves all pending changes using the database context.
        /// </summary>
        /// <returns>The number of objects in an Added, Modified, or Deleted state</returns>
        public int Complete()
        {
            // Changes made through any repository reach the database only here; inside StartTran
            // they still wait for CommitTran.
            return _context.SaveChanges();
        }
        /// <summary>
        /// Disposes the current database context.
        /// </summary>
        public void Dispose()
        {
            // Disposing the context affects every repository created by this instance; none of
            // them can be used afterwards.
            _context.Dispose();
        }
    }
}
