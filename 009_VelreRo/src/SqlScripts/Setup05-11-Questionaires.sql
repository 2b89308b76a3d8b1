-- Questionnaires of the questionnaire documents.
set identity_insert Questionaries on
insert into Questionaries (Id, ParentId, DocumentId, No, Question, [Group], MtdReference, Answer, Memorandum, Estimation, RskIsFctEstimated, RskIsSpread, RskProbability, RskInfluence) values
	(1, null, 4, 1, 'Sutarties sąlygos', 1, null, null, null, null, null, null, null, null),
	(2, 1, null, 1, 'Ar pasirašyta audito sutartis?', 0, 'TAS 210', null, 1, null, null, null, null, null),
	(3, 1, null, 2, 'Ar sutartyje nurodyta audito apimtis?', 0, 'TAS 210', null, 0, null, null, null, null, null),
	(4, null, 9, 1, 'Kontrolės aplinka', 1, null, null, null, null, null, null, null, null),
	(5, 4, null, 1, 'Ar vadovybė skatina sąžiningumą?', 0, 'TAS 315', null, 1, 1, 1, 0, 1, 2),
	(6, 4, null, 2, 'Ar atskirtos pareigos?', 0, 'TAS 315', null, 0, 2, 1, 1, 2, 2)
set identity_insert Questionaries off
go
