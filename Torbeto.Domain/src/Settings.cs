/*
 * Holds the default error rate that SelectionCalculatorBuilder uses when no group rate is found.
 */
namespace Torbeto.Domain
{
    public class Settings
    {
        public decimal SgnLvlIntPrmErrRate;
    }
}
