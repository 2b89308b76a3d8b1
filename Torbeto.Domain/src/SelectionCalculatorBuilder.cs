/*
 * Builds a SelectionCalculator for one account by choosing its significance rate, error rate,
 * amount and risk factor. The account's group decides the amount: a linked balance/profit line for
 * the long-term asset group, or otherwise the after-correction amount signed by the account's
 * debit flag. Income and expense accounts also take their rate from a fixed significance group.
 * The risk factor comes from evaluation totals over the supplied list. Create only sets the
 * parameters; the caller runs Calculate.
 */
using System.Collections.Generic;
using System.Linq;
using Torbeto.Domain.Types;
using Torbeto.Domain.SgnDstValuation;
using Torbeto.Domain.SgnLvlGroup;
using Torbeto.Domain.Questionaries;

namespace Torbeto.Domain
{
    public class SelectionCalculatorBuilder : ISelectionCalculatorBuilder
    {

        private ISettingsRepository _SettingsRepository;
        private IAccountRepository _AccountRepository;
        private ISgnDstEvaluationRepository _SgnDstEvaluationRepository;

        public SelectionCalculatorBuilder(ISettingsRepository repository, IAccountRepository accountRepository, ISgnDstEvaluationRepository sgnDstEvaluationRepository)
        {
            _SettingsRepository = repository;
            _AccountRepository = accountRepository;
            _SgnDstEvaluationRepository = sgnDstEvaluationRepository;
        }

        public SelectionCalculator Create(Account account, List<SgnDstEvaluationView> lst, ISgnLvlGroupRepository sgnLvlGroupRepository, IQstQuestionRepository iQuestionRepository, IQstDocumentRepository documentRepository)
        {
            SelectionCalculator result = new SelectionCalculator();
            

            Settings settings = _SettingsRepository.Load();

            AccountAmounts amounts = account.CalculateAmounts();

            decimal tot = 0;
            decimal sgnPrc = 0;
            decimal totality = 0;
            decimal error = 0;
            bool sgnPrcExceededMax = false;
            bool sgnPrcExceededMin = false;

            
            var val = sgnLvlGroupRepository.GetFinanceLineClosestSgnLvlGroupOfAccount(account.Id);
            // Starts from the closest group for the account; if the lookup or its value is null,
            // the rate is 0 and the error rate falls back to the settings default.
            sgnPrc = val?.IntSgnLvlRate ?? 0;
            error = val?.IntPrmErrRatePrc ?? settings.SgnLvlIntPrmErrRate;


            // The groups are tested in this order, so an account in the long-term asset group
            // never takes the income or expense branch; with no linked line the amount stays 0.
            if (account.BelongToGroup(Constants.AccountGroup.LongTermAssetFllCode))
            {
                BalanceProfitLine blnProfit = account.BalanceProfitLine;
                if (blnProfit != null)
                {
                    tot = blnProfit.AmountBeforeCorections.Sign(blnProfit.Debit);
                    totality = tot;
                }
            }
            else if (account.BelongToGroup(Constants.AccountGroup.IncomeFllCode) || account.BelongToGroup(Constants.AccountGroup.ExpensesFllCode))
            {
                // This group must exist; when it has a fixed rate, that rate replaces the
                // looked-up one.
                SignificanceLevelGroup trnSlsSgnLvlGroup = Repositories.SignificanceLevelGroupRepository.Find(Constants.TrnSlsSgnLvlGroupId);
                tot = amounts.AmountAfterClientCorrections.Sign(account.Debit);
                totality = amounts.AmountAfterClientCorrections.Sign(account.Debit);
                if (trnSlsSgnLvlGroup.IntSgnLvlRate != null)
                {
                    sgnPrc = trnSlsSgnLvlGroup.IntSgnLvlRate.Value;
                }
                else
                {
                    var lst2 = Repositories.SignificanceLevelGroupRepository.FindAll();
                    SignificanceLevelGroupAvgCalculator avgCalculator = new SignificanceLevelGroupAvgCalculator();
                    lst2.ForEach(x => avgCalculator.AddGroup(x));
                    avgCalculator.Calculate();

                    // ZrTo1 turns a zero amount into a divisor of 1. Example: an average of 5000
                    // over 200000 gives 0.025; with MaxRate 0.02 the max flag is set and 0.02 is
                    // used. Below MinRate only the flag is set and the computed rate is kept.
                    decimal intSgnLvlRate = avgCalculator.IntSgnLvlAmountAvg / tot.ZrTo1();

                    sgnPrcExceededMax = intSgnLvlRate > trnSlsSgnLvlGroup.MaxRate;
                    sgnPrcExceededMin = intSgnLvlRate < trnSlsSgnLvlGroup.MinRate;
                    sgnPrc =  sgnPrcExceededMax ? trnSlsSgnLvlGroup.MaxRate : intSgnLvlRate;
                }
            }
            else
            {
                tot = amounts.AmountAfterClientCorrections.Sign(account.Debit);
                totality = amounts.AmountAfterClientCorrections.Sign(account.Debit);
            }
            decimal? clcRisk = null;
            if (account.SgnDstEvaluationId != null)
            {
                SgnDstValuationCalculator sgnDstValuationCalculator = new SgnDstValuationCalculator();
                // Valuations are computed on the list before the totals read it. If the account's
                // evaluation is missing from the totals, the risk factor stays null, so
                // SelectionSize later becomes null.
                sgnDstValuationCalculator.CaclulateSgnDstValuations(lst, iQuestionRepository, documentRepository); 
                TtlSgnDstEvaluationCalculator ttlCalc = new TtlSgnDstEvaluationCalculator();
                var ttlLst = ttlCalc.Calculate(lst);
                int? UndetectedRskLevel = ttlLst.FirstOrDefault(e => e.Id == account.SgnDstEvaluationId.Value)?.UndetectedRskLevel;
                clcRisk = UndetectedRskLevel == null ? default(decimal?) : UndetectedRskLevel;
            }
            result.SetParameters(sgnPrc, error, tot, sgnPrcExceededMax, sgnPrcExceededMin, clcRisk, totality, account.IndChcPositions, account.FctChcUntCount);
           
            return result;
        }
    }
}
