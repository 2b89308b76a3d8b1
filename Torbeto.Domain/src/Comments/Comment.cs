/*
 * Entity for the Comments table holding a timestamp, a table, column and row identifier, an
 * optional DocumentId and a user id string.
 */
using System;

namespace Torbeto.Domain.Comments
{
    using System.ComponentModel.DataAnnotations.Schema;
    [Table("Comments")]
    public class Comment
    {
        public DateTime DtTime { get; set; }
        /// <summary>
        /// RowId is an int while TableId and ColumnId are strings.
        /// </summary>
        public int RowId { get; set; }
        public string ColumnId { get; set; }
        public string TableId { get; set; }
        public int? DocumentId { get; set; }
        public string UserId { get; set; }
    }
}
