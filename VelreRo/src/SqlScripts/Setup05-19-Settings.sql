-- The file's settings: one row, version 14.0, in preparation, no licence.
insert into Settings (Version, IntVersion, Status, SgnLvlIntPrmErrRate, SgnLvlIntMinPrmErrRate, SgnLvlFnlPrmErrRate, SgnLvlFnlMinPrmErrRate,
	SlsIncBlnProfitId, SlsCstBlnProfitId, SlsExpBlnProfitId, AdmExpBlnProfitId, OthActBlnProfitId, FnsInvActBlnProfitId, SclScrPblAccountId)
values ('14.0', '14.0', 0, 0.5, 0.1, 0.5, 0.1, 15, 16, 18, 18, 19, 20, 9)
set identity_insert CshNotes on
insert into CshNotes (Id, Amount, Quantity) values (1, 500, null), (2, 200, null), (3, 100, null), (4, 50, null), (5, 20, null), (6, 10, null),
	(7, 5, null), (8, 2, null), (9, 1, null), (10, 0.5, null), (11, 0.2, null), (12, 0.1, null), (13, 0.05, null), (14, 0.02, null), (15, 0.01, null)
set identity_insert CshNotes off
set identity_insert CshAudit on
insert into CshAudit (Id, Description, Date, IncAmount, ExpAmount, Notes) values
	(1, 'Likutis kasos knygoje', null, null, null, null),
	(2, 'Pajamų orderiai po paskutinio įrašo', null, null, null, null),
	(3, 'Išlaidų orderiai po paskutinio įrašo', null, null, null, null)
set identity_insert CshAudit off
insert into SclScrTurnovers (MonthId, Debit, Credit)
select No, null, null
from Months
go
