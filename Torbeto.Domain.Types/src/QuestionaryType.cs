namespace Torbeto.Domain.Types
{
    /// <summary>
    /// 问卷调查的问题类型
    /// </summary>
    public enum QuestionaryType //问卷调查的问题类型(判断是答案、只需评论意见、包括风险评估）
    {
        /// <summary>
        /// Kinds 2 and 3 add risk estimation to the memo-only kind (1) and the answer kind (0).
        /// </summary>
        QuestionAnswer = 0, //答案
        QuestionMemorandumComment = 1, //只需备忘录意见
        QuestionMemorandumCmmEstimation = 2, //包括备忘录与风险评估
        QuestionAnswerRiskEstimation = 3 //需要答案与风险评估
    }
}
