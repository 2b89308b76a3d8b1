/*
 * Persisted tree entity, mapped by [Table], for groups with rate bounds, an initial amount,
 * initial and final rates and four error-rate percentages. SgnLvlGroupsCalculator works on
 * SgnLvlGroupEvaluation rather than on this entity.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Torbeto.Domain.Documents;

namespace Torbeto.Domain.SgnLvlGroup
{
    [Table("SgnLvlGroups")]
    public class SgnLvlGroup : IParent, IReqursiveNo
    { 
        public int? Id { get; set; }
        public int? ParentId { get; set; }
        public bool Group { get; set; }
        public int No { get; set; }
        public string Description { get; set; }

        [Column(TypeName = "numeric")]
        public decimal? MinRate { get; set; }

        [Column(TypeName = "numeric")]
        public decimal? MaxRate { get; set; }
        /// <summary>
        /// The only decimal here without a numeric column type, so it maps with the provider's
        /// default decimal type.
        /// </summary>
        public decimal? RtIncrement { get; set; }

        [Column(TypeName = "numeric")]
        public decimal? IntAmount { get; set; }

        [Column(TypeName = "numeric")]
        public decimal? IntSgnLvlRate { get; set; }

        [Column(TypeName = "numeric")]
        public decimal? FnlSgnLvlRate { get; set; }
        [Column(TypeName = "numeric")]
        public decimal? IntPrmErrRatePrc { get; set; }
        [Column(TypeName = "numeric")]
        public decimal? IntPrmMinErrRatePrc { get; set; }

        [Column(TypeName = "numeric")]
        public decimal? FnlPrmErrRatePrc { get; set; }
        [Column(TypeName = "numeric")]
        public decimal? FnlPrmMinErrRatePrc { get; set; }
    }
}
