/*
 * Lets the user choose theme colors and font sizes and save them. Page_Load attaches client-side
 * onblur calls to every input box. On submit, the color properties each build an rgb(...) string
 * from their three boxes, and these strings go to Themes.ChangeStyle together with the raw font
 * size texts and the site root path. The outcome is shown in themeError.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using LantaVio;

public partial class DataManagement_Themes : DtMngPage
{
    #region puslapio ir formos įvykių apdorojimai

    /// <summary>
    /// Puslapio įkrovimas
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Nustatom JavaScript atributus
        AddJavaScript();
    }
    #endregion


    #region Metodai

    /// <summary>
    /// Laukų JavaScript atributai
    /// </summary>
    protected void AddJavaScript()
    {
        // Each color group has R, G and B boxes, and all three call changeColor with the same
        // group prefix, here 'bg'.
        bgR.Attributes["onblur"] = "changeColor('bg')";
        bgG.Attributes["onblur"] = "changeColor('bg')";
        bgB.Attributes["onblur"] = "changeColor('bg')";

        dtR.Attributes["onblur"] = "changeColor('dt')";
        dtG.Attributes["onblur"] = "changeColor('dt')";
        dtB.Attributes["onblur"] = "changeColor('dt')";

        dtbR.Attributes["onblur"] = "changeColor('dtb')";
        dtbG.Attributes["onblur"] = "changeColor('dtb')";
        dtbB.Attributes["onblur"] = "changeColor('dtb')";

        fcR.Attributes["onblur"] = "changeColor('fc')";
        fcG.Attributes["onblur"] = "changeColor('fc')";
        fcB.Attributes["onblur"] = "changeColor('fc')";

        crR.Attributes["onblur"] = "changeColor('cr')";
        crG.Attributes["onblur"] = "changeColor('cr')";
        crB.Attributes["onblur"] = "changeColor('cr')";

        crfcR.Attributes["onblur"] = "changeColor('crfc')";
        crfcG.Attributes["onblur"] = "changeColor('crfc')";
        crfcB.Attributes["onblur"] = "changeColor('crfc')";

        // The font size boxes call changeFontSize instead, with their own prefix.
        glbFontSize.Attributes["onblur"] = "changeFontSize('glb')";
        hdrFontSize.Attributes["onblur"] = "changeFontSize('hdr')";
    }

    /// <summary>
    /// Pasirinktų spalvų ir šriftų išsaugojimas
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void btnSubmit_Click(object sender, EventArgs e)
    {
        try 
        {
            // The arguments are positional, so this order must match ChangeStyle's parameters: the
            // two font sizes come between DataTableBody and FieldControlColor. MapPath("~") passes
            // the site root's physical path.
            Themes.ChangeStyle(MapPath("~"), Background, DataTableHeader, DataTableBody, glbFontSize.Text, hdrFontSize.Text, FieldControlColor, CurrentEditableRow, CurrentFieldControl);
            themeError.Text = "Tam, kad įsigaliotų pakeitimai, atnaujinkite atidarytus langus.";
            // Only the success path sets Type; the catch below changes only Text.
            themeError.Type = MessageType.Valid;
        }
        catch (Exception ex) 
        {
            // Any exception from building the values or from ChangeStyle is shown as its message,
            // and the page stays open.
            themeError.Text = ex.Message;
        }
    }

    /// <summary>
    /// Fono spalva
    /// </summary>
    protected string Background
    {
        // The box texts are inserted as typed, e.g. 255, 0 and 128 give "rgb(255, 0, 128)", and an
        // empty box gives "rgb(, 0, 128)".
        get { return "rgb(" + bgR.Text + ", " + bgG.Text + ", " + bgB.Text + ")"; }
    }

    /// <summary>
    /// Duomenų lentelės antraštės spalva
    /// </summary>
    protected string DataTableHeader
    {
        // Built the same way from the dt boxes.
        get { return "rgb(" + dtR.Text + ", " + dtG.Text + ", " + dtB.Text + ")"; }
    }

    /// <summary>
    /// Laukų spalva
    /// </summary>
    protected string FieldControlColor
    {
        get { return "rgb(" + fcR.Text + ", " + fcG.Text + ", " + fcB.Text + ")"; }
    }

    /// <summary>
    /// Duomenų lentelės fono spalva
    /// </summary>
    protected string DataTableBody
    {
        // Built from the dtb boxes.
        get { return "rgb(" + dtbR.Text + ", " + dtbG.Text + ", " + dtbB.Text + ")"; }
    }

    /// <summary>
    /// Redaguojamos eilutės fono spalva
    /// </summary>
    protected string CurrentEditableRow
    {
        get { return "rgb(" + crR.Text + ", " + crG.Text + ", " + crB.Text + ")"; }
    }

    /// <summary>
    /// Redaguojamo lauko fono spalva
    /// </summary>
    protected string CurrentFieldControl
    {
        // Built from the crfc boxes, not the cr boxes used above.
        get { return "rgb(" + crfcR.Text + ", " + crfcG.Text + ", " + crfcB.Text + ")"; }
    }

    #endregion
}
