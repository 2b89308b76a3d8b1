-- Kinds of consolidated data lines.
set identity_insert CnsDtTypes on
insert into CnsDtTypes (Id, Description) values
	(1, 'Konsolidavimo duomenys'),
	(2, 'Susijusių šalių sandoriai'),
	(3, 'Poataskaitiniai įvykiai')
set identity_insert CnsDtTypes off
go
