/*
 * Provides queries on assertion types and comments over the shared TorbetoContext.
 * GetExistingComments finds which cells of a table have comments, matching on table ids that are
 * stored upper-case and in square brackets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torbeto.Domain.Assertions;
using Torbeto.Domain.Comments;

namespace Torbeto.Repository.MsSql.Repositories
{
    public class CommentRepository : Repository<Comment>, ICommentRepository
    {
        public CommentRepository(TorbetoContext context) : base(context)
        {
        }
        public TorbetoContext TorbetoContext => Context as TorbetoContext;
        
        public AssertionType GetAssertionType(int id)
        {
            IQueryable<AssertionType> q = TorbetoContext.AssertionTypes;
            q = q.Where(c => c.Id == id);
            // Returns null when no assertion type has this id.
            return q.FirstOrDefault();
        }

        public List<Comment> GetExistingComments(string tableId, string columnId, int? rowId)
        {
            List<Comment> r = new List<Comment>();
            // Builds the stored form of the table id, so "docs" becomes "[DOCS]", and a null
            // tableId throws here.
            string tableStr = $"[{tableId.ToUpper()}]";
            IQueryable<Comment> q = TorbetoContext.Comments;
            q = q.Where(t => t.TableId == tableStr);
            
            // Grouping on the three columns runs in the database and yields one entry per distinct
            // column and row, however many comments that cell has.
            var listGr = q.GroupBy(t => new { t.ColumnId, t.RowId, t.TableId }).Select(grp => new { grp.Key.ColumnId, grp.Key.RowId, grp.Key.TableId }).ToList();
            char[] chars = { '[', ']' };

            listGr.ForEach(s =>
            {
                // Trim removes every leading and trailing bracket, so "[Name]" becomes "Name".
                // Each result is a new, untracked Comment with only these three fields set.
                r.Add(new Comment() { TableId = s.TableId.Trim(chars), ColumnId = s.ColumnId.Trim(chars), RowId = s.RowId});

            });

            return r;
        }
    }

}
