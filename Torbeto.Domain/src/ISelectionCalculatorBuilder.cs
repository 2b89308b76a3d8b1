/*
 * Builds a SelectionCalculator for one account from evaluation views, and takes the SgnLvlGroup,
 * question and document repositories as arguments.
 */
using Torbeto.Domain.Accounts;
using Torbeto.Domain.Questionaries;
using Torbeto.Domain.SgnDstValuation;
using System.Collections.Generic;

namespace Torbeto.Domain
{
    public interface ISelectionCalculatorBuilder
    {
        SelectionCalculator Create(Account account, List<SgnDstEvaluationView> list, 
            ISgnLvlGroupRepository sgnLvlGroupRepository, IQstQuestionRepository iQuestionRepository,
            IQstDocumentRepository documentRepository);
    }
}
