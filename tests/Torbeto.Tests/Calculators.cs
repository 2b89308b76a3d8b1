/*
 * Tests for the domain calculators, each building inputs in memory and checking figures worked out
 * by hand. They cover balance lines rolled up into a group, risk levels multiplied and spread over
 * group and total rows, significance-level amounts taken from rates with file-setting fallbacks,
 * and the selection size for one account. The selection tests plug small repository classes
 * defined in this file into the builder and into the static Repositories.AccountRepository, so
 * each test sets that field itself.
 */
using System.Collections.Generic;
using System.Linq;
using Torbeto.Domain.BlnProfit;
using Xunit;

namespace Torbeto.Tests
{
    public class BlnProfitCalculatorTests
    {
        [Fact]
        public void GroupLineSumsItsChildren()
        {
            var input = new List<BlnProfit>
            {
                new BlnProfit { Id = 1, Code = "A", Name = "Assets", Debit = true },
                new BlnProfit { Id = 2, ParentId = 1, Code = "A1", Debit = true, ClnBlnBfrAdtSum = 30 },
                new BlnProfit { Id = 3, ParentId = 1, Code = "A2", Debit = true, ClnBlnBfrAdtSum = 12 },
            };
            var amounts = new Dictionary<int, BlnProfitAmount>
            {
                { 2, new BlnProfitAmount { BlnProfitId = 2, AmountBefore = new DebitCredit { Debit = 100 }, AmountCorections = new DebitCredit { Credit = 5 } } },
                { 3, new BlnProfitAmount { BlnProfitId = 3, AmountBefore = new DebitCredit { Debit = 40 }, AmountCorections = new DebitCredit() } },
            };

            // Lines are keyed by their Id so the assertions do not depend on output order.
            var lines = new BlnProfitCalculator().Calculate(input, amounts).BlnProfitReportLines.ToDictionary(l => l.Id.Value);

            Assert.True(lines[1].Group);
            // 100 + 40, the children's debits before corrections.
            Assert.Equal(140, lines[1].RmnAftClnCrrAdtTime.Debit);
            // 140 less the 5 credit correction.
            Assert.Equal(135, lines[1].RmnAftCrrAdtTime.Remainder);
            Assert.Equal(5, lines[1].CrrDfr.Credit);
            // 30 + 12 from the two children.
            Assert.Equal(42, lines[1].ClnBlnBfrAdtSum);
            Assert.False(lines[2].Group);
            // The child's own 100 debit less its 5 credit correction.
            Assert.Equal(95, lines[2].RmnAftCrrAdtTime.Remainder);
        }
    }
}

namespace Torbeto.Tests
{
    using System;
    using Torbeto.Domain;
    using Torbeto.Domain.FileSettings;
    using Torbeto.Domain.Questionaries;
    using Torbeto.Domain.SgnDstValuation;
    using Torbeto.Domain.SgnLvlGroup;
    using Torbeto.Domain.Types;

    public class SgnDstValuationCalculatorTests
    {
        [Fact]
        public void GroupAndTotalRowsGetDistributedLevels()
        {
            // Row 1 is the group, rows 2 and 3 are its children in one estimation group, and row 4
            // is the total row with no parent.
            var list = new List<SgnDstEvaluationView>
            {
                new SgnDstEvaluationView { Id = 1, Group = true },
                new SgnDstEvaluationView { Id = 2, ParentId = 1, EstimationGroupId = 1, InbRskLevel = 2, CntRskLevel = 1 },
                new SgnDstEvaluationView { Id = 3, ParentId = 1, EstimationGroupId = 1, InbRskLevel = 3, CntRskLevel = 3 },
                new SgnDstEvaluationView { Id = 4, IsTotalEstimation = true },
            };

            // The pass updates the list in place; the test passes null for its other two
            // arguments.
            new SgnDstValuationCalculator().CaclulateSgnDstValuations(list, null, null);
            var total = new TtlSgnDstEvaluationCalculator().Calculate(list).Single(t => t.Id == 4);

            // The united level is the product of the two levels: 2 x 1.
            Assert.Equal(2, list[1].UnitedRskLevel);
            // 3 x 3.
            Assert.Equal(9, list[2].UnitedRskLevel);
            // 2 + 9 = 11 over bands of 3 (two children, six united levels): the fourth level, 4.
            Assert.Equal(4, list[0].UnitedRskLevel);
            // Inherent 2 + 3 = 5 and control 1 + 3 = 4 over bands of 2: levels 3 and 2.
            Assert.Equal(3, list[3].InbRskLevel);
            Assert.Equal(2, list[3].CntRskLevel);
            // 3 x 2, the levels the first pass wrote onto row 4, so the total calculator must run
            // after CaclulateSgnDstValuations.
            Assert.Equal(6, total.UnitedRskLevel);
            Assert.Equal(2, total.UndetectedRskLevel);
            Assert.Equal(1.0, total.UnitedRskFactor);
        }

        [Fact]
        public void NotAssessedLevelsPassThroughAsMinusOne()
        {
            // When both sides are not assessed, the result stays -1.
            Assert.Equal(-1, SgnDstValuationCalculator.CalculateUnitedRisk(-1, -1));
            // When one side is -1, the other level comes through unchanged.
            Assert.Equal(3, SgnDstValuationCalculator.CalculateUnitedRisk(-1, 3));
            // A null level gives null rather than -1.
            Assert.Null(SgnDstValuationCalculator.CalculateUnitedRisk(null, 3));
        }
    }

    public class SgnLvlGroupsCalculatorTests
    {
        [Fact]
        public void BlankRatesTakeTheFileDefaults()
        {
            // Of the four percent fields, only IntPrmMinErrRatePrc is set, so the other three must
            // come from the settings.
            var item = new SgnLvlGroupEvaluation { Id = 1, IntAmount = 100000, IntSgnLvlRate = 0.02m, IntPrmMinErrRatePrc = 0.1m, FnlSgnLvlRate = 0.01m };
            // SgnLvlIntMinPrmErrRate of 0.3 goes unused, because the item's own 0.1 takes its
            // place.
            var settings = new CalculationSetting { SgnLvlIntPrmErrRate = 0.5m, SgnLvlIntMinPrmErrRate = 0.3m, SgnLvlFnlPrmErrRate = 0.4m, SgnLvlFnlMinPrmErrRate = 0.2m };
            // Id 1 matches the item and supplies 50000 as the base for the final amounts.
            var initial = new List<SgnLvlGroupInitialAmount> { new SgnLvlGroupInitialAmount { Id = 1, RmnAftCrrAdtTime = 50000 } };

            new SgnLvlGroupsCalculator().Calculate(new List<SgnLvlGroupEvaluation> { item }, initial, settings);

            // 100000 x 0.02.
            Assert.Equal(2000m, item.IntSgnLvlAmount);
            // 2000 x 0.5 from the settings.
            Assert.Equal(1000m, item.IntPrmErrRate);
            // 1000 x 0.1, the item's own rate.
            Assert.Equal(100m, item.IntPrmMinErrRate);
            // 50000 x 0.01.
            Assert.Equal(500m, item.FnlSgnLvlAmount);
            // 500 x 0.4 from the settings.
            Assert.Equal(200m, item.FnlPrmErrRate);
            // 200 x 0.2 from the settings.
            Assert.Equal(40m, item.FnlPrmMinErrRate);
        }

        [Fact]
        public void InitialAmountsAreSummedPerGroupWithTheLineSign()
        {
            var lines = new List<BlnProfitReportLine>
            {
                new BlnProfitReportLine { SgnLvlGroupId = 7, TypeId = (int)BlnPrfType.Asset, RmnAftClnCrrAdtTime = new DebitCredit { Debit = 300 }, RmnAftCrrAdtTime = new DebitCredit { Debit = 250 } },
                new BlnProfitReportLine { SgnLvlGroupId = 7, TypeId = (int)BlnPrfType.Property, RmnAftClnCrrAdtTime = new DebitCredit { Debit = 100 }, RmnAftCrrAdtTime = new DebitCredit { Debit = 100 } },
                new BlnProfitReportLine { TypeId = (int)BlnPrfType.Asset, RmnAftClnCrrAdtTime = new DebitCredit { Debit = 999 } },
            };

            // Single requires exactly one amount, so the third line, which has no SgnLvlGroupId,
            // must not produce one.
            var amount = new SgnLvlGroupsCalculator().Calculate(lines).SgnLvlGroupInitialAmounts.Single();

            // A debit remainder shows negative, and a liabilities-and-equity line is flipped back.
            Assert.Equal(7, amount.Id);
            // -300 for the asset plus 100 for the flipped property line.
            Assert.Equal(-200m, amount.IntAmount);
            // -250 plus 100, worked out the same way.
            Assert.Equal(-150m, amount.RmnAftCrrAdtTime);
        }
    }

    public class SelectionCalculatorTests
    {
        /// <summary>
        /// Supplies an error rate of 0.7 from settings for the test that has no group.
        /// </summary>
        class SettingsStore : ISettingsRepository
        {
            public Settings Load() { return new Settings { SgnLvlIntPrmErrRate = 0.7m }; }
        }

        /// <summary>
        /// The lookups throw, so a test fails if the calculator tries to fetch an account; group
        /// membership is always false.
        /// </summary>
        class AccountsOutsideGroups : IAccountRepository
        {
            public Account Find(int accountId) { throw new NotImplementedException(); }
            public Account FindByFullCode(string fullCode) { throw new NotImplementedException(); }
            public bool IsAccountInGroup(Account account, string groupAccountFullCode) { return false; }
        }

        /// <summary>
        /// Only the closest-group lookup answers, returning Group, which is null unless a test sets
        /// it; every other member throws.
        /// </summary>
        class ClosestGroup : ISgnLvlGroupRepository
        {
            public SgnLvlGroupItemView Group;
            public SgnLvlGroupItemView GetFinanceLineClosestSgnLvlGroupOfAccount(int accountId) { return Group; }
            public List<SgnLvlGroupView> GetSgnLvlGroups(int[] parentIds, bool expandAll) { throw new NotImplementedException(); }
            public List<SgnLvlGroupEvaluation> GetSgnLvlEstabishments(int[] parentIds, bool expandAll) { throw new NotImplementedException(); }
            public List<SgnLvlGroupItemView> GetSgnLvlGroups(int? parentIds) { throw new NotImplementedException(); }
            public void PrefillSgnLvlGroupsEstablishment() { throw new NotImplementedException(); }
            public SgnLvlGroupItemView GetSgnLvlGroup(int SgnLvlGroupId) { throw new NotImplementedException(); }
            public void SaveSgnLvlGroupInitalAmounts(List<SgnLvlGroupInitialAmount> amounts) { throw new NotImplementedException(); }
            public void SaveSgnLvlGroup(SgnLvlGroupItemView type) { throw new NotImplementedException(); }
            public void DeleteSgnLvlGroup(int id) { throw new NotImplementedException(); }
            public SgnLvlGroup Get(int id) { throw new NotImplementedException(); }
            public IEnumerable<SgnLvlGroup> GetAll() { throw new NotImplementedException(); }
            public IEnumerable<SgnLvlGroup> Find(System.Linq.Expressions.Expression<Func<SgnLvlGroup, bool>> predicate) { throw new NotImplementedException(); }
            public SgnLvlGroup SingleOrDefault(System.Linq.Expressions.Expression<Func<SgnLvlGroup, bool>> predicate) { throw new NotImplementedException(); }
            public void Add(SgnLvlGroup entity) { throw new NotImplementedException(); }
            public void AddRange(IEnumerable<SgnLvlGroup> entities) { throw new NotImplementedException(); }
            public void Remove(SgnLvlGroup entity) { throw new NotImplementedException(); }
            public void RemoveRange(IEnumerable<SgnLvlGroup> entities) { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Fills the twelve monthly slots with empty turnovers so that each month has a value.
        /// </summary>
        static Account NewAccount(int? sgnDstEvaluationId)
        {
            var account = new Account { Id = 7, Debit = true, InitialBalance = 100000, IndChcPositions = 10000, SgnDstEvaluationId = sgnDstEvaluationId };
            for (int i = 0; i < 12; i++) account.MonthsTurnovers[i] = new MonthTurnover();
            return account;
        }

        [Fact]
        public void SelectionSizeFollowsTheUndetectedRisk()
        {
            // A static field, which is why parallel tests are disabled.
            Repositories.AccountRepository = new AccountsOutsideGroups();
            var groups = new ClosestGroup { Group = new SgnLvlGroupItemView { IntSgnLvlRate = 0.02m, IntPrmErrRatePrc = 0.5m } };
            // Id 5 matches the account's SgnDstEvaluationId, which links the account to these risk
            // levels.
            var evaluations = new List<SgnDstEvaluationView> { new SgnDstEvaluationView { Id = 5, InbRskLevel = 2, CntRskLevel = 2 } };

            var calculator = new SelectionCalculatorBuilder(new SettingsStore(), null, null).Create(NewAccount(5), evaluations, groups, null, null);
            calculator.Calculate();

            // United risk 2 x 2 = 4 gives undetected risk 2; 2 / (0.02 x 0.5 x 100000) x 90000.
            Assert.Equal(2m, calculator.RFactor);
            Assert.Equal(1000m, calculator.TlrMistake);
            // 90000 equals the initial balance of 100000 less the 10000 IndChcPositions.
            Assert.Equal(180m, calculator.SelectionSize);
        }

        [Fact]
        public void WithoutAGroupTheErrorRateComesFromSettingsAndNothingIsSelected()
        {
            Repositories.AccountRepository = new AccountsOutsideGroups();

            // No evaluation id, an empty evaluation list and a null closest group leave the
            // calculator without a risk level or group rates.
            var calculator = new SelectionCalculatorBuilder(new SettingsStore(), null, null).Create(NewAccount(null), new List<SgnDstEvaluationView>(), new ClosestGroup(), null, null);
            calculator.Calculate();

            Assert.Equal(0m, calculator.TlrMistake);
            Assert.Null(calculator.RFactor);
            Assert.Null(calculator.SelectionSize);
        }
    }
}
