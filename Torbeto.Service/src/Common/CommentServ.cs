/*
 * Web methods read, add and delete comments attached to a table, column and row cell, stored in a
 * Comments table keyed by timestamp, cell, optional document and SQL login. Table and column names
 * get square brackets unless they already contain one, so every method compares the same stored
 * form. Reads return the ten newest comments, and deletes find a row again from the timestamp and
 * document the caller sends back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using Torbeto.Domain;
using Torbeto.Tools;
using Torbeto.Domain.Comments;
using LantaVio;
using EvvaLia.Comment;
namespace Torbeto.Service.Common
{
    
    public class CommentService : TorbetoService
    {
        public CommentService() 
        {
        }

        [System.Web.Services.WebMethod(EnableSession = true)]
        [System.Web.Script.Services.ScriptMethod(UseHttpGet = true, ResponseFormat = System.Web.Script.Services.ResponseFormat.Json)]
        public Comment[] getComments(string tableId, string columnId, int rowId)
        {
            Comment cr = new Comment { columnId = columnId, tableId = tableId, rowId = rowId };
            // Stored TableId and ColumnId are compared as exact strings, so this bracketing must
            // match addComment and delComment; e.g. Orders becomes [Orders], while [Orders] stays
            // unchanged.
            if (cr.tableId.IndexOf("[") < 0)
                cr.tableId = DomainHelpers.Args("[{0}]", cr.tableId);

            if (cr.columnId.IndexOf("[") < 0)
                cr.columnId = DomainHelpers.Args("[{0}]", cr.columnId);

            // DeleteVisible is 1 only when the comment's UserId equals the current SQL login, the
            // same rule delComment's where clause applies. The inner join to Users drops comments
            // whose author has no Users row.
            string query = DomainHelpers.Args(@"            
                select top 10 c.DtTime Date, u.FllName Username, c.Comment,c.DocumentId,cast(case when c.UserId = suser_sname() then 1 else 0 end as bit) DeleteVisible
                from Comments c, Users u
                where c.TableId = {0}
                  and c.ColumnId = {1}
                  and c.RowId = {2}
                  and u.id = c.UserId
                order by DtTime desc
            ", cr.tableId.ToSql(), cr.columnId.ToSql(), cr.rowId.ToSql());

            // Columns are read by position, so the select list must keep the order Date, Username,
            // Comment, DocumentId, DeleteVisible. The as int? cast turns a DBNull DocumentId into
            // null.
            return LantaVio.DbServer.Main.GetDataTable(query).AsEnumerable().Select(x =>
            {
                return new Comment { dateTime = (DateTime)x[0], userName = (string)x[1], comment = (string)x[2],documentId = x[3] as int?, deleteVisible = (bool) x[4] };
            }).ToArray();
        }

        [System.Web.Script.Services.ScriptMethod]
        [System.Web.Services.WebMethod(EnableSession = true)]
        public int delComment(string tableId, string columnId, int rowId, string dateTime, int? documentId)
        {
            if (tableId.IndexOf("[") < 0)
                tableId = DomainHelpers.Args("[{0}]", tableId);

            if (columnId.IndexOf("[") < 0)
                columnId = DomainHelpers.Args("[{0}]", columnId);

            string documentCondition = "";

            // In SQL, = null never matches, so a comment without a document can only be deleted
            // through an is null test.
            if (documentId.ToSql() == "null")
                documentCondition = "and DocumentId is null";
            else
                documentCondition = DomainHelpers.Args("and DocumentId = {0}", documentId.ToSql());
            
            string query =
            DomainHelpers.Args(@"
            delete from Comments  
            where DtTime = {0}
				and TableId = {1}
				and ColumnId = {2}
				and RowId = {3}
				{4}
				and UserId = suser_sname()
        ",
                    DateTimeLiteral(dateTime),
                    tableId.ToSql(),
                    columnId.ToSql(),
                    rowId.ToSql(),
                    documentCondition);

            // The return value does not say whether a row matched; 1 comes back even when nothing
            // was deleted, as for another login's comment.
            query.Execute(LantaVio.DbServer.Main);

            return 1;
        }

        /// <summary>
        /// Accepts the timestamp bare or as a quoted SQL string literal and reduces it to bare text
        /// before ToSql quotes it once; e.g. N'a''b' loses the N, then the outer quotes, and the
        /// doubled quote collapses to a'b. Null becomes an empty string.
        /// </summary>
        private static string DateTimeLiteral(string value)
        {
            string text = (value ?? "").Trim();
            if (text.StartsWith("N'") || text.StartsWith("n'"))
                text = text.Substring(1);
            if (text.Length >= 2 && text.StartsWith("'") && text.EndsWith("'"))
                text = text.Substring(1, text.Length - 2).Replace("''", "'");
            return text.ToSql();
        }

        [System.Web.Script.Services.ScriptMethod]
        [System.Web.Services.WebMethod(EnableSession = true)]
        public int addComment(string tableId, string columnId, int rowId, string comment, string docCode)
        {
            if (tableId.IndexOf("[") < 0)
                tableId = DomainHelpers.Args("[{0}]", tableId);

            if (columnId.IndexOf("[") < 0)
                columnId = DomainHelpers.Args("[{0}]", columnId);

            // If no document has the given DocCode, the subquery yields null and the comment is
            // stored with a null DocumentId. The server supplies the timestamp and author.
            string query = DomainHelpers.Args(@"
                declare @DocumentId dtId

                select @DocumentId = (select Id from vwAllDocuments where DocCode = {4})

                insert into Comments (DtTime, TableId, ColumnId, RowId, DocumentId, Comment, UserId) 
                values (getdate(), {0}, {1}, {2}, @DocumentId, {3}, suser_sname())
            ",
                                                tableId.ToSql(),
                                                columnId.ToSql(), 
                                                rowId.ToSql(),
                                                comment.ToSql(),
                                                docCode.ToSql()
                                                );

            LantaVio.DbServer.Main.Execute(query);
            return 1;
        }

        [System.Web.Services.WebMethod(EnableSession = true)]
        [System.Web.Script.Services.ScriptMethod(UseHttpGet = false, ResponseFormat = System.Web.Script.Services.ResponseFormat.Json)]
        public object GetExistingCommentItems(string tableId, string columnId, int? rowId)
        {
            try
            {
                List<CommentExistItemJSView> cesList = new List<CommentExistItemJSView>();
                using (IUnitOfWork uow = this.GetUnitOfWork())
                {
                    // Only cell coordinates are returned, so callers learn which cells carry
                    // comments without getting the comment text.
                    List<Torbeto.Domain.Comments.Comment> cbList = uow.Comments.GetExistingComments(tableId, columnId, rowId);
                    foreach (Torbeto.Domain.Comments.Comment cb in cbList)
                    {
                        cesList.Add(new CommentExistItemJSView 
                        { 
                            TableId = cb.TableId, 
                            ColumnId = cb.ColumnId, 
                            RowId = cb.RowId 
                        });
                    }
                }
                return cesList;
            }
            catch (Exception ex)
            {
                _Log.Error(ex);
                throw ex;
            }
        }

    }

    public class Comment 
    {
        /// <summary>
        /// The DateTime, Date and Time string properties are what a JSON serializer sees; Date and
        /// Time use the server culture's short date and short time patterns.
        /// </summary>
        public string DateTime { get { return this.dateTime.ToLongSql(); } }
        public string Date { get { return String.Format("{0:d}", this.dateTime); } }
        public string Time { get { return String.Format("{0:t}", this.dateTime); } }

        /// <summary>
        /// getComments fills dateTime, userName, comment, documentId and deleteVisible on results,
        /// and uses the cell fields only on the instance that builds its query.
        /// </summary>
        public DateTime dateTime;
        public string userName;
        public string comment;
        public string tableId;
        public string columnId;
        public int rowId;
        public int? documentId;
        public bool deleteVisible;
    }    
}
