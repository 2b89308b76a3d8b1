-- Groups of the contents page.
set identity_insert DocGroups on
insert into DocGroups (Id, ParentId, No, Description) values
	(1, null, 1, 'Audito planavimas'),
	(2, null, 2, 'Kliento veiklos supratimas'),
	(3, null, 3, 'Reikšmingumas ir rizika'),
	(4, null, 4, 'Finansinės ataskaitos'),
	(5, null, 5, 'Audito sritys'),
	(6, 5, 1, 'Ilgalaikis turtas'),
	(7, null, 7, 'Audito išvados'),
	(8, null, 8, 'Suvestinės'),
	(9, 5, 2, 'Pinigai')
set identity_insert DocGroups off
go
