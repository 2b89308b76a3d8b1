/*
 * Contract for types that supply an array of tool strip items.
 */
using System.Windows.Forms;

namespace Optimum.Library
{
    public interface IAction
    {
        ToolStripItem[] GetActions();
    }
}
