/*
 * Links one BlnProfit line and one audit field to an optional document.
 */
namespace Torbeto.Domain.BlnProfit
{
    public class BlnProfitDetailCheckDocument
    {
        public int BlnProfitId { get; set; }
        public int AdtFieldId { get; set; }
        public int? DocumentId { get; set; }
    }
}
