-- Internal customer data questionnaire.
set identity_insert IntCstData on
insert into IntCstData (Id, ParentId, No, [Group], Description, Data, Memorandum) values
	(1, null, 1, 1, 'Bendrieji duomenys', null, 1),
	(2, 1, 1, 0, 'Įmonės pavadinimas ir kodas', null, 1),
	(3, 1, 2, 0, 'Buveinės adresas', null, 0),
	(4, 1, 3, 0, 'Vadovas ir vyriausiasis buhalteris', null, 1),
	(5, null, 2, 1, 'Veikla', null, 1),
	(6, 5, 1, 0, 'Pagrindinė veikla', null, 1),
	(7, 5, 2, 0, 'Darbuotojų skaičius', null, 0)
set identity_insert IntCstData off
go
