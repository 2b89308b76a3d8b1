-- Change log, comments and lookup tables of an audit file.
create table Log
(
	DtTime datetime not null,
	TableId dtTableId not null,
	ColumnId dtColumnId not null,
	RowId int not null,
	Action int not null,
	Value dtLgValue null,
	DocumentId int null,
	UserId dtUserId null
)
go
create table Comments
(
	DtTime datetime not null,
	TableId nvarchar (100) not null,
	ColumnId nvarchar (100) not null,
	RowId int not null,
	Comment nvarchar (500) not null,
	DocumentId int null,
	UserId nvarchar (10) not null,
	constraint PK_Comments primary key (DtTime, TableId, ColumnId, RowId)
)
go
create table Months
(
	No int not null constraint PK_Months primary key,
	Description nvarchar (20) not null
)
go
create table Roles
(
	Id int not null constraint PK_Roles primary key,
	Name varchar (50) not null,
	Sort int not null
)
go
create table BlnProfitCalcTree
(
	Code nvarchar (20) not null constraint PK_BlnProfitCalcTree primary key,
	ParentCode nvarchar (20) not null
)
go
create table PrsEvnConfirmationOptions
(
	Id int not null constraint PK_PrsEvnConfirmationOptions primary key,
	Name nvarchar (100) not null
)
go
insert into Months (No, Description) values (1, 'Sausis'), (2, 'Vasaris'), (3, 'Kovas'), (4, 'Balandis'), (5, 'Gegužė'), (6, 'Birželis'),
	(7, 'Liepa'), (8, 'Rugpjūtis'), (9, 'Rugsėjis'), (10, 'Spalis'), (11, 'Lapkritis'), (12, 'Gruodis')
insert into Roles (Id, Name, Sort) values (0, 'Nepriklausomas kontrolierius', 4), (1, 'Partneris', 0), (2, 'Vykdantysis auditorius', 1),
	(3, 'Vyresnysis auditoriaus padėjėjas', 2), (4, 'Jaunesnysis auditoriaus padėjėjas', 3), (5, '(su byla nebedirba)', 5)
insert into PrsEvnConfirmationOptions (Id, Name) values (1, 'Patvirtinta dokumentais'), (2, 'Patvirtinta apžiūra'), (3, 'Patvirtinta trečiųjų šalių'), (4, 'Nepatvirtinta')
insert into BlnProfitCalcTree (Code, ParentCode) values ('I', 'III'), ('II', 'III'), ('III', 'XI'), ('IV', 'XI'), ('V', 'XI'), ('VI', 'XI'), ('VII', 'XI'),
	('VIII', 'XI'), ('IX', 'XI'), ('X', 'XI'), ('XI', 'XIII'), ('XII', 'XIII')
go
