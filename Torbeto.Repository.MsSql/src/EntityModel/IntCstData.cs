/*
 * Entity for a row of the IntCstData table whose navigation properties point back to the same
 * type, so rows can link to one another; the constructor creates only the collection side.
 */
namespace Torbeto.Repository.MsSql.EntityModel
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    [Table("IntCstData")]
    public partial class IntCstData
    {
        public IntCstData()
        {
            this.IntCstData1 = new HashSet<IntCstData>();
        }
    
        public int Id { get; set; }
        public Nullable<int> ParentId { get; set; }
        public int No { get; set; }
        public bool Group { get; set; }

        [Required]
        [StringLength(300)]
        public string Description { get; set; }

        [StringLength(1000)]
        public string Data { get; set; }
        public Nullable<bool> Memorandum { get; set; }
    
        public virtual ICollection<IntCstData> IntCstData1 { get; set; }
        /// <summary>
        /// The constructor does not create this reference, so it is null until assigned or loaded.
        /// </summary>
        public virtual IntCstData IntCstData2 { get; set; }
    }
}
