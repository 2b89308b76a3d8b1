-- Chart of accounts and the kinds of analytical data.
insert into AccAnlDtTypes (Id, Description) values
	(1, 'Ilgalaikis turtas'),
	(2, 'Gautinos sumos'),
	(3, 'Mokėtinos sumos')
insert into AccAnlDtGroups (Id, Description, SgnCondition) values
	(1, 'Inventorizacijos duomenys', 0),
	(2, 'Patvirtinimai', 1),
	(3, 'Praėjusių metų duomenys', 0)
insert into AccAnlDtTypeGroups (AccAnlDtGroupId, AccAnlDtTypeId) values (1, 1), (3, 1), (2, 2), (3, 2), (2, 3), (3, 3)
set identity_insert Accounts on
insert into Accounts (Id, ParentId, Code, No, Name, Accumulative, Debit, AccAnlDtTypeId, Crossable, SgnDstEvaluationId, AdtFieldId, BlnProfitId) values
	(1, null, '1', '1', 'Ilgalaikis turtas', 1, 1, null, null, null, null, null),
	(2, 1, '2', '12', 'Materialusis turtas', 0, 1, 1, 0, 6, 1, 3),
	(3, null, '2', '2', 'Trumpalaikis turtas', 1, 1, null, null, null, null, null),
	(4, 3, '71', '271', 'Pinigai banke', 0, 1, null, 0, 7, 2, 7),
	(5, 3, '72', '272', 'Kasa', 0, 1, null, 0, 7, 2, 7),
	(6, null, '3', '3', 'Nuosavas kapitalas', 1, 0, null, null, null, null, null),
	(7, 6, '1', '31', 'Įstatinis kapitalas', 0, 0, null, 0, null, null, 9),
	(8, null, '4', '4', 'Įsipareigojimai', 1, 0, null, null, null, null, null),
	(9, 8, '48', '448', 'Su darbo santykiais susiję įsipareigojimai', 0, 0, 3, 0, null, null, 14),
	(10, null, '5', '5', 'Pajamos', 1, 0, null, null, null, null, null),
	(11, 10, '0', '500', 'Pardavimo pajamos', 0, 0, null, 0, null, null, 15),
	(12, null, '6', '6', 'Sąnaudos', 1, 1, null, null, null, null, null),
	(13, 12, '0', '600', 'Parduotų prekių savikaina', 0, 1, null, 0, null, null, 16),
	(14, 12, '1', '610', 'Veiklos sąnaudos', 0, 1, null, 0, null, null, 18)
set identity_insert Accounts off
go
