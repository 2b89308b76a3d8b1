/*
 * Base user control for filter panels. It collects every IFilterControl inside itself into a
 * dictionary keyed by control ID. One handler clears them all, and the other passes the dictionary
 * to the onFilterClick subscribers.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;

public abstract class Filter : System.Web.UI.UserControl
{
    public delegate void FilterClick(Dictionary<string, LantaVio.IFilterControl> filterControls);
    public event FilterClick onFilterClick;
    protected Dictionary<string, LantaVio.IFilterControl> filterControls = new Dictionary<string, LantaVio.IFilterControl>();

    #region Filter events

    protected void btnFilterClear_Click(object sender, EventArgs e)
    {
        foreach (KeyValuePair<string, LantaVio.IFilterControl> k in FilterControls)
            k.Value.ClearControl();
    }

    /// <summary>
    /// Passes FilterControls, which fills the dictionary on first use.
    /// </summary>
    protected void btnFilter_Click(object sender, EventArgs e)
    {
        if (onFilterClick != null)
            onFilterClick(FilterControls);
    }

    #endregion

    /// <summary>
    /// Walks the control tree depth-first, adds into the shared filterControls field and returns
    /// that same dictionary. Two filter controls with the same ID, or a call on an already filled
    /// dictionary, make Add throw ArgumentException.
    /// </summary>
    public Dictionary<string, LantaVio.IFilterControl> getFilterFieldControls(Control control)
    {
        if (control is LantaVio.IFilterControl)
        {
            filterControls.Add(control.ID, (LantaVio.IFilterControl)control);
        }
        foreach (Control childControl in control.Controls)
        {
            getFilterFieldControls(childControl);
        }
        return filterControls;
    }

    public Dictionary<string, LantaVio.IFilterControl> FilterControls
    {
        get 
        {
            // The walk runs only while the dictionary is empty, so a filter that holds no filter
            // controls walks the tree again on every access.
            if (filterControls.Count == 0)
                filterControls = getFilterFieldControls(this);
            return filterControls;
        }
    }
}
