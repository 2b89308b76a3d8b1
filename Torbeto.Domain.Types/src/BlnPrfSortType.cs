namespace Torbeto.Domain.Types
{
    /// <summary>
    /// 资产负债表和利润表三大项 Sort是排序位置
    /// </summary>
    public enum BlnPrfSortType
    {
        /// <summary>
        /// 在表尾。资产总计
        /// </summary>
        AfterTotal = 0,
        /// <summary>
        /// 在表头，负债及所有者权益总计
        /// </summary>
        BeforeTotal = 1
    }
}
