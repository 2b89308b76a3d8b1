/*
 * Entity for a row of the Log table, identified by a five-part composite key over time, table,
 * column, row and action, with the recorded value and optional links to a document and a user.
 */
namespace Torbeto.Repository.MsSql.EntityModel
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    [Table("Log")]
    public partial class Log
    {
        [Key]
        [Column(Order = 0)]
        public DateTime DtTime { get; set; }
        
        [Key]
        [Column(Order = 1)]
        [StringLength(100)]
        public string TableId { get; set; }
        
        [Key]
        [Column(Order = 2)]
        [StringLength(100)]
        public string ColumnId { get; set; }

        /// <summary>
        /// Option None means the application supplies RowId and Action; together with the other key
        /// parts, two entries that match in all five values cannot both be stored.
        /// </summary>
        [Key]
        [Column(Order = 3)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int RowId { get; set; }
        
        [Key]
        [Column(Order = 4)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int Action { get; set; }

        [StringLength(4000)]
        public string Value { get; set; }
        public Nullable<int> DocumentId { get; set; }

        [StringLength(10)]
        public string UserId { get; set; }
    
        public virtual Documents Documents { get; set; }
        public virtual Users Users { get; set; }
    }
}
