namespace Torbeto.Domain.Types
{
    /// <summary>
    /// 标准科目的所属类型。简化版只有三大类
    /// </summary>
    public enum BlnPrfType
    {
        /// <summary>
        /// There are only three categories. Liabilities and equity share the single member
        /// Property.
        /// </summary>
        Asset = 0, //资产
        Property = 1, //负债和所有者权益(净资产）
        Profit = 2    //利润表
    }
}
