/*
 * Static repository slots read by Account and SelectionCalculatorBuilder; each is null until
 * assigned, so they must be set before use.
 */
namespace Torbeto.Domain
{
    public class Repositories
    {
        public static IBalanceProfitRepository BalanceProfitRepository;
        public static IAccountRepository AccountRepository;
        public static ISignificanceLevelGroupRepository SignificanceLevelGroupRepository;
        public static IRiskRepository RiskRepository;
        public static ISgnDstEvaluationRepository SgnDstEvaluationRepository;

    }
}
