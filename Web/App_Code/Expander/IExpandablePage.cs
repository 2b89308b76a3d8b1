/*
 * Contract for a page with expandable repeater rows, exposing its expansion tree, repeater, data
 * source and main SQL text.
 */
using System.Web;
using System.Data.SqlClient;
using System.Web.UI.WebControls;
using LantaVio;
using Torbeto.Domain;

namespace Expander {
    public interface IExpandablePage {
        Tree ExpandedNodes {
            get;
        }

        Repeater MainRepeater {
            get;
        }

        SqlDataSource MainDataSource {
            get;
        }

        string SqlMain();
    }
}
