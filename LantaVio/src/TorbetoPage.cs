/*
 * Base page that prepares each page for the cell controls and keeps their state in Session. During
 * PreInit it finds the form and, unless NeedControls() returns false, inserts a ScriptManager, a
 * Common control, a hidden input holding PageCellsKey, a CellEditor and a CellEngine; it then
 * clears the page's CellsContext. During Init it links the per-page style, script and service
 * files and checks the licence, and during Load it writes the __TorbetoConfig script. It records
 * the current stage in PageLifeCycle, which Cell.OnInit reads. Subclasses adjust this through the
 * Need* hooks, ServicesPrefix, NamingPrefix and getDocumentCode.
 */
using System;
using System.Configuration;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Linq;
using Torbeto.Domain;
using Torbeto.Repository.MsSql;

namespace LantaVio
{
    public abstract class TorbetoPage : System.Web.UI.Page, ICellPage
    {
        #region Page Controls

        /// <summary>
        /// Assigned only by addControls. It stays null when NeedControls() returns false, and both
        /// ScriptManager uses in addLinksToScriptAndStyle check for that.
        /// </summary>
        private ScriptManager _scriptManager;
        private Common _common;

        #endregion

        public TorbetoPage()
        {
            // Handlers on the same event run in the order they were added, so Page_PreInit runs
            // before TorbetoPage_PreInit.
            PreInit += new EventHandler(Page_PreInit);
            // Only PreInit, InitComplete and PreLoad set PageLifeCycle. Nothing sets a later
            // stage, so it reads PreLoad for the rest of the request, and cells added to the tree
            // after that point still register.
            InitComplete += new EventHandler(Page_InitComplete);
            PreLoad += new EventHandler(Page_PreLoad);
            Load += new EventHandler(TorbetoPage_Load);
            Init += new EventHandler(TorbetoPage_Init);
            PreInit += new EventHandler(TorbetoPage_PreInit);
        }

        #region Page Lifecycle

        private void Page_InitComplete(object sender, EventArgs e)
        {
            PageLifeCycle = PageLifeCycle.InitComplete;
        }

        private void Page_PreInit(object sender, EventArgs e)
        {
            PageLifeCycle = PageLifeCycle.PreInit;
        }

        private void Page_PreLoad(object sender, EventArgs e)
        {
            PageLifeCycle = PageLifeCycle.PreLoad;
        }

        protected virtual void TorbetoPage_Load(object sender, EventArgs e)
        {
            Response.Cache.SetCacheability(HttpCacheability.NoCache);
            #region script generation
            // DocumentCode is stored in view state, which this page keeps in Session.
            DocumentCode = this.getDocumentCode();
            // Literal braces are doubled for string.Format, so "{{" and "}}" become the object
            // literal's braces, and each {n} takes the n-th argument below; for example {3} gives
            // 'calendarId':'calendar'. Values go inside single quotes without escaping, so none of
            // them may contain a single quote.
            string script = "var __TorbetoConfig = {{'addCommentsDialogId':'{0}',";
            script += "'showLogDialogId':'{1}', "; script += "'showCommentsDialogId':'{2}', ";
            script += "'calendarId':'{3}', "; script += "'buttonImgUrl':'{4}', ";
            script += "'buttonOverImgUrl':'{5}', "; script += "'globalTextCssClass': '{6}', ";
            script += "'globalEditorCssClass': '{7}', ";script += "'commentedFieldCssClass': '{8}', ";
            script += "'updateServicePath': '{9}', ";script += "'updateServiceMethod': '{10}', ";
            script += "'formatServicePath': '{11}', ";script += "'formatServiceMethod': '{12}', ";
            script += "'calendarServicePath': '{13}', ";script += "'selectServicePath' : '{14}', ";
            script += "'selectMethod' : '{15}', ";script += "'namingPrefix': '{16}',";
            script += "'notesImage': '{17}',";script += "'deleteImage': '{18}'}};";
            script = string.Format(script, TorbetoConfig.addCommentsDialogId,
                                           TorbetoConfig.showLogDialogId,
                                           TorbetoConfig.showCommentsDialogId,
                                           TorbetoConfig.calendarId,
                                           ServicesPrefix() + TorbetoConfig.popupButtonImgUrl,
                                           ServicesPrefix() + TorbetoConfig.popupButtonOverImgUrl,
                                           TorbetoConfig.globalTextCssClass,
                                           TorbetoConfig.globalEditorCssClass,
                                           TorbetoConfig.commentedFieldCssClass,
                                           ServicesPrefix() + TorbetoConfig.updateServicePath,
                                           TorbetoConfig.updateServiceMethod,
                                           ServicesPrefix() + TorbetoConfig.formatServicePath,
                                           TorbetoConfig.formatServiceMethod,
                                           ServicesPrefix() + TorbetoConfig.calendarServicePath,
                                           ServicesPrefix() + TorbetoConfig.selectServicePath,
                                           TorbetoConfig.selectMethod,
                                           NamingPrefix,
                                           ServicesPrefix() + TorbetoConfig.notesImage,
                                           ServicesPrefix() + TorbetoConfig.deleteImage);
            // Registered once per page type under the key "torbetoConfigScript"; the true argument
            // makes ASP.NET add the script tags.
            ClientScript.RegisterClientScriptBlock(GetType(), "torbetoConfigScript", script, true);
            #endregion
        }

        protected void TorbetoPage_PreInit(object sender, EventArgs e)
        {
            // Only the direct children of the master page, or of the page when there is no master,
            // are searched, and the first HtmlForm found is used.
            HtmlForm form = null;
            Control c;
            if (Master != null) c = this.Master; else c = this;
            for (int i = 0; i < c.Controls.Count; i++)
                if (c.Controls[i] is HtmlForm)
                {
                    form = (HtmlForm)c.Controls[i];
                    break;
                }
            if (form == null) throw new Exception("Forma nerasta.");
            if (NeedControls())
                addControls(form);
            // Clearing here, before any cell registers, makes the FldClientID indexes start again
            // at 0 on each request. The IFieldRefresh kept in the same context is not cleared.
            CellsContext.getInstance(PageCellsKey, this.Session).ClearCellAttributes();
        }

        protected void TorbetoPage_Init(object sender, EventArgs e)
        {
            // Init runs after PreInit, so the ScriptManager from addControls already exists when
            // service references are added.
            addLinksToScriptAndStyle(this.Header);
            // The licence check applies only to authenticated users whose session does not yet
            // hold a true IsLicenceValid, on paths that contain none of the three page names.
            // FileLicenceIsValid stores its result in Session, so once it returns true, later
            // requests skip the query.
            if (System.Web.HttpContext.Current.User != null)
                if (System.Web.HttpContext.Current.User.Identity.IsAuthenticated)
                    if (!IsLicenceValid)
                        if (!Request.Url.AbsolutePath.Contains("AdtData.aspx"))
                            if (!Request.Url.AbsolutePath.Contains("Login.aspx"))
                                if(!Request.Url.AbsolutePath.Contains("LogOut.aspx"))
                                    if(!FileLicenceIsValid())
                                        Response.Redirect("~/DataManagement/AdtData.aspx");
        }

        private void addLinksToScriptAndStyle(HtmlHead header)
        {
            string pageName = Request.Url.AbsolutePath;
            // The page name is the last path segment up to its first dot: "/app/Orders.aspx" gives
            // "Orders", which selects Orders.css, Orders.js and OrdersService.asmx in the
            // configured folders. A segment with no dot makes Substring throw.
            pageName = pageName.Substring(pageName.LastIndexOf("/") + 1);
            pageName = pageName.Substring(0, pageName.IndexOf("."));

            string sUrl = ConfigurationManager.AppSettings["stylesDirUrl"] + pageName + ".css";
            string sPath = Server.MapPath(sUrl);
            string scUrl = ConfigurationManager.AppSettings["scriptsDirUrl"] + pageName + ".js";
            string scPath = Server.MapPath(scUrl);
            string svUrl = ConfigurationManager.AppSettings["servicesDirUrl"] + pageName + "Service.asmx";
            string svPath = Server.MapPath(svUrl);
            // The common script comes from the commonScriptFileName setting and is added whenever
            // the file exists, regardless of the Need* hooks.
            string comUrl = ConfigurationManager.AppSettings["scriptsDirUrl"] + ConfigurationManager.AppSettings["commonScriptFileName"];
            string comPath = Server.MapPath(comUrl);

            if (File.Exists(sPath.ToLower()) && NeedStyleLink())
            {
                HtmlLink link = new HtmlLink();
                link.Href = sUrl;
                link.Attributes.Add("rel", "stylesheet");
                link.Attributes.Add("type", "text/css");
                Header.Controls.Add(link);
            }
            if (File.Exists(scPath.ToLower()) && NeedScriptLink())
            {
                // The include is keyed by the document code from the query string. With the
                // default empty prefix, replacing "~/" turns a URL such as "~/Scripts/Orders.js"
                // into the relative "Scripts/Orders.js".
                this.Page.ClientScript.RegisterClientScriptInclude(this.getDocumentCode(), scUrl.Replace("~/", ServicesPrefix()));
            }
            if (File.Exists(comPath.ToLower()))
            {
                this.Page.ClientScript.RegisterClientScriptInclude("commonScript", comUrl.Replace("~/", ServicesPrefix()));
            }
            if (File.Exists(svPath.ToLower()) && NeedServiceLink() && ScriptManager != null)
            {
                // ScriptManager is null when NeedControls() returned false. In that case the page
                // service link is not added.
                ServiceReference sr = new ServiceReference(svUrl);
                // InlineScript makes ScriptManager write the service proxy into the page instead
                // of linking to it.
                sr.InlineScript = true;
                ScriptManager.Services.Add(sr);
            }
            
            // These six service references are added to every page that has the ScriptManager.
            if (ScriptManager != null)
            {
                ServiceReference sr2 = new ServiceReference("~/Services/CellService.asmx");
                ScriptManager.Services.Add(sr2);
                ServiceReference sr3 = new ServiceReference("~/Services/SelectService.asmx");
                ScriptManager.Services.Add(sr3);
                ServiceReference sr4 = new ServiceReference("~/Services/Update.asmx");
                ScriptManager.Services.Add(sr4);
                ServiceReference sr5 = new ServiceReference("~/Services/HeaderService.asmx");
                ScriptManager.Services.Add(sr5);
                ServiceReference sr6 = new ServiceReference("~/Services/CommonService.asmx");
                ScriptManager.Services.Add(sr6);
                ServiceReference sr7 = new ServiceReference("~/Services/CommentService.asmx");
                ScriptManager.Services.Add(sr7);
            }
        }

        /// <summary>
        /// Any exception counts as an invalid licence. Either outcome is stored in Session through
        /// IsLicenceValid.
        /// </summary>
        private bool FileLicenceIsValid()
        {
            try
            {
                using (IUnitOfWork unitOfWork = UnitOfWork.GetInstance())
                    IsLicenceValid = unitOfWork.FileSettings.HasMenuAccess(false);
            }
            catch
            {
                IsLicenceValid = false;
            }
            return IsLicenceValid;
        }

        private void addControls(HtmlForm form)
        {
            if (form == null) throw new Exception("Forma nerasta.");
            // The ScriptManager goes in at index 0 so that it comes before Common, CellEditor and
            // CellEngine, which look it up and throw when it is missing.
            _scriptManager = new ScriptManager();
            _scriptManager.ScriptMode = ScriptMode.Debug;
            _scriptManager.ID = TorbetoConfig.scriptManagerId;
            _scriptManager.EnableScriptLocalization = true;
            _scriptManager.EnableScriptGlobalization = true;
            form.Controls.AddAt(0, _scriptManager);

            _common = new Common();
            _common.ID = TorbetoConfig.CommonId;
            form.Controls.AddAt(1, _common);

            // A hidden input with id "pageName" carries PageCellsKey into the markup, placed at
            // index 2 after the ScriptManager and Common.
            HtmlGenericControl pageName = new HtmlGenericControl("input");
            pageName.Attributes.Add("id", "pageName");
            pageName.Attributes.Add("type", "hidden");
            pageName.Attributes.Add("value", this.PageCellsKey);
            form.Controls.AddAt(2, pageName);

            // CellEditor and CellEngine are appended after all existing form content.
            CellEditor cellEditor = new CellEditor();
            cellEditor.ID = TorbetoConfig.cellEditorId;
            form.Controls.Add(cellEditor);

            CellEngine cellEngine = new CellEngine();
            cellEngine.ID = TorbetoConfig.cellEngineId;
            form.Controls.Add(cellEngine);
        }

        #endregion

        /// <summary>
        /// Prefix placed before the service, image and script URLs and substituted for "~/" in
        /// script includes. It is empty unless a subclass overrides it.
        /// </summary>
        protected virtual string ServicesPrefix()
        {
            return "";
        }

        protected virtual string NamingPrefix
        {
            get
            {
                // With a master page whose ClientID is "ctl00" this gives "ctl00_", which client
                // scripts receive as namingPrefix.
                return Master == null ? "" : Master.ClientID + "_";
            }
        }

        public ScriptManager ScriptManager
        {
            get
            {
                return _scriptManager;
            }
        }

        #region Properties

        /// <summary>
        /// Pasirinkto dokumento kodas
        /// </summary>
        public string DocumentCode
        {
            get
            {
                // Kept in view state across postbacks; a missing value reads as empty.
                string key = (string)this.ViewState["documentCode"];
                return key == null ? string.Empty : key;
            }
            set
            {
                this.ViewState["documentCode"] = value;
            }
        }

        public virtual string getDocumentCode()
        {
            // Overridable. The base version reads the docCode query parameter and returns "" when
            // it is absent.
            if (Request.QueryString["docCode"] != null)
                return Request.QueryString["docCode"];
            else return "";
        }

        /// <summary>
        /// Session-backed settings: a missing entry reads as empty, or as -1 for RoleId, and each
        /// setter stores the value under its own key.
        /// </summary>
        public string ServerAddress
        {
            get
            {
                return Session["ServerAddress"] == null ? string.Empty : (string)Session["ServerAddress"];
            }
            set
            {
                Session["ServerAddress"] = value;
            }
        }

        public string DBName
        {
            get
            {
                return Session["DBName"] == null ? string.Empty : (string)Session["DBName"];
            }
            set
            {
                Session["DBName"] = value;
            }
        }

        public string UserId
        {
            get
            {
                return Session["UserId"] == null ? string.Empty : (string)Session["UserId"];
            }
            set
            {
                Session["UserId"] = value;
            }
        }

        public int RoleId
        {
            get
            {
                // Convert.ToInt32 accepts a stored int or a numeric string; anything else throws.
                return Session["RoleId"] == null ? -1 : Convert.ToInt32(Session["RoleId"]);
            }
            set
            {
                Session["RoleId"] = value;
            }
        }


        public string Password
        {
            get
            {
                return Session["Password"] == null ? string.Empty : (string)Session["Password"];
            }
            set
            {
                Session["Password"] = value;
                // Setting the password also disconnects DbServer.Main after storing the new value.
                DbServer.Main.Disconnect();
            }
        }

        public string ErrorMessage
        {
            get
            {
                return Session["ErrorMsg"] == null ? string.Empty : (string)Session["ErrorMsg"];
            }
            set
            {
                Session["ErrorMsg"] = value;
            }
        }

        public bool IsLicenceValid
        {
            get
            {
                // The stored object is cast directly, so anything other than a bool under
                // "IsLicenceValid" throws InvalidCastException. An absent entry means false.
                return Session["IsLicenceValid"] == null ? false : (bool)Session["IsLicenceValid"];
            }
            set
            {
                Session["IsLicenceValid"] = value;
            }
        }

        #endregion Properties

        /// <summary>
        /// Returning false skips addControls, which leaves ScriptManager null and so also drops the
        /// page service and the six fixed service references.
        /// </summary>
        protected virtual bool NeedControls()
        {
            return true;
        }

        protected virtual bool NeedScriptLink()
        {
            return true;
        }

        protected virtual bool NeedServiceLink()
        {
            return true;
        }

        protected virtual bool NeedStyleLink()
        {
            return true;
        }

        public void AddErrorMessage(string errorMsg)
        {
            // Messages accumulate separated by "\n", so "a" then "b" gives "a\nb". SetErrorMessage
            // replaces the message instead.
            if (ErrorMessage != "")
                ErrorMessage = ErrorMessage + "\n" + errorMsg;
            else ErrorMessage = errorMsg;
        }

        public void SetErrorMessage(string errorMsg)
        {
            ErrorMessage = errorMsg;
        }

        #region ViewState

        protected override void SavePageStateToPersistenceMedium(object viewState)
        {
            // Page state is kept in Session under ViewStateKey instead of in the page, so it is
            // lost when the session ends. Two windows on the same path in one session share one
            // slot, and the later save replaces the earlier one.
            Session[ViewStateKey] = viewState;
        }

        protected override object LoadPageStateFromPersistenceMedium()
        {
            return Session[ViewStateKey];
        }

        public string ViewStateKey
        {
            get
            {
                string dirPath = Path.Combine(Request.PhysicalApplicationPath, "PersistedViewState");
                // The key is the session ID plus the request path without its extension, with
                // slashes turned into dashes. For example session "abc" on "/x/Orders.aspx" gives
                // "abc--x-Orders.vs" under PersistedViewState. Only the string is used, as a session key.
                string vsFileName = Session.SessionID + "-" + Path.ChangeExtension(Request.Path, null).Replace("/", "-") + ".vs";
                return Path.Combine(dirPath, vsFileName);
            }
        }

        public string PageCellsKey
        {
            get
            {
                // Cell state sits in a separate session entry, keyed by the request path without
                // its extension, slashes turned into dashes, plus "_cells". The key is written into
                // the page, so it holds neither the session ID nor the server's folders.
                return Path.ChangeExtension(Request.Path, null).Replace("/", "-") + "_cells";
            }
        }

        /// <summary>
        /// Reads or replaces the IFieldRefresh in this page's CellsContext. Cell.OnPreRender
        /// attaches refresh handlers only if it is set by then.
        /// </summary>
        public IFieldRefresh CellsData
        {
            get
            {
                CellsContext cellsContext = CellsContext.getInstance(PageCellsKey, this.Session);
                return cellsContext.FieldRefresh;
            }
            set
            {
                CellsContext cellsContext = CellsContext.getInstance(PageCellsKey, this.Session);
                cellsContext.FieldRefresh = value;
            }
        }

        #endregion ViewState

        /// <summary>
        /// The current stage as recorded by the PreInit, InitComplete and PreLoad handlers;
        /// Cell.OnInit uses it to decide whether to register.
        /// </summary>
        public PageLifeCycle PageLifeCycle
        {
            get;
            set;
        }
    }
}
