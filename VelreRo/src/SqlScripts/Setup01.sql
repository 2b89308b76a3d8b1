-- Tables of an audit file.
create table Users
(
	Id dtUserId not null constraint PK_Users primary key,
	FrsName dtFrsUsrName not null,
	LstName dtLstUsrName not null,
	FllName as FrsName + ' ' + LstName,
	Role dtRole not null,
	IsActive dtBoolean not null constraint DF_Users_IsActive default 1
)
go
create table Settings
(
	Id int identity (1, 1) not null constraint PK_Settings primary key,
	Version dtVersion not null,
	IntVersion varchar (10) null,
	SrcServer varchar (20) null,
	SrcUserId varchar (20) null,
	SrcImpDtTime datetime null,
	SrcExpDtTime datetime null,
	FileName as db_name(),
	AdtCmpCode varchar (200) null,
	AdtCmpName varchar (100) null,
	ClnCmpName varchar (100) null,
	Task varchar (300) null,
	Year numeric (4, 0) null,
	FileNo varchar (300) null,
	Status int not null constraint DF_Settings_Status default 0,
	LicenceNo varchar (300) null,
	DateOfIssue datetime null,
	ValidUntil datetime null,
	Licence varchar (4000) null,
	SgnLvlIntPrmErrRate numeric (5, 4) null,
	SgnLvlIntMinPrmErrRate numeric (5, 4) null,
	SgnLvlFnlPrmErrRate numeric (5, 4) null,
	SgnLvlFnlMinPrmErrRate numeric (5, 4) null,
	SlsIncBlnProfitId int null,
	SlsCstBlnProfitId int null,
	SlsExpBlnProfitId int null,
	AdmExpBlnProfitId int null,
	OthActBlnProfitId int null,
	FnsInvActBlnProfitId int null,
	SclScrPblAccountId int null,
	SclScrIntBalance numeric (12, 2) null,
	SclScrEndBalance numeric (12, 2) null
)
go
create table DocGroups
(
	Id int identity (1, 1) not null constraint PK_DocGroups primary key,
	ParentId int null,
	No int not null,
	Description nvarchar (300) not null
)
go
create table Documents
(
	Id int identity (1, 1) not null constraint PK_Documents primary key,
	DocGroupId int not null,
	No int not null,
	Description nvarchar (300) not null,
	CntDescription nvarchar (300) not null,
	IsExternal bit null,
	WebFrmFlName nvarchar (200) null,
	HasRsrRmr bit not null constraint DF_Documents_HasRsrRmr default 0,
	RsrRmrAdtConclusion nvarchar (500) null,
	RsrRmrAdtReport nvarchar (500) null,
	RsrRmrLtrDirection nvarchar (500) null,
	Comment nvarchar (500) null,
	Conclusion nvarchar (500) null,
	Memorandum bit null,
	Estimation bit null,
	RiskEstimation bit null,
	OvrEstimation bit null
)
go
create table DocFile
(
	Id int identity (1, 1) not null constraint PK_DocFile primary key,
	DocumentId int not null,
	DocName nvarchar (300) null,
	Data varbinary (max) null
)
go
create table AssertionType
(
	Id int identity (1, 1) not null constraint PK_AssertionType primary key,
	Name nvarchar (100) null,
	Description nvarchar (300) null
)
go
create table Assertions
(
	Id int identity (1, 1) not null constraint PK_Assertions primary key,
	Description nvarchar (300) not null,
	MtdReference nvarchar (1000) null,
	AssrTypeId int null
)
go
create table AdtFields
(
	Id int identity (1, 1) not null constraint PK_AdtFields primary key,
	No int not null,
	Description nvarchar (300) not null,
	GntDescription nvarchar (300) not null,
	AdtPrgDocumentId int not null,
	AdtRslGnrDocumentId int not null,
	AdtPrgSmrDocumentId int null,
	AcnTrnDocumentId int null,
	AcnAnlDtDocumentId int null,
	AcnSlcClcDocumentId int null,
	RslSummary bit not null constraint DF_AdtFields_RslSummary default 0,
	RslSmrDescription nvarchar (300) null,
	RslSmrExpSelection bit null,
	RslSmrExpSlcAmount numeric (12, 2) null,
	RslSmrMstAgreed nvarchar (300) null,
	RslSmrCrcAgreed nvarchar (300) null,
	RslSmrCrcDate datetime null,
	RslSmrCorrected nvarchar (300) null,
	RslSmrCrcVrfDate datetime null
)
go
create table AdtFldAssertions
(
	Id int identity (1, 1) not null constraint PK_AdtFldAssertions primary key,
	AdtFieldId int not null,
	AssertionId int not null,
	Conclusion nvarchar (500) null
)
go
create table AdtPrgSmmTypes
(
	Id int identity (1, 1) not null constraint PK_AdtPrgSmmTypes primary key,
	Description nvarchar (300) not null
)
go
create table AdtPrgSummary
(
	Id int identity (1, 1) not null constraint PK_AdtPrgSummary primary key,
	AdtFieldId int not null,
	AdtPrgSmmTypeId int not null,
	Comment nvarchar (500) null
)
go
create table AdtProcedures
(
	Id int identity (1, 1) not null constraint PK_AdtProcedures primary key,
	ParentId int null,
	No int not null,
	[Group] bit not null constraint DF_AdtProcedures_Group default 0,
	Description nvarchar (1000) not null,
	AdtFieldId int null,
	MtdReference nvarchar (1000) null,
	DocumentId int null,
	AssertionId int null,
	TrgDuration numeric (4, 1) null,
	TrgDate datetime null,
	ExcUserId nvarchar (10) null,
	ExcDuration numeric (4, 1) null,
	ExcDate datetime null,
	Executed as case when ExcUserId is not null and ExcDate is not null then 1 else 0 end,
	VrfUserId nvarchar (10) null,
	VrfDuration numeric (4, 1) null,
	VrfDate datetime null,
	Verified as case when VrfUserId is not null and VrfDate is not null then 1 else 0 end,
	Comment nvarchar (500) null,
	Sum numeric (12, 2) null,
	Conclusion nvarchar (500) null,
	AdtPrcStatusId int null
)
go
create table AdtConclusions
(
	Id int identity (1, 1) not null constraint PK_AdtConclusions primary key,
	No int not null,
	Description nvarchar (300) not null,
	Comment nvarchar (500) null
)
go
create table SgnLvlGroups
(
	Id int identity (1, 1) not null constraint PK_SgnLvlGroups primary key,
	ParentId int null,
	[Group] bit not null constraint DF_SgnLvlGroups_Group default 0,
	No int not null,
	Description nvarchar (300) not null,
	MinRate numeric (5, 4) null,
	MaxRate numeric (5, 4) null,
	RtIncrement numeric (5, 4) null,
	IntAmount numeric (12, 2) null,
	IntSgnLvlRate numeric (5, 4) null,
	IntSgnLvlAmount as convert(numeric (18, 6), IntAmount * IntSgnLvlRate),
	FnlSgnLvlRate numeric (5, 4) null,
	IntPrmErrRatePrc numeric (5, 4) null,
	IntPrmMinErrRatePrc numeric (5, 4) null,
	FnlPrmErrRatePrc numeric (5, 4) null,
	FnlPrmMinErrRatePrc numeric (5, 4) null
)
go
create table BlnProfit
(
	Id int identity (1, 1) not null constraint PK_BlnProfit primary key,
	ParentId int null,
	Code nvarchar (20) not null,
	No int not null,
	Name nvarchar (100) not null,
	Type int not null,
	CodeType bit not null constraint DF_BlnProfit_CodeType default 0,
	SortType bit not null constraint DF_BlnProfit_SortType default 0,
	Debit bit not null constraint DF_BlnProfit_Debit default 1,
	Accumulative bit not null constraint DF_BlnProfit_Accumulative default 0,
	ClnBlnBfrAdtSum numeric (12, 2) null,
	LstYrFnnDtSum numeric (12, 2) null,
	AdtYrPrognosisSum numeric (12, 2) null,
	PrgComment nvarchar (500) null,
	AdtPrgSmrGroup bit not null constraint DF_BlnProfit_AdtPrgSmrGroup default 0,
	AdtPrgSmrComment nvarchar (500) null,
	SumBfr1 numeric (12, 2) null,
	SumBfr2 numeric (12, 2) null,
	SumBfr3 numeric (12, 2) null,
	SumPrognosis numeric (12, 2) null,
	RslSmrExpSelection bit null,
	RslSmrExpSlcAmount numeric (12, 2) null,
	RslSmrMstAgreed nvarchar (300) null,
	RslSmrCrcAgreed nvarchar (300) null,
	RslSmrCrcDate datetime null,
	RslSmrCorrected nvarchar (300) null,
	RslSmrCrcVrfDate datetime null,
	SgnLvlGroupId int null,
	SgnLvlIntAmount numeric (12, 2) null
)
go
create table SgnDstEvaluations
(
	Id int identity (1, 1) not null constraint PK_SgnDstEvaluations primary key,
	ParentId int null,
	No int not null,
	[Group] bit not null constraint DF_SgnDstEvaluations_Group default 0,
	Name nvarchar (300) not null,
	HdrDescription nvarchar (1000) null,
	Description nvarchar (1000) null,
	RskLvlEstimated bit not null constraint DF_SgnDstEvaluations_RskLvlEstimated default 0,
	CntComment nvarchar (500) null,
	CntConclusion nvarchar (500) null,
	CntRskLevel numeric (3, 0) null,
	InbComment nvarchar (500) null,
	InbConclusion nvarchar (500) null,
	InbRskLevel numeric (3, 0) null,
	DocumentId int null,
	EstimationGroup int null,
	AssertionId int null,
	IsTotalEstimation bit null
)
go
create table SgnDstEvlItems
(
	Id int identity (1, 1) not null constraint PK_SgnDstEvlItems primary key,
	ParentId int null,
	SgnDstEvaluationId int null,
	No int not null,
	[Group] bit not null constraint DF_SgnDstEvlItems_Group default 0,
	Description nvarchar (300) not null,
	Comment nvarchar (500) null
)
go
create table AccAnlDtTypes
(
	Id int not null constraint PK_AccAnlDtTypes primary key,
	Description nvarchar (300) not null
)
go
create table AccAnlDtGroups
(
	Id int not null constraint PK_AccAnlDtGroups primary key,
	Description nvarchar (300) not null,
	SgnCondition int not null constraint DF_AccAnlDtGroups_SgnCondition default 0
)
go
create table AccAnlDtTypeGroups
(
	AccAnlDtGroupId int not null,
	AccAnlDtTypeId int not null,
	constraint PK_AccAnlDtTypeGroups primary key (AccAnlDtGroupId, AccAnlDtTypeId)
)
go
create table Accounts
(
	Id int identity (1, 1) not null constraint PK_Accounts primary key,
	ParentId int null,
	Code nvarchar (10) not null,
	No nvarchar (10) not null,
	Name nvarchar (100) not null,
	Accumulative bit not null constraint DF_Accounts_Accumulative default 0,
	Debit bit not null constraint DF_Accounts_Debit default 1,
	AccAnlDtTypeId int null,
	Crossable bit null,
	SgnDstEvaluationId int null,
	AdtFieldId int null,
	BlnProfitId int null,
	IntBalance numeric (12, 2) null,
	ClnCorrectionD numeric (12, 2) null,
	ClnCorrectionC numeric (12, 2) null,
	EndBalance numeric (12, 2) null,
	TrnComment nvarchar (500) null,
	AnlDtGnrComment nvarchar (500) null,
	AnlDtRsnNtAdtComment nvarchar (500) null,
	AnlDtNtAdtSum numeric (12, 2) null,
	FctChcUntCount int null,
	IndChcPositions numeric (12, 2) null,
	SlcClcComment nvarchar (500) null,
	SlcClcConclusion nvarchar (500) null
)
go
create table AccMonthTrnDC
(
	Id int identity (1, 1) not null constraint PK_AccMonthTrnDC primary key,
	AccountId int not null,
	MonthId int not null,
	Debit numeric (12, 2) null,
	Credit numeric (12, 2) null
)
go
create table AccAnlData
(
	Id int identity (1, 1) not null constraint PK_AccAnlData primary key,
	ParentId int null,
	AccountId int not null,
	Description nvarchar (300) null,
	Notes nvarchar (500) null,
	SumRegistered numeric (12, 2) null,
	SumByDocs numeric (12, 2) null,
	SumDiff as convert(numeric (13, 2), isnull(SumRegistered, 0) - isnull(SumByDocs, 0)),
	AllDcsPresent bit null,
	DcsCpPresent bit null,
	DcsCpArchivesNo nvarchar (1000) null,
	CrcNeeded bit null,
	CrcAmount numeric (12, 2) null,
	CrcCrsAccountId int null,
	CrcSystematic bit null,
	OthNotes nvarchar (500) null,
	BgnDate datetime null,
	EndDate datetime null,
	Existence int null,
	IsLstYear bit not null constraint DF_AccAnlData_IsLstYear default 0,
	AccAnlDtGroupId int not null
)
go
create table Questionaries
(
	Id int identity (1, 1) not null constraint PK_Questionaries primary key,
	ParentId int null,
	DocumentId int null,
	No int not null,
	Question nvarchar (300) not null,
	[Group] bit not null constraint DF_Questionaries_Group default 0,
	MtdReference nvarchar (1000) null,
	Answer nvarchar (500) null,
	Comment nvarchar (500) null,
	Memorandum bit null,
	Estimation int null,
	RskIsFctEstimated bit null,
	RskAssertionId int null,
	RskIsSpread bit null,
	RskProbability numeric (5, 2) null,
	RskInfluence numeric (5, 2) null,
	RelatedDocumentId int null
)
go
create table CstBsnInfo
(
	Id int identity (1, 1) not null constraint PK_CstBsnInfo primary key,
	ParentId int null,
	No int not null,
	[Group] bit not null constraint DF_CstBsnInfo_Group default 0,
	Description nvarchar (300) not null,
	Comment nvarchar (500) null,
	Estimation int null,
	Memorandum bit null
)
go
create table IntCstData
(
	Id int identity (1, 1) not null constraint PK_IntCstData primary key,
	ParentId int null,
	No int not null,
	[Group] bit not null constraint DF_IntCstData_Group default 0,
	Description nvarchar (300) not null,
	Data nvarchar (1000) null,
	Memorandum bit null
)
go
create table PsbDoAdtEstimations
(
	Id int identity (1, 1) not null constraint PK_PsbDoAdtEstimations primary key,
	ParentId int null,
	No int not null,
	[Group] bit not null constraint DF_PsbDoAdtEstimations_Group default 0,
	Description nvarchar (300) not null,
	Estimation nvarchar (1000) null,
	Memorandum bit null
)
go
create table CnsDtTypes
(
	Id int identity (1, 1) not null constraint PK_CnsDtTypes primary key,
	Description nvarchar (300) not null
)
go
create table CnsDtLines
(
	Id int identity (1, 1) not null constraint PK_CnsDtLines primary key,
	Date datetime null,
	NoTitle nvarchar (500) null,
	Comment nvarchar (500) null,
	Note nvarchar (500) null,
	CnsDtTypeId int null
)
go
create table CshAudit
(
	Id int identity (1, 1) not null constraint PK_CshAudit primary key,
	Description nvarchar (300) not null,
	Date datetime null,
	IncAmount numeric (12, 2) null,
	ExpAmount numeric (12, 2) null,
	Notes nvarchar (500) null
)
go
create table CshNotes
(
	Id int identity (1, 1) not null constraint PK_CshNotes primary key,
	Amount numeric (12, 2) not null,
	Quantity int null
)
go
create table SclScrTurnovers
(
	Id int identity (1, 1) not null constraint PK_SclScrTurnovers primary key,
	MonthId int not null,
	Debit numeric (12, 2) null,
	Credit numeric (12, 2) null
)
go
create table WrkAdtPlan
(
	Id int identity (1, 1) not null constraint PK_WrkAdtPlan primary key,
	No int null,
	WrkDescription nvarchar (300) null,
	ExcUserId nvarchar (10) null,
	ExcDate datetime null,
	DocumentId int null
)
go
