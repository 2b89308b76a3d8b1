-- Audit procedures of the audit fields.
set identity_insert AdtProcedures on
insert into AdtProcedures (Id, ParentId, No, [Group], Description, AdtFieldId, MtdReference, DocumentId, AssertionId, TrgDuration, AdtPrcStatusId) values
	(1, null, 1, 1, 'Ilgalaikio turto procedūros', 1, null, 24, null, null, null),
	(2, 1, 1, 0, 'Patikrinti ilgalaikio turto inventorizaciją', 1, 'TAS 501', 24, 1, 2.0, null),
	(3, 1, 2, 0, 'Patikrinti nusidėvėjimo skaičiavimą', 1, 'TAS 540', 24, 4, 1.5, null),
	(4, null, 2, 1, 'Pinigų procedūros', 2, null, 30, null, null, null),
	(5, 4, 1, 0, 'Gauti banko patvirtinimus', 2, 'TAS 505', 30, 1, 1.0, null),
	(6, 4, 2, 0, 'Suskaičiuoti kasą', 2, 'TAS 501', 30, 2, 0.5, null)
set identity_insert AdtProcedures off
go
