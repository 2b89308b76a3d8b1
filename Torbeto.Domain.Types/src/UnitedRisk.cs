/*
 * Summary risk levels; NA is -1, and the values skip 0, 5, 7 and 8.
 */
namespace Torbeto.Domain.Types
{
    /// <summary>
    /// 风险级别总览
    /// </summary>
    public enum UnitedRisk //风险登记汇总风险级别
    {
        NA= -1,
        R1=1,
        R2=2,
        R3=3,
        R4=4,
        R6=6,
        R9=9
    }
}
