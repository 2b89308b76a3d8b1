-- Significance level groups; ids 1 to 4 have fixed meanings.
set identity_insert SgnLvlGroups on
insert into SgnLvlGroups (Id, ParentId, [Group], No, Description, MinRate, MaxRate, RtIncrement, IntSgnLvlRate, FnlSgnLvlRate) values
	(1, null, 0, 1, 'Turtas', 1, 3, 0.25, null, null),
	(2, null, 0, 2, 'Nuosavas kapitalas', 1, 3, 0.25, null, null),
	(3, null, 0, 3, 'Pajamos', 1, 3, 0.25, null, null),
	(4, null, 0, 4, 'Pelnas prieš apmokestinimą', 1, 3, 0.25, null, null)
set identity_insert SgnLvlGroups off
go
