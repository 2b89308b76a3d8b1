/*
 * Maps repository and builder interfaces to their implementations in one process-wide Unity
 * container, then copies five resolved repositories into the static Repositories holder. Configure
 * must run before anything reads Repositories or resolves these interfaces from the container.
 */
namespace Torbeto.Infrastructure
{
    using Torbeto.Domain;
    using Torbeto.Repository.MsSql;
    using Unity;

    public class Locator
    {
        public static readonly IUnityContainer Unity = new UnityContainer();

        public static void Configure()
        {
            Unity.RegisterType<IAccountRepository, AccountRepository>();
            Unity.RegisterType<ISettingsRepository, SettingsRepository>();
            Unity.RegisterType<ISelectionCalculatorBuilder, SelectionCalculatorBuilder>();
            Unity.RegisterType<IBalanceProfitRepository, BalanceProfitRepository>();
            Unity.RegisterType<ISignificanceLevelGroupRepository, SignificanceLevelGroupRepository>();
            Unity.RegisterType<IRiskRepository, RiskRepository>();
            Unity.RegisterType<ISgnDstEvaluationRepository, SgnDstEvaluationRepository>();

            // No lifetime manager is given, so each Resolve builds a new instance; the settings
            // repository and calculator builder stay reachable only through the container.
            Repositories.AccountRepository = Unity.Resolve<IAccountRepository>();
            Repositories.BalanceProfitRepository = Unity.Resolve<IBalanceProfitRepository>();
            Repositories.SignificanceLevelGroupRepository = Unity.Resolve<ISignificanceLevelGroupRepository>();
            Repositories.RiskRepository = Unity.Resolve<IRiskRepository>();
            Repositories.SgnDstEvaluationRepository = Unity.Resolve<ISgnDstEvaluationRepository>();
        }
    }
}
