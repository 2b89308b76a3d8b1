namespace Torbeto.Domain.Types
{
    /// <summary>
    /// Values are explicit, so reordering the members does not change their numbers.
    /// </summary>
    public enum AdtPrcStatusType
    {
        /// <summary>
        /// 对该审计程序设置的“不相关景象”
        /// </summary>
        NotRelevantForThisAudit = 0, 
        /// <summary>
        /// 对该审计程序设置的“该领域不重要”
        /// </summary>
        AreaNotImportant=1,
    }
}
