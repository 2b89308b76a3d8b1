-- Customer business information questionnaire.
set identity_insert CstBsnInfo on
insert into CstBsnInfo (Id, ParentId, No, [Group], Description, Comment, Estimation, Memorandum) values
	(1, null, 1, 1, 'Pramonės šaka ir reguliavimas', null, null, 1),
	(2, 1, 1, 0, 'Ar įmonės veiklai taikomi specialūs reikalavimai?', null, null, 1),
	(3, 1, 2, 0, 'Ar rinkoje vyksta reikšmingi pokyčiai?', null, null, 0),
	(4, null, 2, 1, 'Įmonės pobūdis', null, null, 1),
	(5, 4, 1, 0, 'Ar pasikeitė savininkai ar vadovai?', null, null, 1),
	(6, 4, 2, 0, 'Ar įmonė turi susijusių šalių?', null, null, 0)
set identity_insert CstBsnInfo off
go
