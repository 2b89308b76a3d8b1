/*
 * Models a ledger account with balances, corrections and twelve monthly turnovers, and derives
 * yearly figures from them. CalculateAmounts hands the turnovers, initial balance and client
 * corrections to a new AccountAmounts, which sums the months and the after-correction amount.
 * BalanceProfitLine, SgnDstEvaluation and BelongToGroup resolve related records through the static
 * Repositories fields, so those fields must be assigned before these members are read.
 */
using Torbeto.Domain.Types;

namespace Torbeto.Domain
{
    public class Account
    {
        public int Id;
        public string No;
        public string Name;
        public decimal InitialBalance;
        public decimal EndBalance;
        public decimal ClientCorrectionsDebit;
        public decimal ClientCorrectionsCredit;
        public decimal AccountCorrections;
        public decimal OtherAcountCorrections;
        public string SlcClcComment;
        public string SlcClcConclusion;
        public int? BlnProfitId;
        public bool Debit;
        public bool Accumulative;
        public decimal IndChcPositions;
        public int FctChcUntCount;
        public int? SgnDstEvaluationId;

        /// <summary>
        /// The twelve slots start as null; CalculateAmounts reads Debit and Credit from every slot,
        /// so each must be filled first.
        /// </summary>
        public MonthTurnover[] MonthsTurnovers = new MonthTurnover[12];

        public AccountAmounts CalculateAmounts()
        {
            AccountAmounts a = new AccountAmounts();
            a.CalculateAmounts(this.MonthsTurnovers, this.InitialBalance, this.ClientCorrectionsDebit, ClientCorrectionsCredit);
            return a;
        }

        /// <summary>
        /// Each read performs a new repository lookup, with no caching; a null BlnProfitId returns
        /// null without a lookup.
        /// </summary>
        public BalanceProfitLine BalanceProfitLine
        {
            get
            {
                if (BlnProfitId == null)
                    return null;
                else
                    return Repositories.BalanceProfitRepository.Find(BlnProfitId.Value);
            }
        }
        public SgnDstEvaluation SgnDstEvaluation
        {
            get
            {
                if (SgnDstEvaluationId == null)
                    return null;
                else
                    return Repositories.SgnDstEvaluationRepository.Find(SgnDstEvaluationId.Value);
            }
        }

        public bool BelongToGroup(string groupAccountFullCode)
        {
            return Repositories.AccountRepository.IsAccountInGroup(this, groupAccountFullCode);
        }
    }

    public class AccountAmounts
    {
        public void CalculateAmounts(MonthTurnover[] MonthsTurnovers, decimal InitialBalance, decimal ClientCorrectionsDebit, decimal ClientCorrectionsCredit)
        {
            YearTurnover = new YearTurnover();
            for (int i = 0; i < 12; i++)
            {
                // Example: a Debit of 10 in each month gives a yearly Debit of 120; an array
                // shorter than twelve makes the index throw.
                this.YearTurnover.Debit += MonthsTurnovers[i].Debit;
                this.YearTurnover.Credit += MonthsTurnovers[i].Credit;
            }
            // Adds the terms with their signs as given: initial 100, credit -20, debit 50,
            // corrections 5 and 0 give 135.
            this.AmountAfterClientCorrections = InitialBalance + this.YearTurnover.Credit + this.YearTurnover.Debit + ClientCorrectionsDebit + ClientCorrectionsCredit;

        }

        public decimal AmountAfterClientCorrections { get; protected set; }
        public YearTurnover YearTurnover { get; protected set; }

    }

    public class MonthTurnover
    {
        public decimal Debit;
        public decimal Credit;


    }

    public class YearTurnover
    {
        public decimal Debit;
        public decimal Credit;
    }

    
}
