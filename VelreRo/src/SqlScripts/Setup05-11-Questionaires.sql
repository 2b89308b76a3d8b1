-- Questionnaires of the questionnaire documents.
set identity_insert Questionaries on
insert into Questionaries (Id, ParentId, DocumentId, No, Question, [Group], MtdReference, Answer, Memorandum, Estimation, RskIsFctEstimated, RskIsSpread, RskProbability, RskInfluence) values
	(1, null, 4, 1, 'Sutarties sąlygos', 1, null, null, null, null, null, null, null, null),
	(2, 1, null, 1, 'Ar pasirašyta audito sutartis?', 0, 'TAS 210', null, 0, null, null, null, null, null),
	(3, 1, null, 2, 'Ar sutartyje nurodyta audito apimtis?', 0, 'TAS 210', null, 0, null, null, null, null, null),
	(4, null, 9, 1, 'Kontrolės aplinka', 1, null, null, null, null, null, null, null, null),
	(5, 4, null, 1, 'Ar vadovybė skatina sąžiningumą?', 0, 'TAS 315', null, 1, 1, 1, 0, 1, 2),
	(6, 4, null, 2, 'Ar atskirtos pareigos?', 0, 'TAS 315', null, 0, 2, 1, 1, 2, 2),
	(7, null, 5, 1, 'Pramonės šaka ir reguliavimas', 1, null, null, null, null, null, null, null, null),
	(8, 7, null, 1, 'Ar įmonės veiklai taikomi specialūs reikalavimai?', 0, null, null, 1, null, null, null, null, null),
	(9, 7, null, 2, 'Ar rinkoje vyksta reikšmingi pokyčiai?', 0, null, null, 0, null, null, null, null, null),
	(10, null, 5, 2, 'Įmonės pobūdis', 1, null, null, null, null, null, null, null, null),
	(11, 10, null, 1, 'Ar pasikeitė savininkai ar vadovai?', 0, null, null, 1, null, null, null, null, null),
	(12, 10, null, 2, 'Ar įmonė turi susijusių šalių?', 0, null, null, 0, null, null, null, null, null),
	(13, null, 6, 1, 'Bendrieji duomenys', 1, null, null, null, null, null, null, null, null),
	(14, 13, null, 1, 'Įmonės pavadinimas ir kodas', 0, null, null, 1, null, null, null, null, null),
	(15, 13, null, 2, 'Buveinės adresas', 0, null, null, 0, null, null, null, null, null),
	(16, 13, null, 3, 'Vadovas ir vyriausiasis buhalteris', 0, null, null, 1, null, null, null, null, null),
	(17, null, 6, 2, 'Veikla', 1, null, null, null, null, null, null, null, null),
	(18, 17, null, 1, 'Pagrindinė veikla', 0, null, null, 1, null, null, null, null, null),
	(19, 17, null, 2, 'Darbuotojų skaičius', 0, null, null, 0, null, null, null, null, null),
	(20, null, 7, 1, 'Sutarties sąlygos', 1, null, null, null, null, null, null, null, null),
	(21, 20, null, 1, 'Ar vadovybė pateikė visą reikalingą informaciją?', 0, null, null, 1, null, null, null, null, null),
	(22, 20, null, 2, 'Ar nėra apribojimų audito apimčiai?', 0, null, null, 0, null, null, null, null, null),
	(23, null, 7, 2, 'Nepriklausomumas', 1, null, null, null, null, null, null, null, null),
	(24, 23, null, 1, 'Ar audito grupės nariai nepriklausomi nuo kliento?', 0, null, null, 1, null, null, null, null, null)
set identity_insert Questionaries off
go
