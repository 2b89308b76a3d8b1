-- Copies the data of the 12.4 audit file @currentDb@ ({0}) into the 14.0 file {1}; its users stay active.
go
set identity_insert {1}AssertionType on
insert into {1}AssertionType (Id, Name, Description)
select Id, Name, Description
from {0}AssertionType
set identity_insert {1}AssertionType off
go
insert into {1}Users (Id, FrsName, LstName, Role, IsActive)
select Id, FrsName, LstName, Role, 1
from {0}Users
go
set identity_insert {1}DocGroups on
insert into {1}DocGroups (Id, ParentId, No, Description)
select Id, ParentId, No, Description
from {0}DocGroups
set identity_insert {1}DocGroups off
go
set identity_insert {1}Documents on
insert into {1}Documents (Id, DocGroupId, No, Description, CntDescription, IsExternal, WebFrmFlName, HasRsrRmr, RsrRmrAdtConclusion, RsrRmrAdtReport, RsrRmrLtrDirection, Comment, Conclusion, Memorandum, Estimation, RiskEstimation, OvrEstimation)
select Id, DocGroupId, No, Description, CntDescription, IsExternal, WebFrmFlName, HasRsrRmr, RsrRmrAdtConclusion, RsrRmrAdtReport, RsrRmrLtrDirection, Comment, Conclusion, Memorandum, Estimation, RiskEstimation, OvrEstimation
from {0}Documents
set identity_insert {1}Documents off
go
set identity_insert {1}DocFile on
insert into {1}DocFile (Id, DocumentId, DocName, Data)
select Id, DocumentId, DocName, Data
from {0}DocFile
set identity_insert {1}DocFile off
go
set identity_insert {1}Assertions on
insert into {1}Assertions (Id, Description, MtdReference, AssrTypeId)
select Id, Description, MtdReference, AssrTypeId
from {0}Assertions
set identity_insert {1}Assertions off
go
set identity_insert {1}AdtFields on
insert into {1}AdtFields (Id, No, Description, GntDescription, AdtPrgDocumentId, AdtRslGnrDocumentId, AdtPrgSmrDocumentId, AcnTrnDocumentId, AcnAnlDtDocumentId, AcnSlcClcDocumentId, RslSummary, RslSmrDescription, RslSmrExpSelection, RslSmrExpSlcAmount, RslSmrMstAgreed, RslSmrCrcAgreed, RslSmrCrcDate, RslSmrCorrected, RslSmrCrcVrfDate)
select Id, No, Description, GntDescription, AdtPrgDocumentId, AdtRslGnrDocumentId, AdtPrgSmrDocumentId, AcnTrnDocumentId, AcnAnlDtDocumentId, AcnSlcClcDocumentId, RslSummary, RslSmrDescription, RslSmrExpSelection, RslSmrExpSlcAmount, RslSmrMstAgreed, RslSmrCrcAgreed, RslSmrCrcDate, RslSmrCorrected, RslSmrCrcVrfDate
from {0}AdtFields
set identity_insert {1}AdtFields off
go
set identity_insert {1}AdtFldAssertions on
insert into {1}AdtFldAssertions (Id, AdtFieldId, AssertionId, Conclusion)
select Id, AdtFieldId, AssertionId, Conclusion
from {0}AdtFldAssertions
set identity_insert {1}AdtFldAssertions off
go
set identity_insert {1}AdtPrgSmmTypes on
insert into {1}AdtPrgSmmTypes (Id, Description)
select Id, Description
from {0}AdtPrgSmmTypes
set identity_insert {1}AdtPrgSmmTypes off
go
set identity_insert {1}AdtPrgSummary on
insert into {1}AdtPrgSummary (Id, AdtFieldId, AdtPrgSmmTypeId, Comment)
select Id, AdtFieldId, AdtPrgSmmTypeId, Comment
from {0}AdtPrgSummary
set identity_insert {1}AdtPrgSummary off
go
set identity_insert {1}AdtProcedures on
insert into {1}AdtProcedures (Id, ParentId, No, [Group], Description, AdtFieldId, MtdReference, DocumentId, AssertionId, TrgDuration, TrgDate, ExcUserId, ExcDuration, ExcDate, VrfUserId, VrfDuration, VrfDate, Comment, Sum, Conclusion, AdtPrcStatusId)
select Id, ParentId, No, [Group], Description, AdtFieldId, MtdReference, DocumentId, AssertionId, TrgDuration, TrgDate, ExcUserId, ExcDuration, ExcDate, VrfUserId, VrfDuration, VrfDate, Comment, Sum, Conclusion, AdtPrcStatusId
from {0}AdtProcedures
set identity_insert {1}AdtProcedures off
go
set identity_insert {1}AdtConclusions on
insert into {1}AdtConclusions (Id, No, Description, Comment)
select Id, No, Description, Comment
from {0}AdtConclusions
set identity_insert {1}AdtConclusions off
go
set identity_insert {1}SgnLvlGroups on
insert into {1}SgnLvlGroups (Id, ParentId, [Group], No, Description, MinRate, MaxRate, RtIncrement, IntAmount, IntSgnLvlRate, FnlSgnLvlRate, IntPrmErrRatePrc, IntPrmMinErrRatePrc, FnlPrmErrRatePrc, FnlPrmMinErrRatePrc)
select Id, ParentId, [Group], No, Description, MinRate, MaxRate, RtIncrement, IntAmount, IntSgnLvlRate, FnlSgnLvlRate, IntPrmErrRatePrc, IntPrmMinErrRatePrc, FnlPrmErrRatePrc, FnlPrmMinErrRatePrc
from {0}SgnLvlGroups
set identity_insert {1}SgnLvlGroups off
go
set identity_insert {1}BlnProfit on
insert into {1}BlnProfit (Id, ParentId, Code, No, Name, Type, CodeType, SortType, Debit, Accumulative, ClnBlnBfrAdtSum, LstYrFnnDtSum, AdtYrPrognosisSum, PrgComment, AdtPrgSmrGroup, AdtPrgSmrComment, SumBfr1, SumBfr2, SumBfr3, SumPrognosis, RslSmrExpSelection, RslSmrExpSlcAmount, RslSmrMstAgreed, RslSmrCrcAgreed, RslSmrCrcDate, RslSmrCorrected, RslSmrCrcVrfDate, SgnLvlGroupId, SgnLvlIntAmount)
select Id, ParentId, Code, No, Name, Type, CodeType, SortType, Debit, Accumulative, ClnBlnBfrAdtSum, LstYrFnnDtSum, AdtYrPrognosisSum, PrgComment, AdtPrgSmrGroup, AdtPrgSmrComment, SumBfr1, SumBfr2, SumBfr3, SumPrognosis, RslSmrExpSelection, RslSmrExpSlcAmount, RslSmrMstAgreed, RslSmrCrcAgreed, RslSmrCrcDate, RslSmrCorrected, RslSmrCrcVrfDate, SgnLvlGroupId, SgnLvlIntAmount
from {0}BlnProfit
set identity_insert {1}BlnProfit off
go
set identity_insert {1}SgnDstEvaluations on
insert into {1}SgnDstEvaluations (Id, ParentId, No, [Group], Name, HdrDescription, Description, RskLvlEstimated, CntComment, CntConclusion, CntRskLevel, InbComment, InbConclusion, InbRskLevel, DocumentId, EstimationGroup, AssertionId, IsTotalEstimation)
select Id, ParentId, No, [Group], Name, HdrDescription, Description, RskLvlEstimated, CntComment, CntConclusion, CntRskLevel, InbComment, InbConclusion, InbRskLevel, DocumentId, EstimationGroup, AssertionId, IsTotalEstimation
from {0}SgnDstEvaluations
set identity_insert {1}SgnDstEvaluations off
go
set identity_insert {1}SgnDstEvlItems on
insert into {1}SgnDstEvlItems (Id, ParentId, SgnDstEvaluationId, No, [Group], Description, Comment)
select Id, ParentId, SgnDstEvaluationId, No, [Group], Description, Comment
from {0}SgnDstEvlItems
set identity_insert {1}SgnDstEvlItems off
go
insert into {1}AccAnlDtTypes (Id, Description)
select Id, Description
from {0}AccAnlDtTypes
go
insert into {1}AccAnlDtGroups (Id, Description, SgnCondition)
select Id, Description, SgnCondition
from {0}AccAnlDtGroups
go
insert into {1}AccAnlDtTypeGroups (AccAnlDtGroupId, AccAnlDtTypeId)
select AccAnlDtGroupId, AccAnlDtTypeId
from {0}AccAnlDtTypeGroups
go
set identity_insert {1}Accounts on
insert into {1}Accounts (Id, ParentId, Code, No, Name, Accumulative, Debit, AccAnlDtTypeId, Crossable, SgnDstEvaluationId, AdtFieldId, BlnProfitId, IntBalance, ClnCorrectionD, ClnCorrectionC, EndBalance, TrnComment, AnlDtGnrComment, AnlDtRsnNtAdtComment, AnlDtNtAdtSum, FctChcUntCount, IndChcPositions, SlcClcComment, SlcClcConclusion)
select Id, ParentId, Code, No, Name, Accumulative, Debit, AccAnlDtTypeId, Crossable, SgnDstEvaluationId, AdtFieldId, BlnProfitId, IntBalance, ClnCorrectionD, ClnCorrectionC, EndBalance, TrnComment, AnlDtGnrComment, AnlDtRsnNtAdtComment, AnlDtNtAdtSum, FctChcUntCount, IndChcPositions, SlcClcComment, SlcClcConclusion
from {0}Accounts
set identity_insert {1}Accounts off
go
set identity_insert {1}AccMonthTrnDC on
insert into {1}AccMonthTrnDC (Id, AccountId, MonthId, Debit, Credit)
select Id, AccountId, MonthId, Debit, Credit
from {0}AccMonthTrnDC
set identity_insert {1}AccMonthTrnDC off
go
set identity_insert {1}AccAnlData on
insert into {1}AccAnlData (Id, ParentId, AccountId, Description, Notes, SumRegistered, SumByDocs, AllDcsPresent, DcsCpPresent, DcsCpArchivesNo, CrcNeeded, CrcAmount, CrcCrsAccountId, CrcSystematic, OthNotes, BgnDate, EndDate, Existence, IsLstYear, AccAnlDtGroupId)
select Id, ParentId, AccountId, Description, Notes, SumRegistered, SumByDocs, AllDcsPresent, DcsCpPresent, DcsCpArchivesNo, CrcNeeded, CrcAmount, CrcCrsAccountId, CrcSystematic, OthNotes, BgnDate, EndDate, Existence, IsLstYear, AccAnlDtGroupId
from {0}AccAnlData
set identity_insert {1}AccAnlData off
go
set identity_insert {1}Questionaries on
insert into {1}Questionaries (Id, ParentId, DocumentId, No, Question, [Group], MtdReference, Answer, Comment, Memorandum, Estimation, RskIsFctEstimated, RskAssertionId, RskIsSpread, RskProbability, RskInfluence, RelatedDocumentId)
select Id, ParentId, DocumentId, No, Question, [Group], MtdReference, Answer, Comment, Memorandum, Estimation, RskIsFctEstimated, RskAssertionId, RskIsSpread, RskProbability, RskInfluence, RelatedDocumentId
from {0}Questionaries
set identity_insert {1}Questionaries off
go
set identity_insert {1}CstBsnInfo on
insert into {1}CstBsnInfo (Id, ParentId, No, [Group], Description, Comment, Estimation, Memorandum)
select Id, ParentId, No, [Group], Description, Comment, Estimation, Memorandum
from {0}CstBsnInfo
set identity_insert {1}CstBsnInfo off
go
set identity_insert {1}IntCstData on
insert into {1}IntCstData (Id, ParentId, No, [Group], Description, Data, Memorandum)
select Id, ParentId, No, [Group], Description, Data, Memorandum
from {0}IntCstData
set identity_insert {1}IntCstData off
go
set identity_insert {1}PsbDoAdtEstimations on
insert into {1}PsbDoAdtEstimations (Id, ParentId, No, [Group], Description, Estimation, Memorandum)
select Id, ParentId, No, [Group], Description, Estimation, Memorandum
from {0}PsbDoAdtEstimations
set identity_insert {1}PsbDoAdtEstimations off
go
set identity_insert {1}CnsDtTypes on
insert into {1}CnsDtTypes (Id, Description)
select Id, Description
from {0}CnsDtTypes
set identity_insert {1}CnsDtTypes off
go
set identity_insert {1}CnsDtLines on
insert into {1}CnsDtLines (Id, Date, NoTitle, Comment, Note, CnsDtTypeId)
select Id, Date, NoTitle, Comment, Note, CnsDtTypeId
from {0}CnsDtLines
set identity_insert {1}CnsDtLines off
go
set identity_insert {1}CshAudit on
insert into {1}CshAudit (Id, Description, Date, IncAmount, ExpAmount, Notes)
select Id, Description, Date, IncAmount, ExpAmount, Notes
from {0}CshAudit
set identity_insert {1}CshAudit off
go
set identity_insert {1}CshNotes on
insert into {1}CshNotes (Id, Amount, Quantity)
select Id, Amount, Quantity
from {0}CshNotes
set identity_insert {1}CshNotes off
go
set identity_insert {1}SclScrTurnovers on
insert into {1}SclScrTurnovers (Id, MonthId, Debit, Credit)
select Id, MonthId, Debit, Credit
from {0}SclScrTurnovers
set identity_insert {1}SclScrTurnovers off
go
set identity_insert {1}WrkAdtPlan on
insert into {1}WrkAdtPlan (Id, No, WrkDescription, ExcUserId, ExcDate, DocumentId)
select Id, No, WrkDescription, ExcUserId, ExcDate, DocumentId
from {0}WrkAdtPlan
set identity_insert {1}WrkAdtPlan off
go
set identity_insert {1}Settings on
insert into {1}Settings (Id, Version, IntVersion, SrcServer, SrcUserId, SrcImpDtTime, SrcExpDtTime, AdtCmpCode, AdtCmpName, ClnCmpName, Task, Year, FileNo, Status, LicenceNo, DateOfIssue, ValidUntil, Licence, SgnLvlIntPrmErrRate, SgnLvlIntMinPrmErrRate, SgnLvlFnlPrmErrRate, SgnLvlFnlMinPrmErrRate, SlsIncBlnProfitId, SlsCstBlnProfitId, SlsExpBlnProfitId, AdmExpBlnProfitId, OthActBlnProfitId, FnsInvActBlnProfitId, SclScrPblAccountId, SclScrIntBalance, SclScrEndBalance)
select Id, case when @IsUpgrade@ = 1 then '14.0' else Version end, case when @IsUpgrade@ = 1 then '14.0' else IntVersion end, SrcServer, SrcUserId, SrcImpDtTime, SrcExpDtTime, AdtCmpCode, AdtCmpName, ClnCmpName, Task, Year, FileNo, Status, LicenceNo, DateOfIssue, ValidUntil, Licence, SgnLvlIntPrmErrRate, SgnLvlIntMinPrmErrRate, SgnLvlFnlPrmErrRate, SgnLvlFnlMinPrmErrRate, SlsIncBlnProfitId, SlsCstBlnProfitId, SlsExpBlnProfitId, AdmExpBlnProfitId, OthActBlnProfitId, FnsInvActBlnProfitId, SclScrPblAccountId, SclScrIntBalance, SclScrEndBalance
from {0}Settings
set identity_insert {1}Settings off
go
insert into {1}Log (DtTime, TableId, ColumnId, RowId, Action, Value, DocumentId, UserId)
select DtTime, TableId, ColumnId, RowId, Action, Value, DocumentId, UserId
from {0}Log
go
insert into {1}Comments (DtTime, TableId, ColumnId, RowId, Comment, DocumentId, UserId)
select DtTime, TableId, ColumnId, RowId, Comment, DocumentId, UserId
from {0}Comments
go
