/*
 * Risk assessment levels R0 through R5, each with an integer equal to its digit.
 */
namespace Torbeto.Domain.Types
{
    /// <summary>
    /// 风险评估的风险级别(R0-R5）
    /// </summary>
    public enum QuestionaryRisk //风险评估的风险级别(R0-R5)
    {
        R0 = 0,
        R1 = 1,
        R2 = 2,
        R3 = 3,
        R4 = 4,
        R5 = 5
    }
}
