/*
 * Identifies a cell by row, column and table; RowId is a nullable number, while ColumnId and
 * TableId are strings.
 */
using Reinforced.Typings.Attributes;

namespace EvvaLia.Comment
{
    [TsInterface(IncludeNamespace = false, CodeGeneratorType = typeof(ReinforcedTypingsExportInterfaceCodeGenerator))]
    public class CommentExistItemJSView
    {
        public int? RowId { set; get; }

        public string ColumnId { set; get; }

        public string TableId { set; get; }
    }
}
