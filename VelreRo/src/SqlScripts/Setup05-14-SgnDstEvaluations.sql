-- Evaluations of the risk of material misstatement.
set identity_insert SgnDstEvaluations on
insert into SgnDstEvaluations (Id, ParentId, No, [Group], Name, HdrDescription, Description, RskLvlEstimated, DocumentId, EstimationGroup, AssertionId, IsTotalEstimation) values
	(1, null, 1, 0, 'Bendras rizikos vertinimas', null, 'Reikšmingo iškraipymo rizika finansinėse ataskaitose visumoje', 1, null, null, null, 1),
	(2, null, 2, 1, 'Vidaus kontrolės sistema', null, null, 0, null, null, null, null),
	(3, 2, 1, 0, 'Kontrolės aplinka', null, null, 0, 9, 0, null, null),
	(4, 2, 2, 0, 'Informacinė sistema', null, null, 0, null, 1, null, null),
	(5, null, 3, 1, 'Finansinių ataskaitų sritys', null, null, 0, null, null, null, null),
	(6, 5, 1, 0, 'Ilgalaikis turtas', null, null, 0, null, 2, 1, null),
	(7, 5, 2, 0, 'Pinigai', null, null, 0, null, 2, 1, null)
set identity_insert SgnDstEvaluations off
go
