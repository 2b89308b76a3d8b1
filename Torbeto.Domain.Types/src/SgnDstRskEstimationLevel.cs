namespace Torbeto.Domain.Types
{
    /// <summary>
    /// 舞弊风险评估等级是“确认对从事者采取的总体应对措施”
    /// 还是“制定审计计划和审计项目为应对”
    /// </summary>
    public enum SgnDstRskEstimationLevel
    {
        /// <summary>
        /// Values 0 to 2 are fraud assessment scopes. Value 3 is for misstatement allegations
        /// instead.
        /// </summary>
        TotalEstimation = 0, //整体(舞弊)
        InternalControlSystemEstimation =1, //内控（舞弊)
        SeperateAreaControlSystemEstimation = 2, //指定科目(舞弊)
        Allegation =3 //传闻(虚假陈述）
    }
}
