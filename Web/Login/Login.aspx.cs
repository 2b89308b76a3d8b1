/*
 * Handles sign-in to a chosen database: the page is prefilled from cookies, then the login click
 * checks the entered database, user and password, and runs a SQL check against Settings and Users.
 * On success it reads the user's role, issues the forms authentication ticket, and records how
 * many days the database has been in use. Errors from any step are shown in errorMessage.
 */
using LantaVio;
using Torbeto.Domain;
using Torbeto.Repository.MsSql;
using System;
using System.Web;
using System.Web.Security;

public partial class Login : TorbetoPage
{
	protected void Page_Load(Object sender, EventArgs e)
	{
		// A message passed in the query string, such as from an earlier failed authentication, is
		// shown before anything else.
		if (Request.QueryString["authErrMsg"] != "" && Request.QueryString["authErrMsg"] != null)
		{
			errorMessage.Text = Request.QueryString["authErrMsg"];
		}
		try
		{
			// Cookies prefill the fields only on the first request so that typed values survive
			// postbacks.
			if (!IsPostBack)
			{
				if (Request.Cookies["DBName"] != null && txtDBName.Text == "")
					txtDBName.Text = Request.Cookies["DBName"].Value;
				if (Request.Cookies["UserId"] != null && txtUserId.Text == "")
					txtUserId.Text = Request.Cookies["UserId"].Value;
			}
			// Focus goes to the first empty field in the order database, user, password.
			if (txtDBName.Text == "")
				txtDBName.Focus();
			else if (txtUserId.Text == "")
				txtUserId.Focus();
			else
				txtPassword.Focus();
			if (Request.Browser.Browser != "Chrome")
			{
				lbRcmBrowser.Visible = true;
				hpRcmBrowser.Visible = true;
			}
			if (Request.Browser.Browser == "IE" || Request.Browser.Browser == "InternetExplorer")
				errorMessage.Text = "Programa nesuderinama su Internet Explorer naršykle!";
		}
		catch (Exception exc)
		{
			errorMessage.Text = exc.Message;
		}
	}

	protected override bool NeedControls()
	{
		return false;
	}

	/// <summary>
	/// Order matters: cookies first, then the browser check, then the required fields,
	/// ValidateUser, the role lookup, the ticket, and the licence days.
	/// </summary>
	protected void txtLogin_Click(Object sender, EventArgs e)
	{
		try
		{
			HttpCookie dbNameCookie = new HttpCookie("DBName", txtDBName.Text);
			HttpCookie userIdCookie = new HttpCookie("UserId", txtUserId.Text);
			// Adding the password cookie with an empty value and an expiry in the past makes the
			// browser drop any stored password cookie.
			HttpCookie passWordCookie = new HttpCookie("Password", "");
			dbNameCookie.Expires = userIdCookie.Expires = DateTime.MaxValue;
			passWordCookie.Expires = DateTime.Now.AddDays(-1);
			passWordCookie.HttpOnly = true;
			passWordCookie.Secure = Request.IsSecureConnection;
			Response.Cookies.Add(dbNameCookie);
			Response.Cookies.Add(userIdCookie);
			Response.Cookies.Add(passWordCookie);
			if (Request.Browser.Browser == "IE" || Request.Browser.Browser == "InternetExplorer")
				throw new Exception("Programa nesuderinama su Internet Explorer naršykle!");
			DBName = txtDBName.Text.Trim();
			UserId = txtUserId.Text.Trim();
			Password = txtPassword.Text.Trim();

			if (DBName == "")
				throw new Exception("Nenurodyta byla.");
			else if (UserId == "")
				throw new Exception("Nenurodytas vartotojo vardas.");
			else if (Password == "")
				throw new Exception("Nenurodytas slaptažodis.");

			ValidateUser();
			// Runs only after ValidateUser, which raises an error when the role is null or 5.
			RoleId = DbServer.Main.GetDataCell("select Role from Users where Id = {0}".Arguments(UserId.ToSql())).ToInt().Value;

			FormsAuthentication.Authenticate("abra", "kadabra");
			FormsAuthentication.RedirectFromLoginPage("abra", false);
			ValidateLicence();

		}
		catch (Exception exc)
		{
			errorMessage.Text = exc.Message;
			Form.DefaultFocus = txtUserId.ClientID;
		}
	}

	private void ValidateUser()
	{
		// A raiserror inside the try block jumps to the catch block, which runs spErrorHandler.
		var query = @"
			begin try
				declare @SrcUserId dtUserId, @Role dtRole, @Version dtVersion, @Error dtLngDescription

				select @SrcUserId = SrcUserId, @Version = Version
				from Settings

				if @SrcUserId is not null
					if @SrcUserId <> {0}
						raiserror ('Prie OFF-LINE bylos gali prisijungti tik OFF-LINE bylos vartotojas.', 16, 1)
		
				select @Role = Role
				from Users
				where Id = {0}

				if @Role is null or @Role = 5
					raiserror ('Nurodytas vartotojas su byla nebedirba.', 16, 1)

				if @Version <> {1}
				begin
					select @Error = 'Nurodytos bylos leidimas (' + @Version + ') nesiderina su vartotojo programos leidimu (' + {1} + ').'

					raiserror (@Error, 16, 1)
				end
			end try
			begin catch
				execute spErrorHandler
			end catch
		";
		query.Arguments(UserId.ToSql(), Version.ClientVersion.ToSql()).Execute(DbServer.Main);
	}

	private void ValidateLicence()
	{
		var days = DbServer.Main.GetDataCell(@"select isnull(datediff(dy, min(DtTime), max(DtTime)), 0) Days from Log where UserId is not null").ToInt().Value;
		var dtCreated = DbServer.Main.GetDataCell(@"SELECT create_date FROM sys.databases WHERE  [name] = DB_NAME()").ToDateTime().Value;

		// Takes the larger of the logged span plus one and the database's age in days; for
		// example, a 10-day log span in a database created 3 days ago gives max(11, 3) = 11.
		HttpContext.Current.Session["LogDays"] = Math.Max(days + 1, (DateTime.Now - dtCreated).Days);

		if (!HasMenuAccess())
			Response.Redirect("~/DataManagement/AdtData.aspx");
	}

	private bool HasMenuAccess()
	{
		try
		{
			using (IUnitOfWork uow = UnitOfWork.GetInstance())
			{
				return uow.FileSettings.HasMenuAccess(true);
			}
		}
		catch
		{
			// If the access check throws, the user is sent to the same page as when access is
			// denied.
			Response.Redirect("~/DataManagement/AdtData.aspx");
		}
		return false;
	}
}
