-- Possible audit estimations questionnaire.
set identity_insert PsbDoAdtEstimations on
insert into PsbDoAdtEstimations (Id, ParentId, No, [Group], Description, Estimation, Memorandum) values
	(1, null, 1, 1, 'Sutarties sąlygos', null, 1),
	(2, 1, 1, 0, 'Ar vadovybė pateikė visą reikalingą informaciją?', null, 1),
	(3, 1, 2, 0, 'Ar nėra apribojimų audito apimčiai?', null, 0),
	(4, null, 2, 1, 'Nepriklausomumas', null, 1),
	(5, 4, 1, 0, 'Ar audito grupės nariai nepriklausomi nuo kliento?', null, 1)
set identity_insert PsbDoAdtEstimations off
go
