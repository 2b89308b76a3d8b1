/*
 * On the first request it reads accountId from the query string and keeps it in view state. For a
 * non-accumulative account it builds a selection calculator from the account, its significance
 * evaluation and the unit of work's repositories. It runs the calculator and binds the results as
 * a single DTO to the form, then warns when the significance percentage falls outside its limits.
 * Without a parsable id the calculation section is hidden. The page also supplies debit/credit
 * format strings and SQL text builders, and passes the expandable-page members through to the
 * master page.
 */
using Torbeto.Domain;
using Torbeto.Repository.MsSql;
using System;
using System.Collections.Generic;
using Unity;
using Torbeto.Domain.SgnDstValuation;
using LantaVio;

public partial class SlcCalculations : AddPage, Expander.IExpandablePage
{
    private IAccountRepository _accountRepository;
    /// <summary>
    /// Unity's [Dependency] attribute marks this for property injection, and Page_Load reads it
    /// through the property.
    /// </summary>
    [Dependency]
    public IAccountRepository AccountRepository
    {
        get { return _accountRepository; }
        set { _accountRepository = value; }
    }
    private ISelectionCalculatorBuilder _selectionCalculatorBuilder;
    [Dependency]
    public ISelectionCalculatorBuilder SelectionCalculatorBuilder
    {
        get { return _selectionCalculatorBuilder; }
        set { _selectionCalculatorBuilder = value; }       
    }
    protected SelectionDTO selectionDTO = new SelectionDTO();

    protected void Page_Load(object sender, EventArgs e)
    {

        if (!IsPostBack)
        {
            // -1 means no account. It stays -1 when accountId is missing or not an integer.
            SelectedAccountId = -1;
            int clnIdTemp;
            if (int.TryParse(Request.QueryString["accountId"], out clnIdTemp))
            {
                SelectedAccountId = clnIdTemp;
            }
            if (SelectedAccountId != -1)
            {
                var account = AccountRepository.Find(SelectedAccountId);

                if (!account.Accumulative)
                {
                    CellsData = new SlcCalculationCells(SelectionCalculatorBuilder);
                    selectionDTO.Id = account.Id;
                    selectionDTO.No = account.No;
                    selectionDTO.Name = account.Name;
                    selectionDTO.SlcClcComment = account.SlcClcComment;
                    selectionDTO.SlcClcConclusion = account.SlcClcConclusion;
                    SelectionCalculator selectionCalculator = null;
                    using (UnitOfWork unitOfWork = new Torbeto.Repository.MsSql.UnitOfWork())
                    {
                        var sgnDstEvaluations = new List<SgnDstEvaluationView>();
                        // Without an evaluation id the calculator gets an empty evaluation list.
                        if (account.SgnDstEvaluationId.HasValue)
                            sgnDstEvaluations = unitOfWork.SgnDstEvaluations.GetSgnDstEvaluations(new int[] { account.SgnDstEvaluationId.Value }, true);
                        selectionCalculator = SelectionCalculatorBuilder.Create(account, sgnDstEvaluations,
                                                                                unitOfWork.SgnLvlGroups,
                                                                                unitOfWork.QstQuestions, unitOfWork.QstDocuments);
                    }
                    selectionCalculator.Calculate();
                    selectionDTO.FctChcUntCount = selectionCalculator.FctChcUntCount;
                    selectionDTO.RFactor = selectionCalculator.RFactor.ToAmount("Nevertinama");
                    selectionDTO.TlrMistake = selectionCalculator.TlrMistake;
                    selectionDTO.Totality = selectionCalculator.Totality;
                    selectionDTO.IndChcPositions = account.IndChcPositions;
                    // The selection size is rounded to zero decimals with RndAmount(0) and cast to
                    // a nullable int before it is formatted.
                    selectionDTO.SelectionSize = ((int?)selectionCalculator.SelectionSize.RndAmount(0)).ToNumber("-");
                    selectionDTO.FctChcUntCount = selectionCalculator.FctChcUntCount;
                    // The form is data-bound, so the single DTO is wrapped in a one-element list.
                    frmSlcCalculations.DataSource = new List<SelectionDTO>() { selectionDTO };
                    frmSlcCalculations.DataBind();
                    // Either limit flag alone is enough to show the warning.
                    if (selectionCalculator.SgnPrcExceededMax || selectionCalculator.SgnPrcExceededMin)
                    {
                        ErrMsg.Text =
                            "Gautas reikšmingumo procentas mažesnis už nustatytą žemutinę ribą (didesnis\r\n                                nei nustatyta viršutinė riba) – ar tai tinkama.";
                    }
                }
            }
            else
            {
                divSlcCalculations.Visible = false;
            }
        }
    }

    /// <summary>
    /// Kept in view state so the id survives postbacks. It reads -1 until it has been set.
    /// </summary>
    protected int SelectedAccountId
    {
        get
        {
            if (ViewState["SelectedAccountId"] != null)
                return (int)ViewState["SelectedAccountId"];
            else
                return -1;
        }
        set { ViewState["SelectedAccountId"] = value; }
    }

    /// <summary>
    /// True only for an id other than -1 or 0 whose Accumulative column parses as true. A missing
    /// row or an unparsable value is swallowed by the empty catch and gives false.
    /// </summary>
    protected bool SelectedAccountIdGroup
    {
        get
        {
            bool result = false;
            if (SelectedAccountId != -1 && SelectedAccountId != 0)
            {
                try

                {
                    var dt = DbServer.Main.GetDataTable(SQLIsAcnAccumulative(SelectedAccountId));
                    result = bool.Parse(dt.Rows[0]["Accumulative"].ToString());
                }
                catch { }
            }
            return result;
        }
    }
     

    /// <summary>
    /// Three-section format: positive;negative;zero. When the flag is true, 1234.5 shows as
    /// "1,234.50", negatives show a blank and zero shows "0.00". When it is false, negatives and
    /// zero both show blank.
    /// </summary>
    public string DebitFormat(object debit)
    {
        return bool.Parse(debit.ToString()) ? "{0:#,##0.00; ;#,##0.00}" : "{0:#,##0.00; ; }";
    }
    /// <summary>
    /// With a negative section, .NET drops the minus sign, so -250 shows as "250.00". When the flag
    /// is true, positive and zero values are blank. When it is false, positives are blank and zero
    /// shows "0.00".
    /// </summary>
    public string CreditFormat(object debit)
    {
        return bool.Parse(debit.ToString()) ? "{0: ;#,##0.00; }" : "{0: ;#,##0.00;#,##0.00}";
    }

    private string SQLSlcCalculations(int accountId)
    {
        return string.Format(
            @"
                    declare @Sum dtSum, @PrmMistake dtPercent

					select @PrmMistake = SgnLvlFnlPrmErrRate
					from settings

					;with YearTurnover (SumDebit, SumCredit) as
					(
						select isnull(sum(isnull(Debit, 0)), 0), isnull(sum(isnull(Credit, 0)), 0)
						from accMonthTrnDC
						where AccountId = {0}
					),
					ThisAccountCorrections (CrcAmount) as
					(
						select sum(isnull(CrcAmount, 0))
						from AccAnlData
						where AccountId = {0}
					),
					OtherAccountCorrections (CrcAmount) as
					(
						select -sum(isnull(CrcAmount, 0))
						from AccAnlData
						where CrcCrsAccountId = {0}
					),
					Turnovers ( Id, DfrAftCorrections ) as
					(
						select T1.Id, isnull(T1.IntBalance, 0) + T2.SumDebit + T2.SumCredit + isnull(T1.ClnCorrectionD, 0) + isnull(T1.ClnCorrectionC, 0) + isnull(T3.CrcAmount, 0) + isnull(T4.CrcAmount, 0) - isnull(T1.EndBalance, 0) -- Skirtumas
						from Accounts T1 
							cross join YearTurnover T2 
							cross join ThisAccountCorrections T3
							cross join OtherAccountCorrections T4
						where T1.Id = {0}
					)
					select @Sum = sum(T2.DfrAftCorrections)
					from Accounts T1
						join Turnovers T2 on T1.Id = T2.Id

					;with SgnDstEvaluationsTree(Id, ParentId, EnvRskRFactor) as
					(
						select Id, ParentId, isnull(CntRskLevel * InbRskRFactor, 0)
						from SgnDstEvaluations
						where ParentId is null
							and [Group] = 1

						union all

						select T1.Id, T1.ParentId, isnull(T1.CntRskLevel * T1.InbRskRFactor, 0)
						from SgnDstEvaluations T1
							join SgnDstEvaluationsTree T2 on T1.ParentId = T2.Id
					)
					select T1.Id, T1.No + ' - ' + T1.Name as Name, T2.EnvRskRFactor RFactor, @PrmMistake TlrMistake, @Sum Totality, T1.FctChcUntCount,
						T1.SlcClcComment, T1.SlcClcConclusion, 
						case
							when T2.EnvRskRFactor = 0 or @PrmMistake = 0 or @Sum = 0 then convert(numeric(12, 2), 0)
							else convert(numeric(12, 2), T2.EnvRskRFactor/(@PrmMistake/@Sum)) 
						end SlcSize
					from Accounts T1
						join SgnDstEvaluationsTree T2 on T1.SgnDstEvaluationId = T2.Id
					where T1.Id = {0}
                ",
            accountId
            );
    }

    private string SQLIsAcnAccumulative(int id)
    {
        return string.Format(
            @"
                    select Accumulative
                    from Accounts
                    where Id = {0}
                ",
            id
            );
    }

    #region Конфигурация страницы.

    /// <summary>
    /// All four members cast the master page to IExpandablePage, so the cast throws if the master
    /// does not implement it.
    /// </summary>
    public Expander.Tree ExpandedNodes { get { return ((Expander.IExpandablePage)this.Master).ExpandedNodes; } }

    public System.Web.UI.WebControls.Repeater MainRepeater { get { return ((Expander.IExpandablePage)this.Master).MainRepeater; } }

    public System.Web.UI.WebControls.SqlDataSource MainDataSource { get { return ((Expander.IExpandablePage)this.Master).MainDataSource; } }

    public string SqlMain()
    {
        return ((Expander.IExpandablePage)this.Master).SqlMain();
    }
    #endregion

    #region Классы.
    /// <summary>
    /// RFactor and SelectionSize are stored as already-formatted strings, while the other values
    /// stay numeric.
    /// </summary>
    protected class SelectionDTO
    {
        public int Id;
        public string No;
        public string Name;
        public string RFactor;
        public decimal TlrMistake;
        public decimal Totality;
        public decimal IndChcPositions;
        public string SelectionSize;
        public int FctChcUntCount;
        public string SlcClcComment;
        public string SlcClcConclusion;
    }
    #endregion

}
