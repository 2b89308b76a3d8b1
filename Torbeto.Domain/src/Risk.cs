/*
 * A risk level with a description; Text shows a RiskLevel of -1 as a dash and any other level as
 * its number.
 */
namespace Torbeto.Domain
{
    public class Risk
    {
        public int Id;
        public string Description;
        public int RiskLevel;
        public string Text
        {
            get
            {
                if (RiskLevel == -1)
                    return "-";
                else
                    return this.RiskLevel.ToString();
            }
        }
    }
}
