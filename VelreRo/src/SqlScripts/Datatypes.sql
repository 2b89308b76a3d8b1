-- User-defined data types of an audit file.
create type dtId from int null
go
create type dtUserId from nvarchar (10) null
go
create type dtFrsUsrName from nvarchar (50) null
go
create type dtLstUsrName from nvarchar (50) null
go
create type dtRole from int null
go
create type dtBoolean from bit null
go
create type dtVersion from varchar (10) null
go
create type dtDescription from nvarchar (300) null
go
create type dtLngDescription from nvarchar (4000) null
go
create type dtTableId from nvarchar (100) null
go
create type dtColumnId from nvarchar (100) null
go
create type dtLgValue from nvarchar (4000) null
go
create type dtSQL from nvarchar (max) null
go
create type dtPercent from numeric (12, 4) null
go
create type dtSum from numeric (14, 2) null
go
