/*
 * Runs a password change form. On submit, the old, new and confirmation boxes are checked in turn,
 * and the first failure is shown in errMsg. If all checks pass, SQL Server's sp_password procedure
 * is executed with the old and new values. On success, the base page's Password takes the new
 * value and the three boxes are cleared. On failure, the exception message is shown instead.
 */
using System;
using System.Web.UI.WebControls;
using LantaVio;
using System.Text.RegularExpressions;
using System.Web;
using Torbeto.Domain;

public partial class Add_ChangePwd : AddPage
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Pressing Enter anywhere in the form submits through btnSubmint.
        Form.DefaultButton = btnSubmint.UniqueID;
        txtOldPassword.Focus();
        
        Label lblDocTitle = Master.FindControl("lblDocTitle") as Label;
        if (lblDocTitle != null)
            lblDocTitle.Text = "Slaptažodžio pakeitimas";
    }
    protected void btnSubmint_Click(object sender, EventArgs e)
    {
        // Matches any run of characters that are neither word characters nor one of !@#$%&*?. For
        // example, "ab c" matches the space.
        string patern = @"[^\w!@#$%&*?]+";

        //patikrina ar slaptažodžiai nesutampa
        if (txtOldPassword.Text == "")
        {
            errMsg.Text = "Nenurodytas senas slaptažodis.";
            return;
        }
        if (txtNewPassword.Text == "")
        {
            errMsg.Text = "Nenurodytas naujas slaptažodis.";
            return;
        }
        if (Regex.IsMatch(txtNewPassword.Text, patern))
        {
            // Regex.Match returns only the first offending run. For "a b;c" the message shows " "
            // and not ";".
            errMsg.Text = "Nurodyti neleidžiami slaptažodžio simboliai (" + Regex.Match(txtNewPassword.Text, patern).Value + "). Leidžiami simboliai (A-Z, a-z, 0-9, !@#$%&*)";
            return;
        }
        if (txtCnfNewPassword.Text == "")
        {
            errMsg.Text = "Nenurodytas naujo slaptažodžio pakartojimas.";
            return;
        }
        if (txtCnfNewPassword.Text != txtNewPassword.Text)
        {
            errMsg.Text = "Naujas slaptažodis ir naujo slaptažodžio patvirtinimas nesutampa.";
            return;
        }
        //pakeičia slaptažodį
        try
        {
            DbServer.Main.Execute(DomainHelpers.Arguments("exec sp_password {0}, {1}", txtOldPassword.Text.ToSql(), txtNewPassword.Text.ToSql()));
            errMsg.Type = MessageType.Info;
            errMsg.Text = "Slaptažodis pakeistas sėkmingai.";
            // Runs only after Execute returned without throwing, so a failed change leaves the
            // base page's password untouched.
            base.Password = txtNewPassword.Text;
            txtOldPassword.Text = "";
            txtNewPassword.Text = "";
            txtCnfNewPassword.Text = "";
        }
        catch (Exception ex)
        {
            errMsg.Text =  ex.Message;
        }
    }
    public override string getDocumentCode()
    {
        return "Slaptažodžio pakeitimas";
    }
}
