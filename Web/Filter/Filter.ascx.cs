/*
 * A collapsible filter panel. On init it puts the fields template supplied in markup into a naming
 * container inside FieldsHolder. On the first load it expands the row only if some entry in
 * FilterControls is not empty. Clicking imgFilter toggles FilterColapsed, which sets the plus or
 * minus image and the row's display style and keeps the state in ViewState across postbacks.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using LantaVio;

public partial class Filter_Filter : Filter
{
    ITemplate fieldsTemplate;
    FilterFieldContainer container;

    /// <summary>
    /// Runs at Init so the template's controls exist before view state and posted data are loaded
    /// into them; with no template set, FieldsHolder stays empty.
    /// </summary>
    protected void Page_Init()
    {
        if (fieldsTemplate != null)
        {
            container = new FilterFieldContainer();
            fieldsTemplate.InstantiateIn(container);
            FieldsHolder.Controls.Add(container);
        }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            bool hasFilters = false;
            foreach (KeyValuePair<string, IFilterControl> keyAndValue in FilterControls)
            {
                // Once one control is non-empty, the short-circuit skips the remaining IsEmpty
                // checks; an empty FilterControls leaves the panel collapsed.
                hasFilters = hasFilters || !keyAndValue.Value.IsEmpty;
            }
            FilterColapsed = !hasFilters;
        }
    }

    protected void imgFilter_Click(object sender, ImageClickEventArgs e)
    {
        FilterColapsed = !FilterColapsed;
        updFilter.Update();
    }

    protected bool FilterColapsed
    {
        set
        {
            if (value)
            {
                imgFilter.ImageUrl = "~/Images/plus.png";
                filterRow.Style[HtmlTextWriterStyle.Display] = "none";
            }
            else
            {
                imgFilter.ImageUrl = "~/Images/minus.png";
                filterRow.Style[HtmlTextWriterStyle.Display] = "";
            }
            ViewState["FilterColapsed"] = value;
        }
        get
        {
            // Defaults to expanded when the setter has not stored a value yet.
            if (ViewState["FilterColapsed"] == null)
                ViewState["FilterColapsed"] = false;
            return (bool)ViewState["FilterColapsed"];
        }
    }

    [TemplateContainer(typeof(FilterFieldContainer))]
    [PersistenceMode(PersistenceMode.InnerProperty)]
    public ITemplate FieldsTemplate
    {
        get { return fieldsTemplate; }
        set { fieldsTemplate = value; }
    }

    public class FilterFieldContainer : Control, INamingContainer
    {
    }
}
