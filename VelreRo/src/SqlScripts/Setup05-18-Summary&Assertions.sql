-- Control answers and assertion conclusions of the audit fields.
insert into AdtFldAssertions (AdtFieldId, AssertionId)
select T1.Id, T2.Id
from AdtFields T1
	cross join Assertions T2
insert into AdtPrgSummary (AdtFieldId, AdtPrgSmmTypeId, Comment)
select T1.Id, T2.Id, null
from AdtFields T1
	cross join AdtPrgSmmTypes T2
go
