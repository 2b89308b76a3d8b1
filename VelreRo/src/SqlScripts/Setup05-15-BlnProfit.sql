-- Balance sheet and profit (loss) statement lines.
set identity_insert BlnProfit on
insert into BlnProfit (Id, ParentId, Code, No, Name, Type, CodeType, SortType, Debit, Accumulative, SgnLvlGroupId) values
	(1, null, 'A', 1, 'ILGALAIKIS TURTAS', 0, 1, 0, 1, 1, 1),
	(2, 1, 'I', 1, 'Nematerialusis turtas', 0, 0, 0, 1, 0, null),
	(3, 1, 'II', 2, 'Materialusis turtas', 0, 0, 0, 1, 0, null),
	(4, null, 'B', 2, 'TRUMPALAIKIS TURTAS', 0, 1, 0, 1, 1, 1),
	(5, 4, 'I', 1, 'Atsargos', 0, 0, 0, 1, 0, null),
	(6, 4, 'II', 2, 'Per vienus metus gautinos sumos', 0, 0, 0, 1, 0, null),
	(7, 4, 'III', 3, 'Pinigai ir pinigų ekvivalentai', 0, 0, 0, 1, 0, null),
	(8, null, 'C', 3, 'NUOSAVAS KAPITALAS', 1, 1, 0, 0, 1, 2),
	(9, 8, 'I', 1, 'Kapitalas', 1, 0, 0, 0, 0, null),
	(10, 8, 'II', 2, 'Nepaskirstytasis pelnas (nuostoliai)', 1, 0, 0, 0, 0, null),
	(11, null, 'D', 4, 'DOTACIJOS, SUBSIDIJOS', 1, 1, 0, 0, 1, 2),
	(12, null, 'E', 5, 'MOKĖTINOS SUMOS IR ĮSIPAREIGOJIMAI', 1, 1, 0, 0, 1, 2),
	(13, 12, 'I', 1, 'Po vienų metų mokėtinos sumos', 1, 0, 0, 0, 0, null),
	(14, 12, 'II', 2, 'Per vienus metus mokėtinos sumos', 1, 0, 0, 0, 0, null),
	(15, 17, 'I', 1, 'Pardavimo pajamos', 2, 1, 0, 0, 0, 3),
	(16, 17, 'II', 2, 'Pardavimo savikaina', 2, 1, 0, 1, 0, null),
	(17, 22, 'III', 3, 'BENDRASIS PELNAS (NUOSTOLIAI)', 2, 1, 1, 0, 0, null),
	(18, 22, 'IV', 4, 'Veiklos sąnaudos', 2, 1, 0, 1, 0, null),
	(19, 22, 'V', 5, 'Kitos veiklos rezultatai', 2, 1, 0, 0, 0, null),
	(20, 22, 'VI', 6, 'Finansinės ir investicinės veiklos pajamos', 2, 1, 0, 0, 0, null),
	(21, 22, 'VII', 7, 'Finansinės ir investicinės veiklos sąnaudos', 2, 1, 0, 1, 0, null),
	(22, 24, 'XI', 11, 'PELNAS (NUOSTOLIAI) PRIEŠ APMOKESTINIMĄ', 2, 1, 1, 0, 1, 4),
	(23, 24, 'XII', 12, 'Pelno mokestis', 2, 1, 0, 1, 0, null),
	(24, null, 'XIII', 13, 'GRYNASIS PELNAS (NUOSTOLIAI)', 2, 1, 1, 0, 1, null)
set identity_insert BlnProfit off
-- The programme summaries' groups: the lines the seeded audit fields' accounts fall under.
update BlnProfit set AdtPrgSmrGroup = 1 where Id in (3, 7)
go
