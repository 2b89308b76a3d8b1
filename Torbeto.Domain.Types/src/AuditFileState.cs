namespace Torbeto.Domain.Types
{
    /// <summary>
    /// 审计档案的状态
    /// </summary>
    public enum AuditFileState
    {
        /// <summary>
        /// Values rise with the lifecycle: preparing, then ready, then closed.
        /// </summary>
        PreparingForUse=0, //准备中
        PreparedForUse=1, //已经可用
        Closed=2 //已经结束
    }
}
