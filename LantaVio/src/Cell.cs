/*
 * Server controls and session state for editable table cells whose settings are passed to client
 * scripts. A Cell on an ICellPage registers a CellAttributes object in the page's CellsContext
 * during OnInit, but only while the page reports InitComplete or PreLoad, and gets the entry's
 * index back as FldClientID. In OnPreRender the Cell copies its properties into that object and
 * writes the index onto its parent table cell as data-cell. CellsContext lives in Session under
 * the page's key and is cleared by TorbetoPage at each PreInit, so the indexes start again at 0 on
 * every request. CellEditor and CellEngine register the embedded client scripts with the page's
 * ScriptManager, and RelatedCells collects integer indexes through + operators.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI.HtmlControls;
using System;
using Torbeto.Domain;

namespace LantaVio
{
    /// <summary>
    /// Renders only its formatted Text. Everything else it carries reaches the browser through the
    /// registered CellAttributes and through the data-cell, tabIndex and class attributes it sets
    /// on its parent.
    /// </summary>
    public class Cell : WebControl
    {
        #region Fields

        /// <summary>
        /// The hosting page. OnInit casts Page to ICellPage, so a Cell placed on any other page
        /// type throws InvalidCastException there.
        /// </summary>
        private ICellPage cp;
        /// <summary>
        /// Set only when the cell registers in OnInit; OnPreRender reads FieldRefresh from it.
        /// </summary>
        private CellsContext cellContext;
        /// <summary>
        /// The registered entry in CellsContext. It stays null when OnInit ran outside InitComplete
        /// and PreLoad, and OnPreRender then skips all client setup.
        /// </summary>
        private CellAttributes atributes { get; set; }

        #endregion

        /// <summary>
        /// With these defaults an unconfigured cell renders a single space through the "{0}" format
        /// and is editable as plain text. RelatedFields starts null because the RelatedCells +
        /// operators create the object on first use.
        /// </summary>
        public Cell()
        {
            Class = string.Empty;
            Value = string.Empty;
            Text = " ";
            TableId = string.Empty;
            ColumnId = string.Empty;
            RowId = 0;
            MaxLength = 0;
            WriteNegative = false;
            FieldType = FieldControlType.Text;
            FormatExpression = "{0}";
            DataName = string.Empty;
            CallFunction = string.Empty;
            RelatedFields = null;
            Editable = true;
            RefreshAll = false;
            FldClientID = 0;
        }

        protected override void OnInit(EventArgs e)
        {
            cp = (ICellPage)this.Page;
            // Registration depends on the page stage. A cell whose Init runs while PageLifeCycle
            // holds any other value never gets an attributes entry and keeps FldClientID at 0.
            if (cp.PageLifeCycle == PageLifeCycle.InitComplete || cp.PageLifeCycle == PageLifeCycle.PreLoad)
            {
                cellContext = CellsContext.getInstance(cp.PageCellsKey, this.Page.Session);
                atributes = new CellAttributes();
                // The returned index is the dictionary count before the add, so the first
                // registered cell of a request gets 0, the next gets 1, and so on.
                FldClientID = cellContext.AddCellAttributes(atributes);
            }
            base.OnInit(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            if (atributes != null)
            {
                // The cell must sit directly inside an HtmlTableCell, or this cast throws
                // InvalidCastException.
                HtmlTableCell cell = (HtmlTableCell)this.Parent;
                // Properties are copied here rather than in OnInit, so values the page sets during
                // Load still reach the stored attributes.
                atributes.FormatExpression = FormatExpression;
                atributes.CallFunction = CallFunction;
                atributes.RowId = RowId;
                atributes.TableId = TableId;
                atributes.ColumnId = ColumnId;
                atributes.WriteNegative = WriteNegative;
                atributes.RelatedFields = RelatedFields;
                atributes.MaxLength = MaxLength;
                atributes.FilterValues = FilterValues;
                atributes.Editable = Editable;
                atributes.RefreshAll = RefreshAll;
                atributes.Text = Text;
                // This index on the parent cell links the rendered cell to its entry in
                // CellsContext.
                cell.Attributes["data-cell"] = FldClientID.ToString();
                // A refresh handler is attached only when the page has supplied an IFieldRefresh
                // and the cell names a CallFunction. CellAttributes.GetCalculatedValue invokes it
                // later.
                if (cellContext.FieldRefresh != null && !String.IsNullOrEmpty(CallFunction))
                    atributes.onCellRefresh += cellContext.FieldRefresh.CalcCellValue(atributes);
                // A tabIndex of "0" puts every registered cell in the keyboard tab order.
                cell.Attributes["tabIndex"] = "0";
                // Only editable cells pass on their type, data name and stored value. For
                // read-only cells these keep their CellAttributes defaults of 0, null and null.
                if (Editable)
                {
                    atributes.FieldType = (int)FieldType;
                    atributes.DataName = DataName;
                    atributes.Value = Value;
                }
                // c is null when the parent has no class attribute; the concatenation below then
                // yields " commentedCss".
                string c = cell.Attributes["class"];
                bool commented = false;
                // An explicit Commented value wins. Only null triggers the database count in
                // isCommented.
                if (Commented == null)
                {
                    commented = isCommented();
                }
                else if (Commented != null)
                {
                    commented = (bool)Commented;
                }
                if (commented)
                {
                    c = c + " commentedCss";
                }
                cell.Attributes["class"] = c;
            }
            base.OnPreRender(e);
        }

        /// <summary>
        /// Only Text is HTML-encoded; FormatExpression is written as-is and may carry markup. For
        /// example "&lt;b&gt;{0}&lt;/b&gt;" with Text "a&lt;b" writes
        /// "&lt;b&gt;a&amp;lt;b&lt;/b&gt;". A brace in FormatExpression that is not a valid
        /// placeholder makes string.Format throw FormatException.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write(string.Format(FormatExpression, HttpUtility.HtmlEncode(Text)));
        }

        /// <summary>
        /// Counts the Comments rows that match this cell's table, column and row. Any non-zero
        /// count means commented, and any exception gives false.
        /// </summary>
        protected bool isCommented()
        {
            try
            {
                // Ids without "[" are passed through the "[{0}]" pattern and written back into
                // TableId and ColumnId. The attributes copied earlier in OnPreRender keep the
                // previous values.
                if(TableId.IndexOf("[")<0) TableId = DomainHelpers.Args("[{0}]", TableId);
                if(ColumnId.IndexOf("[")<0) ColumnId = DomainHelpers.Args("[{0}]", ColumnId);
                string sql = DomainHelpers.Args(@"
                        select count(*)
                        from Comments
                        where TableId = {0}
                            and ColumnId = {1}
                            and RowId = {2}
                    ", TableId.ToSql(), ColumnId.ToSql(), RowId.ToSql());
                return DbServer.Main.GetDataCell(sql).ToInt() != 0;
            }
            catch
            {
                return false;
            }
        }

        #region Properties

        /// <summary>
        /// Copied unchanged into the attributes; this class never reads it.
        /// </summary>
        public object[] FilterValues { get; set; }

        /// <summary>
        /// papildoma langelio stiliaus direktyva.
        /// </summary>
        public string Class { get; set; }

        /// <summary>
        /// reiksme saugoma i baze
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// reiksme matoma puslapyje
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// ruosiamo lenteles kodas
        /// </summary>
        public string TableId { get; set; }

        /// <summary>
        /// laukelio ID
        /// </summary>
        public string ColumnId { get; set; }

        /// <summary>
        /// irasa lenteleje ar dokumente, kuriam priklauso laukelis
        /// </summary>
        public int RowId { get; set; }

        /// <summary>
        /// maksimalus galimas reiksmes ilgis laukelyje
        /// </summary>
        public int MaxLength { get; set; }

        /// <summary>
        /// reiksme laukelyje atvaizduojama simbolizuojanti neigiama skaiciu
        /// <input type="checkbox" disabled="disabled" value="true"/>
        /// </summary>
        public bool WriteNegative { get; set; }

        /// <summary>
        /// sutampa su filter kontrolio tipais
        /// </summary>
        public FieldControlType FieldType { get; set; }

        /// <summary>
        /// formatavimo metodas 
        /// </summary>
        public string FormatExpression { get; set; }

        /// <summary>
        /// jeigu redaguojamas neselektas kontrolis (tai nera FieldType.Text) tai iskvieciama ADDB.renderEditor metodas
        /// kuris turi paimti reiksmes is pasiekiamo sarasinio
        /// </summary>
        public string DataName { get; set; }

        public string CallFunction { get; set; }

        public RelatedCells RelatedFields { get; set; }

        /// <summary>
        /// Redaguojamas laukelis
        /// </summary>
        public bool Editable { get; set; }

        /// <summary>
        /// Null means OnPreRender looks the flag up in the database; true or false skips the query.
        /// </summary>
        public bool? Commented { get; set; }

        /// <summary>
        /// Perskaiciuoti ir perpiesti visa realiame laike
        /// </summary>
        public bool RefreshAll { get; set; }

        /// <summary>
        /// Index of this cell's entry in CellsContext, written into the parent's data-cell
        /// attribute. It stays 0 for a cell that never registered, which is also the first
        /// registered cell's index.
        /// </summary>
        public int FldClientID { get; set; }

        #endregion

        /// <summary>
        /// Returns instance of atributes class for jquery manipulations
        /// </summary>
        /// <returns></returns>
        public CellAttributes GetAttributes()
        {
            // Builds a new copy that is not registered anywhere. Unlike OnPreRender it copies
            // FieldType, DataName and Value even for read-only cells, and it leaves RefreshAll,
            // FldClientID and the refresh handler at their defaults.
            CellAttributes atributes = new CellAttributes();
            atributes.FormatExpression = FormatExpression;
            atributes.CallFunction = CallFunction;
            atributes.RowId = RowId;
            atributes.TableId = TableId;
            atributes.ColumnId = ColumnId;
            atributes.WriteNegative = WriteNegative;
            atributes.RelatedFields = RelatedFields;
            atributes.MaxLength = MaxLength;
            atributes.FilterValues = FilterValues;
            atributes.Editable = Editable;
            atributes.Text = Text;
            atributes.FieldType = (int)FieldType;
            atributes.DataName = DataName;
            atributes.Value = Value;
            return atributes;
        }
    }

    /// <summary>
    /// Collects cell indexes. Every + operator adds into its left operand and returns that same
    /// object, creating it only when it is null, so RelatedFields += 5 works on an unset property.
    /// </summary>
    public class RelatedCells
    {
        public List<int> indexes = new List<int>();

        public static RelatedCells operator +(RelatedCells A, string B)
        {
            if (A == null)
            {
                A = new RelatedCells();
            }
            // Example: "3#7#" splits into "3", "7" and "". The empty piece is skipped, so 3 and 7
            // are added. A non-numeric piece makes int.Parse throw FormatException, and a null B
            // throws NullReferenceException.
            string[] a = B.Split('#');
            foreach (string s in a)
            {
                if (!string.IsNullOrEmpty(s))
                {
                    A.indexes.Add(int.Parse(s));
                }
            }
            return A;
        }

        public static RelatedCells operator +(RelatedCells A, RelatedCells B)
        {
            if (A == null)
            {
                A = new RelatedCells();
            }
            // Duplicate indexes are kept, and B must not be null.
            A.indexes.AddRange(B.indexes);
            return A;
        }

        public static RelatedCells operator +(RelatedCells A, int B)
        {
            if (A == null)
            {
                A = new RelatedCells();
            }
            A.indexes.Add(B);
            return A;
        }
    }


    /// <summary>
    /// CellsContext, which is stored in Session, holds these objects in its dictionary, so they
    /// must serialize along with it.
    /// </summary>
    [Serializable]
    public class CellAttributes
    {
        #region Properties

        public object[] FilterValues { get; set; }

        /// <summary>
        /// reiksme saugoma i baze
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// reiksme matoma puslapyje
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// ruosiamo lenteles kodas
        /// </summary>
        public string TableId { get; set; }

        /// <summary>
        /// laukelio ID
        /// </summary>
        public string ColumnId { get; set; }

        /// <summary>
        /// irasa lenteleje ar dokumente, kuriam priklauso laukelis
        /// </summary>
        public int RowId { get; set; }

        /// <summary>
        /// maksimalus galimas reiksmes ilgis laukelyje
        /// </summary>
        public int MaxLength { get; set; }

        /// <summary>
        /// reiksme laukelyje vaizduojama ? jei nulis memo/ekranas 
        /// </summary>
        public bool WriteNegative { get; set; }

        /// <summary>
        /// sutampa su filter kontrolio tipais
        /// </summary>
        public int FieldType { get; set; }

        /// <summary>
        /// formatavimo metodas 
        /// </summary>
        public string FormatExpression { get; set; }

        /// <summary>
        /// jeigu redaguojamas neselektas kontrolis (tai nera FieldType.Text) tai iskvieciama ADDB.renderEditor metodas
        /// kuris turi paimti reiksmes is pasiekiamo sarasinio
        /// </summary>
        public string DataName { get; set; }

        public string CallFunction { get; set; }

        public bool RefreshAll { get; set; }

        public RelatedCells RelatedFields { get; set; }

        /// <summary>
        /// Redaguojamas laukelis
        /// </summary>
        public bool Editable { get; set; }

        public bool? Commented { get; set; }

        public int FldClientID { get; set; }

        public bool IsFieldUpdated { get; set; }

        public bool IsFirstCall { get; set; }

        #endregion

        /// <summary>
        /// Runs the refresh handlers attached by Cell.OnPreRender. With several subscribers the
        /// last one's result is returned, and with none the result is null.
        /// </summary>
        public string GetCalculatedValue()
        {
            if (onCellRefresh != null)
            {
                return onCellRefresh(this);
            }
            else return null;
        }

        public event CalcCellValue onCellRefresh;

        /// <summary>
        /// Returns a copy that holds only the data and display fields. FilterValues, CallFunction,
        /// RelatedFields, RefreshAll, Commented, FldClientID, the two flags and the event
        /// subscribers are left out.
        /// </summary>
        public CellAttributes getWebClientAtributes()
        {
            return new CellAttributes()
            {
                //Data
                Value = Value,
                Text = Text,
                RowId = RowId,
                TableId = TableId,
                ColumnId = ColumnId,
                MaxLength = MaxLength,
                WriteNegative = WriteNegative,
                FieldType = FieldType,  
                //UI behaviur property
                FormatExpression = FormatExpression,
                DataName = DataName,
                Editable = Editable
            };
        }
    }
    /// <summary>
    /// Adds the embedded script LantaVio.Cell.CellEditor.js to the page's ScriptManager during Load
    /// and renders no markup of its own.
    /// </summary>
    public class CellEditor : System.Web.UI.Control
    {
        private const
        string _type = "ADDB.CellEditor";
        private const
        string _script = "LantaVio.Cell.CellEditor.js";
        private const
        string _assemblyName = "LantaVio";
   
        protected override void OnLoad(EventArgs e)
        {
            if (!DesignMode)
            {
                // A missing ScriptManager is an error, not a reason to skip, so one must already
                // be in the page, as TorbetoPage.addControls inserts it.
                ScriptManager sManager = ScriptManager.GetCurrent(Page);
                if (sManager == null)
                    throw new HttpException("A ScriptManager control must exist on the current page.");
                sManager.Scripts.Add(
                new ScriptReference(_script, "LantaVio")
                );
            }

            base.OnLoad(e);
        }
    }
    /// <summary>
    /// Script control whose client counterpart is an ADDB.CellEngine component bound to this
    /// control's ClientID, loaded from the embedded LantaVio.Cell.CellEngine.js.
    /// </summary>
    public class CellEngine : System.Web.UI.Control, System.Web.UI.IScriptControl
    {
        private string _type = "ADDB.CellEngine";
        private string _script = "LantaVio.Cell.CellEngine.js";
        private const
        string _assemblyName = "LantaVio";

        public IEnumerable<ScriptDescriptor> GetScriptDescriptors()
        {
            ScriptControlDescriptor descriptor
            = new ScriptControlDescriptor(_type, this.ClientID);

            return new ScriptDescriptor[] { descriptor };
        }

        public IEnumerable<ScriptReference> GetScriptReferences()
        {
            ScriptReference reference
            = new ScriptReference(_script, "LantaVio");
            return new ScriptReference[] { reference };
        }

        protected override void OnPreRender(EventArgs e)
        {
            if (!DesignMode)
            {
                ScriptManager sManager = ScriptManager.GetCurrent(this.Page);
                if (sManager == null)
                    throw new HttpException(
                    "A ScriptManager control must exist on the current page.");
                // ScriptManager expects RegisterScriptControl during PreRender and
                // RegisterScriptDescriptors during Render. The component is emitted only when both
                // calls happen.
                sManager.RegisterScriptControl<CellEngine>(this);
            }

            base.OnPreRender(e);
        }

        /// <summary>
        /// Writes no markup; it only hands the descriptors to ScriptManager.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            if (!DesignMode)
            {
                ScriptManager sManager = ScriptManager.GetCurrent(this.Page);
                if (sManager == null)
                    throw new HttpException(
                    "A ScriptManager control must exist on the current page.");
                sManager.RegisterScriptDescriptors(this);
            }
        }
    }
    /// <summary>
    /// Per-session, per-page store of the registered CellAttributes and of the page's
    /// IFieldRefresh.
    /// </summary>
    [Serializable]
    public class CellsContext
    {
        private CellsContext() { }

        /// <summary>
        /// Creates the context the first time a key is used and stores it in Session, so later
        /// calls with the same key and session return that same object. An entry of another type
        /// under the key is replaced.
        /// </summary>
        public static CellsContext getInstance(string pageKey, System.Web.SessionState.HttpSessionState session)
        {
            CellsContext cellContext = session[pageKey] as CellsContext;
            if (cellContext == null)
            {
                cellContext = new CellsContext();
                session[pageKey] = cellContext;
            }
            return cellContext;
        }

        private Dictionary<int, CellAttributes> CellAttributes = new Dictionary<int, CellAttributes>();
        
        public int AddCellAttributes(CellAttributes attributes)
        {
            // The key is the count before the add: with entries 0 and 1 present, the next one gets
            // 2. This holds as long as entries are removed only all at once through
            // ClearCellAttributes.
            CellAttributes.Add(CellAttributes.Count, attributes);
            return CellAttributes.Count - 1;
        }

        public CellAttributes GetCellAttributes(int index)
        {
            // Throws KeyNotFoundException for an index that was not registered.
            return CellAttributes[index];
        }

        public Dictionary<int,CellAttributes> CellsAttributes
        {
            get
            {
                // Returns the live dictionary, not a copy.
                return CellAttributes;
            }
        }

        public void ClearCellAttributes()
        {
            CellAttributes.Clear();
        }

        /// <summary>
        /// ClearCellAttributes does not touch this, so it stays in the session across requests
        /// until it is replaced.
        /// </summary>
        public IFieldRefresh FieldRefresh { get; set; }
    }
}
