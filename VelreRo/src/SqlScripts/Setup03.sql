-- Views and table functions of an audit file.
create view vwRoles
as
select Id, Name, Sort
from Roles
go
create view vwAllReportsParts
as
select 0 Type, convert(varchar (100), 'Turtas') Description
union all
select 1, 'Nuosavybė ir įsipareigojimai'
union all
select 2, 'Pelno (nuostolių) ataskaita'
go
create view vwBlnProfitCalcTree
as
select Code, ParentCode
from BlnProfitCalcTree
go
create view vwPrsEvnConfirmationOptions
as
select Id, Name
from PrsEvnConfirmationOptions
go
create view vwAllDocuments
as
with DocGroupsTree (Id, ParentId, ReqursiveNo, Sort) as
(
	select Id, ParentId, convert(varchar (max), No),
		convert(varchar (max), replicate('0', 3 - len(convert(varchar (max), No))) + convert(varchar (max), No))
	from DocGroups
	where ParentId is null

	union all

	select T1.Id, T1.ParentId, convert(varchar (max), T2.ReqursiveNo + '.' + convert(varchar (max), T1.No)),
		convert(varchar (max), T2.Sort + '.' + replicate('0', 3 - len(convert(varchar (max), T1.No))) + convert(varchar (max), T1.No))
	from DocGroups T1
		join DocGroupsTree T2 on T2.Id = T1.ParentId
)
select convert(int, null) Id, T1.Id DocGroupId, T1.ParentId DocGroupParentId, T1.ReqursiveNo DocCode, T2.Description, convert(nvarchar (300), '') CntDescription,
	0 IsExternal, convert(nvarchar (200), null) WebFrmFlName, 0 HasRsrRmr, convert(nvarchar (500), null) RsrRmrAdtConclusion,
	convert(nvarchar (500), null) RsrRmrAdtReport, convert(nvarchar (500), null) RsrRmrLtrDirection, convert(nvarchar (500), null) Comment,
	convert(nvarchar (500), null) Conclusion, T1.Sort, 1 [Group]
from DocGroupsTree T1
	join DocGroups T2 on T2.Id = T1.Id

union all

select T1.Id, T1.DocGroupId, T2.ParentId, T2.ReqursiveNo + '.' + convert(varchar (max), T1.No), T1.Description, T1.CntDescription,
	convert(int, isnull(T1.IsExternal, 0)), T1.WebFrmFlName, convert(int, T1.HasRsrRmr), T1.RsrRmrAdtConclusion,
	T1.RsrRmrAdtReport, T1.RsrRmrLtrDirection, T1.Comment,
	T1.Conclusion, T2.Sort + '.' + replicate('0', 3 - len(convert(varchar (max), T1.No))) + convert(varchar (max), T1.No), 0
from Documents T1
	join DocGroupsTree T2 on T2.Id = T1.DocGroupId
go
create view vwAvlUsrDocuments
as
select T1.Id DocumentId
from Documents T1
where suser_sname() = 'sa'
	or exists (select * from Users T2 where T2.Id = suser_sname() and T2.IsActive = 1 and T2.Role <> 5)
go
create view vwQuestionariesTree
as
with Tree (Id, ParentId, DocumentId) as
(
	select Id, ParentId, DocumentId
	from Questionaries
	where ParentId is null

	union all

	select T1.Id, T1.ParentId, T2.DocumentId
	from Questionaries T1
		join Tree T2 on T2.Id = T1.ParentId
)
select Id, ParentId, DocumentId
from Tree
go
create view vwAccountsTree
as
with Tree (Id, No, Name, FllCode, Accumulative) as
(
	select Id, No, Name, convert(varchar (30), Code), Accumulative
	from Accounts
	where ParentId is null

	union all

	select T1.Id, T1.No, T1.Name, convert(varchar (30), T2.FllCode + '.' + T1.Code), T1.Accumulative
	from Accounts T1
		join Tree T2 on T2.Id = T1.ParentId
)
select Id, No, Name, FllCode, Accumulative
from Tree
go
create view vwAllBlnProfit
as
with Tree (Id, FllCode, Sort) as
(
	select Id, convert(varchar (max), Code),
		convert(varchar (max), convert(varchar (10), Type) + '$' + convert(varchar (10), case SortType when 0 then 1000 else 1001 end + No * 10))
	from BlnProfit
	where ParentId is null

	union all

	select T1.Id, convert(varchar (max), case T1.CodeType when 0 then T2.FllCode + '.' + T1.Code else T1.Code end),
		convert(varchar (max), T2.Sort + '$' + convert(varchar (10), case T1.SortType when 0 then 1000 else 1001 end + T1.No * 10))
	from BlnProfit T1
		join Tree T2 on T2.Id = T1.ParentId
)
select T1.Id, T1.ParentId, T2.FllCode, T1.Code, T1.No, T1.Name, T1.Type, T1.CodeType, T1.SortType, T1.Debit, T1.Accumulative,
	T1.ClnBlnBfrAdtSum, T1.LstYrFnnDtSum, T1.AdtYrPrognosisSum, T1.PrgComment, T1.AdtPrgSmrGroup, T1.AdtPrgSmrComment,
	T1.SgnLvlGroupId, T1.SgnLvlIntAmount, T2.Sort
from BlnProfit T1
	join Tree T2 on T2.Id = T1.Id
go
create view vwAllAdtProcedures
as
with Tree (Id, RecursiveNumber, Sort) as
(
	select Id, convert(varchar (max), No), convert(varchar (max), replicate('0', 3 - len(convert(varchar (max), No))) + convert(varchar (max), No))
	from AdtProcedures
	where ParentId is null

	union all

	select T1.Id, convert(varchar (max), T2.RecursiveNumber + '.' + convert(varchar (max), T1.No)),
		convert(varchar (max), T2.Sort + '.' + replicate('0', 3 - len(convert(varchar (max), T1.No))) + convert(varchar (max), T1.No))
	from AdtProcedures T1
		join Tree T2 on T2.Id = T1.ParentId
)
select T1.Id, T1.ParentId, T2.RecursiveNumber, T1.No, T1.[Group], T1.Description, T1.MtdReference, T1.AdtFieldId, T1.DocumentId, T1.AssertionId,
	T1.TrgDuration, T1.TrgDate, T1.ExcUserId, T1.ExcDuration, T1.ExcDate, T1.Executed, T1.VrfUserId, T1.VrfDuration, T1.VrfDate, T1.Verified,
	T1.Comment, T1.Sum, T1.Conclusion, T1.AdtPrcStatusId, T2.Sort
from AdtProcedures T1
	join Tree T2 on T2.Id = T1.Id
go
create function SubBlnProfit (@Id int)
returns table
as
return
(
	with R (Id) as
	(
		select Id from BlnProfit where Id = @Id
		union all
		select T1.Id from BlnProfit T1 join R T2 on T1.ParentId = T2.Id
	)
	select Id from R
)
go
create function SubAccounts (@Id int)
returns table
as
return
(
	with R (Id) as
	(
		select Id from Accounts where Id = @Id
		union all
		select T1.Id from Accounts T1 join R T2 on T1.ParentId = T2.Id
	)
	select Id from R
)
go
create function SubAdtProcedures (@Id int)
returns table
as
return
(
	with R (Id) as
	(
		select Id from AdtProcedures where Id = @Id or (@Id is null and ParentId is null)
		union all
		select T1.Id from AdtProcedures T1 join R T2 on T1.ParentId = T2.Id
	)
	select Id from R
)
go
