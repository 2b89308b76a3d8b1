/*
 * Groups an expanded-node tree, a repeater, a data source and main SQL text for passing together.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Expander
{
    public class ExpandableContext
    {
        public Tree ExpandedNodes { get; set; }
        public Repeater Repeater { get; set; }
        public SqlDataSource DataSource { get; set; }
        public string SqlMain { get; set; }
    }
}
