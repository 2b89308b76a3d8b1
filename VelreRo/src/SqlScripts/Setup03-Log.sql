-- Saving a cell's value with its change log.
create procedure spFieldControlSave
	@TableId dtTableId, @ColumnId dtColumnId, @RowId int, @Value dtLgValue, @SqlValue dtSQL, @DocCode varchar (100), @DocumentId int
as
begin
	declare @SQL dtSQL, @LogDocumentId int

	set @TableId = replace(replace(@TableId, '[', ''), ']', '')
	set @ColumnId = replace(replace(@ColumnId, '[', ''), ']', '')

	select @LogDocumentId = Id
	from vwAllDocuments
	where (DocCode = @DocCode or Id = @DocumentId) and [Group] != 1

	set @SQL = 'update [' + @TableId + '] set [' + @ColumnId + '] = ' + @SqlValue + ' where Id = ' + convert(varchar (20), @RowId) + '
		if @@rowcount <> 1
			insert into [' + @TableId + '] (Id, [' + @ColumnId + ']) values (' + convert(varchar (20), @RowId) + ', ' + @SqlValue + ')'
	execute (@SQL)

	insert into Log (DtTime, TableId, ColumnId, RowId, Action, Value, DocumentId, UserId)
	values (getdate(), @TableId, @ColumnId, @RowId, 1, @Value, @LogDocumentId, suser_sname())
end
go
create procedure spFieldControlTextUpd
	@TableId dtTableId, @ColumnId dtColumnId, @RowId int, @Value dtLgValue, @DocCode varchar (100), @DocumentId int
as
begin
	begin try
		declare @SqlValue dtSQL
		set @SqlValue = case when @Value is null then 'null' else 'N''' + replace(@Value, '''', '''''') + '''' end
		execute spFieldControlSave @TableId, @ColumnId, @RowId, @Value, @SqlValue, @DocCode, @DocumentId
	end try
	begin catch
		execute spErrorHandler
	end catch
end
go
create procedure spFieldControlNumericUpd
	@TableId dtTableId, @ColumnId dtColumnId, @RowId int, @Value dtLgValue, @DocCode varchar (100), @DocumentId int
as
begin
	begin try
		declare @SqlValue dtSQL
		set @SqlValue = case when @Value is null then 'null' else convert(varchar (100), convert(numeric (28, 8), @Value)) end
		execute spFieldControlSave @TableId, @ColumnId, @RowId, @Value, @SqlValue, @DocCode, @DocumentId
	end try
	begin catch
		execute spErrorHandler
	end catch
end
go
