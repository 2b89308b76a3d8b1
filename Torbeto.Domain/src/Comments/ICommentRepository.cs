/*
 * Looks up existing comments by table id, column id and an optional row id.
 */
using System.Collections.Generic;

namespace Torbeto.Domain.Comments
{
    public interface ICommentRepository
    {
        List<Comment> GetExistingComments(string tableId, string columnId, int? rowId);
    }
}
