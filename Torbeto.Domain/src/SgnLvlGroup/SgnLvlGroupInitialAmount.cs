/*
 * Per-group sums built from profit report lines, keyed by the group Id.
 */
namespace Torbeto.Domain.SgnLvlGroup
{
    public class SgnLvlGroupInitialAmount
    {
        public int? Id { get; set; }
        public decimal? IntAmount { get; set; }
        public decimal? RmnAftCrrAdtTime { get; set; }
    }
}
