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

            var lines = new BlnProfitCalculator().Calculate(input, amounts).BlnProfitReportLines.ToDictionary(l => l.Id.Value);

            Assert.True(lines[1].Group);
            Assert.Equal(140, lines[1].RmnAftClnCrrAdtTime.Debit);
            Assert.Equal(135, lines[1].RmnAftCrrAdtTime.Remainder);
            Assert.Equal(5, lines[1].CrrDfr.Credit);
            Assert.Equal(42, lines[1].ClnBlnBfrAdtSum);
            Assert.False(lines[2].Group);
            Assert.Equal(95, lines[2].RmnAftCrrAdtTime.Remainder);
        }
    }
}
