-- Assertions.
set identity_insert AssertionType on
insert into AssertionType (Id, Name, Description) values
	(1, 'Operacijos', 'Tvirtinimai apie operacijų grupes ir įvykius'),
	(2, 'Likučiai', 'Tvirtinimai apie sąskaitų likučius')
set identity_insert AssertionType off
set identity_insert Assertions on
insert into Assertions (Id, Description, MtdReference, AssrTypeId) values
	(1, 'Egzistavimas', null, 2),
	(2, 'Išsamumas', null, 2),
	(3, 'Teisės ir pareigos', null, 2),
	(4, 'Įvertinimas ir paskirstymas', null, 2),
	(5, 'Tikslumas', null, 1)
set identity_insert Assertions off
go
