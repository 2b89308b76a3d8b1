/*
 * Indexer contract that yields an ExpandableContext for an integer index.
 */
using System.Web;
using System.Web.SessionState;

namespace Expander {
    public interface IExpandablePageIndex {
        ExpandableContext this[int index] {
            get;
        }
    }
}
