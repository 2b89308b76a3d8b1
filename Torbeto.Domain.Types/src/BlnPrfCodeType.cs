namespace Torbeto.Domain.Types
{
    /// <summary>
    /// 用于筛选BlnPrfCode.
    /// </summary>
    public enum BlnPrfCodeType
    {
        Dynamic = 0,//动态
        Static = 1 //静态
    }
}
