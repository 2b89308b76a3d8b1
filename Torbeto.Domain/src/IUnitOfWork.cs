/*
 * Groups the repositories for settings, users, documents, assertions, questionnaires, evaluations,
 * level groups, balance lines and comments behind one disposable object, with StartTran,
 * CommitTran and RollBack for explicit transactions and Complete returning an int.
 */
using Torbeto.Domain.Assertions;
using Torbeto.Domain.BlnProfit;
using Torbeto.Domain.Comments;
using Torbeto.Domain.Documents;
using Torbeto.Domain.FileSettings;
using Torbeto.Domain.Questionaries;
using Torbeto.Domain.SgnDstValuation;
using Torbeto.Domain.Users;
using System;

namespace Torbeto.Domain
{
    public interface IUnitOfWork : IDisposable
    {
        IFileSettingsRepository FileSettings { get; }
        ICalculationSettingRepository CalculationSettings { get; }

        IUsersRepository Users { get; }
        IDocumentRepository Documents { get; }

        IAssertionRepository Assertions { get; }
        IAssertionTypeRepository AssertionTypes { get; }

        IQstDocumentRepository QstDocuments { get; }
        IQstQuestionRepository QstQuestions { get; }

        /// <summary>
        /// The namespace qualifier is needed because Torbeto.Domain also declares an
        /// ISgnDstEvaluationRepository with a different shape.
        /// </summary>
        SgnDstValuation.ISgnDstEvaluationRepository SgnDstEvaluations { get; }
        ISgnLvlGroupRepository SgnLvlGroups { get; }

        IBlnProfitRepository BlnProfits { get; }
        ICommentRepository Comments { get; }

        void StartTran();
        void CommitTran();
        void RollBack();
        int Complete();
    }
}
