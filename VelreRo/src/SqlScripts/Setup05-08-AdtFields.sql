-- Audit fields and their documents.
set identity_insert AdtFields on
insert into AdtFields (Id, No, Description, GntDescription, AdtPrgDocumentId, AdtRslGnrDocumentId, AdtPrgSmrDocumentId, AcnTrnDocumentId,
	AcnAnlDtDocumentId, AcnSlcClcDocumentId, RslSummary) values
	(1, 1, 'Ilgalaikis turtas', 'Ilgalaikio turto', 24, 25, 26, 27, 28, 29, 1),
	(2, 2, 'Pinigai', 'Pinigų', 30, 31, 40, 32, null, null, 0)
set identity_insert AdtFields off
go
