-- Control questions of audit fields.
set identity_insert AdtPrgSmmTypes on
insert into AdtPrgSmmTypes (Id, Description) values
	(1, 'Ar atliktos visos suplanuotos procedūros?'),
	(2, 'Ar surinkta pakankamai tinkamų audito įrodymų?'),
	(3, 'Ar aptarti nustatyti iškraipymai su vadovybe?')
set identity_insert AdtPrgSmmTypes off
go
