/*
 * Numeric codes 0 to 10, one per static int field, most named after an enum type in this
 * namespace.
 */
namespace Torbeto.Domain.Types
{
    public class EnumCode
    {
        public static int QuestionaryType = 0;
        public static int SgnDstRskEstimationGroup = 1;//判断风险评估级别：全部/内控体系/指定科目
        public static int RiskLevel = 2;
        public static int UnitedRisk = 3;
        public static int QuestionaryRisk = 4;
        public static int AuditFileState = 5;

        public static int UndetectedRisk = 6;
        public static int BlnPrfType = 7;

        public static int BlnPrfCodeType= 8;

        public static int BlnPrfSortType = 9;

        /// <summary>
        /// These fields are neither const nor readonly, so any assignment changes the code every
        /// caller reads.
        /// </summary>
        public static int AdtPrcStatusType = 10;
    }
}
