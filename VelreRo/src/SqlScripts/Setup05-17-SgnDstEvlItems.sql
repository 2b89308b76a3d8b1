-- Questions of the risk evaluations.
set identity_insert SgnDstEvlItems on
insert into SgnDstEvlItems (Id, ParentId, SgnDstEvaluationId, No, [Group], Description, Comment) values
	(1, null, 3, 1, 0, 'Ar vadovybė demonstruoja sąžiningumą ir etines vertybes?', null),
	(2, null, 3, 2, 0, 'Ar valdyba prižiūri vidaus kontrolę?', null),
	(3, null, 6, 1, 1, 'Ilgalaikio turto rizikos veiksniai', null),
	(4, 3, null, 1, 0, 'Ar buvo reikšmingų įsigijimų?', null)
set identity_insert SgnDstEvlItems off
go
