-- Kinds of audit conclusions.
set identity_insert AdtConclusions on
insert into AdtConclusions (Id, No, Description, Comment) values
	(1, 1, 'Besąlyginė nuomonė', null),
	(2, 2, 'Sąlyginė nuomonė', null),
	(3, 3, 'Neigiama nuomonė', null),
	(4, 4, 'Atsisakymas pareikšti nuomonę', null)
set identity_insert AdtConclusions off
go
