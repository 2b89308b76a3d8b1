/*
 * Read row for a group with its rates, initial amount and computed IntSgnLvlAmount, plus FllNo and
 * Sort strings; it carries no error-rate fields.
 */
namespace Torbeto.Domain.SgnLvlGroup
{
    public class SgnLvlGroupView
    {
        public int? Id { get; set; }
        public int? ParentId { get; set; }
        public bool Group { get; set; }
        public int No { get; set; }
        public string Description { get; set; }
        public decimal? MinRate { get; set; }
        public decimal? MaxRate { get; set; }
        public decimal? RtIncrement { get; set; }
        public decimal? IntAmount { get; set; }
        public decimal? IntSgnLvlRate { get; set; }
        public decimal? IntSgnLvlAmount { get; set; }
        public decimal? FnlSgnLvlRate { get; set; }
        public string FllNo { get; set; }
        public string Sort { get; set; }

    }
}
