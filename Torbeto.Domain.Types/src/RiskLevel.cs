namespace Torbeto.Domain.Types
{
    /// <summary>
    /// 财务报表舞弊风险和错报风险的级别
    /// </summary>
    public enum RiskLevel //风险级别
    {
        /// <summary>
        /// NA is -1 and no member uses 0, so a default zero matches no level.
        /// </summary>
        NA = -1,
        Low = 1, //低
        Middle = 2, //中
        High = 3 //高
    }
}
