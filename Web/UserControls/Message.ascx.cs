/*
 * Shows a message paragraph whose CSS class and header text are chosen from Type at pre-render.
 * Setting Text makes the paragraph visible, and an empty label hides it again.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Generic;

public partial class Message : System.Web.UI.UserControl
{
    /// <summary>
    /// Error has its own header; the other three types share one header text, and they also share
    /// one CSS class below.
    /// </summary>
    private Dictionary<MessageType, string> messageHeader = new Dictionary<MessageType, string>()
    {
        { MessageType.Error, "Klaida:" },
        { MessageType.Info, "Pranešimas:" },
        { MessageType.Issue, "Pranešimas:" },
        { MessageType.Valid, "Pranešimas:" }
    };
    private Dictionary<MessageType, string> messageClass = new Dictionary<MessageType, string>()
    {
        { MessageType.Error, "errorMessage" },
        { MessageType.Info, "infoMessage" },
        { MessageType.Issue, "infoMessage" },
        { MessageType.Valid, "infoMessage" }
    };

    MessageType type;

    public MessageType Type
    {
        get
        {
            return this.type;
        }

        set
        {
            this.type = value;
        }
    }

    protected void Page_Load(object sender, EventArgs e)
    {

    }

    protected override void OnPreRender(EventArgs e)
    {
        // A Type that is not one of the four dictionary keys throws KeyNotFoundException here.
        this.MessageP.Attributes["class"] = this.messageClass[this.Type];
        this.spnHeader.InnerText = this.messageHeader[this.Type];

        // Runs after any Text assignment, so a message that is never set, or is set to an empty
        // string, renders nothing.
        if (String.IsNullOrEmpty(this.lblMessage.Text))
            this.MessageP.Visible = false;

        base.OnPreRender(e);
    }

    public string Text
    {
        set
        {
            this.MessageP.Visible = true;
            this.lblMessage.Text = value;
        }
    }
}
