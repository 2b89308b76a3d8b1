-- Procedures of an audit file.
create procedure spErrorHandler
as
begin
	declare @Message dtLngDescription, @Severity int, @State int

	select @Message = error_message(), @Severity = error_severity(), @State = error_state()

	if @Message is null return
	if @State < 1 set @State = 1

	raiserror ('%s', @Severity, @State, @Message)
end
go
create procedure spUserRights @Id dtUserId
as
begin
	declare @SQL dtSQL

	if not exists (select * from sys.server_principals where name = @Id)
	begin
		set @SQL = 'create login [' + @Id + '] with password = N''' + replace(@Id, '''', '''''') + ''', default_database = [master], check_expiration = off, check_policy = off'
		execute (@SQL)
	end

	if not exists (select * from sys.database_principals where name = @Id)
		set @SQL = 'create user [' + @Id + '] for login [' + @Id + ']'
	else
		set @SQL = 'alter user [' + @Id + '] with login = [' + @Id + ']'
	execute (@SQL)

	execute sp_addrolemember 'db_owner', @Id
end
go
create procedure spUserIns @Id dtUserId, @FrsName dtFrsUsrName, @LstName dtLstUsrName, @Role dtRole
as
begin
	begin try
		if isnull(@Id, '') = ''
			raiserror ('Nenurodytas vartotojo vardas.', 16, 1)
		if exists (select * from Users where Id = @Id)
			raiserror ('Toks vartotojas jau yra.', 16, 1)

		insert into Users (Id, FrsName, LstName, Role, IsActive)
		values (@Id, @FrsName, @LstName, @Role, 1)

		execute spUserRights @Id
	end try
	begin catch
		execute spErrorHandler
	end catch
end
go
create procedure spUserUpd @Id dtUserId, @FrsName dtFrsUsrName, @LstName dtLstUsrName, @Role dtRole, @IsActive dtBoolean
as
begin
	begin try
		update Users
		set FrsName = @FrsName, LstName = @LstName, Role = @Role, IsActive = @IsActive
		where Id = @Id

		if @@rowcount = 0
			raiserror ('Tokio vartotojo nėra.', 16, 1)

		execute spUserRights @Id
	end try
	begin catch
		execute spErrorHandler
	end catch
end
go
create procedure spUserDel @Id dtUserId
as
begin
	begin try
		declare @SQL dtSQL

		delete Users
		where Id = @Id

		if exists (select * from sys.database_principals where name = @Id)
		begin
			set @SQL = 'drop user [' + @Id + ']'
			execute (@SQL)
		end
	end try
	begin catch
		execute spErrorHandler
	end catch
end
go
create procedure spDocGroupsIns @ParentId int, @No int, @Description nvarchar (300)
as
begin
	insert into DocGroups (ParentId, No, Description) values (@ParentId, @No, @Description)
end
go
create procedure spDocGroupsUpd @Id int, @ParentId int, @No int, @Description nvarchar (300)
as
begin
	update DocGroups set ParentId = @ParentId, No = @No, Description = @Description where Id = @Id
end
go
create procedure spDocGroupsDel @Id int
as
begin
	if exists (select * from DocGroups where ParentId = @Id) or exists (select * from Documents where DocGroupId = @Id)
		raiserror ('Grupė turi dokumentų arba pogrupių, todėl jos panaikinti negalima.', 16, 1)
	else
		delete DocGroups where Id = @Id
end
go
create procedure spDocumentsIns @DocGroupId int, @No int, @Description nvarchar (300), @CntDescription nvarchar (300), @IsExternal bit
as
begin
	insert into Documents (DocGroupId, No, Description, CntDescription, IsExternal, HasRsrRmr)
	values (@DocGroupId, @No, @Description, @CntDescription, @IsExternal, 0)
end
go
create procedure spDocumentsUpd @Id int, @DocGroupId int, @No int, @Description nvarchar (300), @CntDescription nvarchar (300)
as
begin
	update Documents set DocGroupId = @DocGroupId, No = @No, Description = @Description, CntDescription = @CntDescription where Id = @Id
end
go
create procedure spDocumentsDel @Id int
as
begin
	delete DocFile where DocumentId = @Id
	delete Documents where Id = @Id
end
go
create procedure spQuestionariesDocIns @No int, @Description nvarchar (300), @DocGroupId int
as
begin
	declare @Id int

	insert into Documents (DocGroupId, No, Description, CntDescription, IsExternal, HasRsrRmr, Memorandum, Estimation, RiskEstimation)
	values (@DocGroupId, @No, @Description, @Description, 0, 0, 0, 0, 0)

	set @Id = scope_identity()

	update Documents set WebFrmFlName = 'Questionaries.aspx?DocumentId=' + convert(varchar (10), @Id) where Id = @Id
end
go
create procedure spQuestionariesIns @ParentId int, @DocumentId int, @No int, @Group bit, @Question nvarchar (300), @MtdReference nvarchar (1000)
as
begin
	insert into Questionaries (ParentId, DocumentId, No, [Group], Question, MtdReference)
	values (@ParentId, case when @ParentId is null then @DocumentId end, @No, @Group, @Question, @MtdReference)
end
go
create procedure spQuestionariesUpd @Id int, @ParentId int, @DocumentId int, @No int, @Group bit, @Question nvarchar (300), @MtdReference nvarchar (1000)
as
begin
	update Questionaries
	set ParentId = @ParentId, DocumentId = case when @ParentId is null then @DocumentId end, No = @No, [Group] = @Group,
		Question = @Question, MtdReference = @MtdReference
	where Id = @Id
end
go
create procedure spQuestionariesDel @Id int
as
begin
	with R (Id) as
	(
		select Id from Questionaries where Id = @Id
		union all
		select T1.Id from Questionaries T1 join R T2 on T1.ParentId = T2.Id
	)
	delete Questionaries where Id in (select Id from R)
end
go
create procedure spCstBsnInfoIns @ParentId int, @No int, @Group bit, @Description nvarchar (300), @Memorandum bit
as
begin
	insert into CstBsnInfo (ParentId, No, [Group], Description, Memorandum) values (@ParentId, @No, @Group, @Description, @Memorandum)
end
go
create procedure spCstBsnInfoUpd @Id int, @ParentId int, @No int, @Group bit, @Description nvarchar (300), @Memorandum bit
as
begin
	update CstBsnInfo set ParentId = @ParentId, No = @No, [Group] = @Group, Description = @Description, Memorandum = @Memorandum where Id = @Id
end
go
create procedure spCstBsnInfoDel @Id int
as
begin
	with R (Id) as
	(
		select Id from CstBsnInfo where Id = @Id
		union all
		select T1.Id from CstBsnInfo T1 join R T2 on T1.ParentId = T2.Id
	)
	delete CstBsnInfo where Id in (select Id from R)
end
go
create procedure spIntCstDataIns @ParentId int, @No int, @Group bit, @Description nvarchar (300), @Memorandum bit
as
begin
	insert into IntCstData (ParentId, No, [Group], Description, Memorandum) values (@ParentId, @No, @Group, @Description, @Memorandum)
end
go
create procedure spIntCstDataUpd @Id int, @ParentId int, @No int, @Group bit, @Description nvarchar (300), @Memorandum bit
as
begin
	update IntCstData set ParentId = @ParentId, No = @No, [Group] = @Group, Description = @Description, Memorandum = @Memorandum where Id = @Id
end
go
create procedure spIntCstDataDel @Id int
as
begin
	with R (Id) as
	(
		select Id from IntCstData where Id = @Id
		union all
		select T1.Id from IntCstData T1 join R T2 on T1.ParentId = T2.Id
	)
	delete IntCstData where Id in (select Id from R)
end
go
create procedure spPsbDoAdtEstimationsIns @ParentId int, @No int, @Group bit, @Description nvarchar (300), @Memorandum bit
as
begin
	insert into PsbDoAdtEstimations (ParentId, No, [Group], Description, Memorandum) values (@ParentId, @No, @Group, @Description, @Memorandum)
end
go
create procedure spPsbDoAdtEstimationsUpd @Id int, @ParentId int, @No int, @Group bit, @Description nvarchar (300), @Memorandum bit
as
begin
	update PsbDoAdtEstimations set ParentId = @ParentId, No = @No, [Group] = @Group, Description = @Description, Memorandum = @Memorandum where Id = @Id
end
go
create procedure spPsbDoAdtEstimationsDel @Id int
as
begin
	with R (Id) as
	(
		select Id from PsbDoAdtEstimations where Id = @Id
		union all
		select T1.Id from PsbDoAdtEstimations T1 join R T2 on T1.ParentId = T2.Id
	)
	delete PsbDoAdtEstimations where Id in (select Id from R)
end
go
create procedure spSgnDstEvaluationsIns @ParentId int, @No int, @Group bit, @Name nvarchar (300), @HdrDescription nvarchar (1000), @Description nvarchar (1000), @RskLvlEstimated bit
as
begin
	insert into SgnDstEvaluations (ParentId, No, [Group], Name, HdrDescription, Description, RskLvlEstimated)
	values (@ParentId, @No, @Group, @Name, @HdrDescription, @Description, isnull(@RskLvlEstimated, 0))
end
go
create procedure spSgnDstEvaluationsUpd @Id int, @ParentId int, @No int, @Group bit, @Name nvarchar (300), @HdrDescription nvarchar (1000), @Description nvarchar (1000), @RskLvlEstimated bit
as
begin
	update SgnDstEvaluations
	set ParentId = @ParentId, No = @No, [Group] = @Group, Name = @Name, HdrDescription = @HdrDescription, Description = @Description,
		RskLvlEstimated = isnull(@RskLvlEstimated, 0)
	where Id = @Id
end
go
create procedure spSgnDstEvaluationsDel @Id int
as
begin
	if exists (select * from Accounts where SgnDstEvaluationId = @Id)
		raiserror ('Vertinimas susietas su sąskaitomis, todėl jo panaikinti negalima.', 16, 1)
	else
	begin
		delete SgnDstEvlItems where SgnDstEvaluationId = @Id
		delete SgnDstEvaluations where Id = @Id
	end
end
go
create procedure spSgnDstEvlItemsIns @ParentId int, @SgnDstEvaluationId int, @No int, @Group bit, @Description nvarchar (300)
as
begin
	insert into SgnDstEvlItems (ParentId, SgnDstEvaluationId, No, [Group], Description) values (@ParentId, @SgnDstEvaluationId, @No, @Group, @Description)
end
go
create procedure spSgnDstEvlItemsUpd @Id int, @ParentId int, @SgnDstEvaluationId int, @No int, @Group bit, @Description nvarchar (300)
as
begin
	update SgnDstEvlItems set ParentId = @ParentId, SgnDstEvaluationId = @SgnDstEvaluationId, No = @No, [Group] = @Group, Description = @Description where Id = @Id
end
go
create procedure spSgnDstEvlItemsDel @Id int
as
begin
	with R (Id) as
	(
		select Id from SgnDstEvlItems where Id = @Id
		union all
		select T1.Id from SgnDstEvlItems T1 join R T2 on T1.ParentId = T2.Id
	)
	delete SgnDstEvlItems where Id in (select Id from R)
end
go
create procedure spSgnLvlGroupsIns @No int, @Description nvarchar (300), @MinRate numeric (5, 4), @MaxRate numeric (5, 4), @RtIncrement numeric (5, 4)
as
begin
	insert into SgnLvlGroups (No, Description, MinRate, MaxRate, RtIncrement) values (@No, @Description, @MinRate, @MaxRate, @RtIncrement)
end
go
create procedure spSgnLvlGroupsUpd @Id int, @No int, @Description nvarchar (300), @MinRate numeric (5, 4), @MaxRate numeric (5, 4), @RtIncrement numeric (5, 4)
as
begin
	update SgnLvlGroups set No = @No, Description = @Description, MinRate = @MinRate, MaxRate = @MaxRate, RtIncrement = @RtIncrement where Id = @Id
end
go
create procedure spSgnLvlGroupsDel @Id int
as
begin
	if exists (select * from BlnProfit where SgnLvlGroupId = @Id)
		raiserror ('Grupė susieta su balanso eilutėmis, todėl jos panaikinti negalima.', 16, 1)
	else
		delete SgnLvlGroups where Id = @Id
end
go
create procedure spAdtFieldsIns @No int, @Description nvarchar (300), @GntDescription nvarchar (300), @HasSmr bit, @HasTrn bit, @HasAnlDt bit,
	@HasSlcClc bit, @DocGroupId int, @RslSummary bit
as
begin
	declare @PrgId int, @RslId int, @SmrId int, @TrnId int, @AnlDtId int, @SlcClcId int, @FieldId int

	insert into Documents (DocGroupId, No, Description, CntDescription, IsExternal, WebFrmFlName, HasRsrRmr)
	values (@DocGroupId, 1, @Description + ' - audito programa', 'Audito programa', 0, 'AdtPrograms.aspx', 0)
	set @PrgId = scope_identity()

	insert into Documents (DocGroupId, No, Description, CntDescription, IsExternal, WebFrmFlName, HasRsrRmr)
	values (@DocGroupId, 2, @Description + ' - rezultatų apibendrinimas', 'Rezultatų apibendrinimas', 0, 'AdtRslGeneralizations.aspx', 1)
	set @RslId = scope_identity()

	if @HasSmr = 1
	begin
		insert into Documents (DocGroupId, No, Description, CntDescription, IsExternal, WebFrmFlName, HasRsrRmr)
		values (@DocGroupId, 3, @Description + ' - programos santrauka', 'Programos santrauka', 0, 'FldAudit.aspx', 0)
		set @SmrId = scope_identity()
	end
	if @HasTrn = 1
	begin
		insert into Documents (DocGroupId, No, Description, CntDescription, IsExternal, WebFrmFlName, HasRsrRmr)
		values (@DocGroupId, 4, @Description + ' - apyvartos', 'Sąskaitų apyvartos', 0, 'Turnovers.aspx', 0)
		set @TrnId = scope_identity()
	end
	if @HasAnlDt = 1
	begin
		insert into Documents (DocGroupId, No, Description, CntDescription, IsExternal, WebFrmFlName, HasRsrRmr)
		values (@DocGroupId, 5, @Description + ' - analitiniai duomenys', 'Analitiniai duomenys', 0, 'AnalyticalData.aspx', 0)
		set @AnlDtId = scope_identity()
	end
	if @HasSlcClc = 1
	begin
		insert into Documents (DocGroupId, No, Description, CntDescription, IsExternal, WebFrmFlName, HasRsrRmr)
		values (@DocGroupId, 6, @Description + ' - atrankos skaičiavimas', 'Atrankos skaičiavimas', 0, 'SlcCalculations.aspx', 0)
		set @SlcClcId = scope_identity()
	end

	insert into AdtFields (No, Description, GntDescription, AdtPrgDocumentId, AdtRslGnrDocumentId, AdtPrgSmrDocumentId, AcnTrnDocumentId,
		AcnAnlDtDocumentId, AcnSlcClcDocumentId, RslSummary)
	values (@No, @Description, @GntDescription, @PrgId, @RslId, @SmrId, @TrnId, @AnlDtId, @SlcClcId, isnull(@RslSummary, 0))
	set @FieldId = scope_identity()

	update Documents set WebFrmFlName = WebFrmFlName + '?AdtFieldId=' + convert(varchar (10), @FieldId)
		+ case when Id = @PrgId then '&DocumentId=' + convert(varchar (10), @PrgId) else '' end
	where Id in (@PrgId, @RslId, @SmrId, @TrnId, @AnlDtId, @SlcClcId)

	insert into AdtFldAssertions (AdtFieldId, AssertionId)
	select @FieldId, Id
	from Assertions
end
go
create procedure spAdtFieldsUpd @Id int, @No int, @Description nvarchar (300), @GntDescription nvarchar (300), @HasSmr bit, @HasTrn bit, @HasAnlDt bit,
	@HasSlcClc bit, @DocGroupId int, @RslSummary bit
as
begin
	declare @DocumentId int

	update AdtFields set No = @No, Description = @Description, GntDescription = @GntDescription, RslSummary = isnull(@RslSummary, 0) where Id = @Id

	if @HasSmr = 1 and (select AdtPrgSmrDocumentId from AdtFields where Id = @Id) is null
	begin
		insert into Documents (DocGroupId, No, Description, CntDescription, IsExternal, WebFrmFlName, HasRsrRmr)
		values (@DocGroupId, 3, @Description + ' - programos santrauka', 'Programos santrauka', 0, 'FldAudit.aspx?AdtFieldId=' + convert(varchar (10), @Id), 0)
		update AdtFields set AdtPrgSmrDocumentId = scope_identity() where Id = @Id
	end
	if @HasSmr = 0 and (select AdtPrgSmrDocumentId from AdtFields where Id = @Id) is not null
	begin
		select @DocumentId = AdtPrgSmrDocumentId from AdtFields where Id = @Id
		update AdtFields set AdtPrgSmrDocumentId = null where Id = @Id
		delete Documents where Id = @DocumentId
	end
	if @HasTrn = 1 and (select AcnTrnDocumentId from AdtFields where Id = @Id) is null
	begin
		insert into Documents (DocGroupId, No, Description, CntDescription, IsExternal, WebFrmFlName, HasRsrRmr)
		values (@DocGroupId, 4, @Description + ' - apyvartos', 'Sąskaitų apyvartos', 0, 'Turnovers.aspx?AdtFieldId=' + convert(varchar (10), @Id), 0)
		update AdtFields set AcnTrnDocumentId = scope_identity() where Id = @Id
	end
	if @HasTrn = 0 and (select AcnTrnDocumentId from AdtFields where Id = @Id) is not null
	begin
		select @DocumentId = AcnTrnDocumentId from AdtFields where Id = @Id
		update AdtFields set AcnTrnDocumentId = null where Id = @Id
		delete Documents where Id = @DocumentId
	end
	if @HasAnlDt = 1 and (select AcnAnlDtDocumentId from AdtFields where Id = @Id) is null
	begin
		insert into Documents (DocGroupId, No, Description, CntDescription, IsExternal, WebFrmFlName, HasRsrRmr)
		values (@DocGroupId, 5, @Description + ' - analitiniai duomenys', 'Analitiniai duomenys', 0, 'AnalyticalData.aspx?AdtFieldId=' + convert(varchar (10), @Id), 0)
		update AdtFields set AcnAnlDtDocumentId = scope_identity() where Id = @Id
	end
	if @HasAnlDt = 0 and (select AcnAnlDtDocumentId from AdtFields where Id = @Id) is not null
	begin
		select @DocumentId = AcnAnlDtDocumentId from AdtFields where Id = @Id
		update AdtFields set AcnAnlDtDocumentId = null where Id = @Id
		delete Documents where Id = @DocumentId
	end
	if @HasSlcClc = 1 and (select AcnSlcClcDocumentId from AdtFields where Id = @Id) is null
	begin
		insert into Documents (DocGroupId, No, Description, CntDescription, IsExternal, WebFrmFlName, HasRsrRmr)
		values (@DocGroupId, 6, @Description + ' - atrankos skaičiavimas', 'Atrankos skaičiavimas', 0, 'SlcCalculations.aspx?AdtFieldId=' + convert(varchar (10), @Id), 0)
		update AdtFields set AcnSlcClcDocumentId = scope_identity() where Id = @Id
	end
	if @HasSlcClc = 0 and (select AcnSlcClcDocumentId from AdtFields where Id = @Id) is not null
	begin
		select @DocumentId = AcnSlcClcDocumentId from AdtFields where Id = @Id
		update AdtFields set AcnSlcClcDocumentId = null where Id = @Id
		delete Documents where Id = @DocumentId
	end
end
go
create procedure spAdtFieldsDel @Id int
as
begin
	if exists (select * from Accounts where AdtFieldId = @Id) or exists (select * from AdtProcedures where AdtFieldId = @Id)
		raiserror ('Sritis susieta su sąskaitomis arba procedūromis, todėl jos panaikinti negalima.', 16, 1)
	else
	begin

		delete AdtFldAssertions where AdtFieldId = @Id
		delete AdtPrgSummary where AdtFieldId = @Id

		create table #Documents (Id int)
		insert into #Documents (Id)
		select AdtPrgDocumentId from AdtFields where Id = @Id
		union all select AdtRslGnrDocumentId from AdtFields where Id = @Id
		union all select AdtPrgSmrDocumentId from AdtFields where Id = @Id
		union all select AcnTrnDocumentId from AdtFields where Id = @Id
		union all select AcnAnlDtDocumentId from AdtFields where Id = @Id
		union all select AcnSlcClcDocumentId from AdtFields where Id = @Id

		delete AdtFields where Id = @Id
		delete Documents where Id in (select Id from #Documents)
		drop table #Documents
	end
end
go
create procedure spAdtPrgSummariesGet @AdtFieldId int
as
begin
	select T1.Id AdtPrgSmmTypeId, T1.Description, T2.Id, T2.Comment
	from AdtPrgSmmTypes T1
		left join AdtPrgSummary T2 on T2.AdtPrgSmmTypeId = T1.Id and T2.AdtFieldId = @AdtFieldId
	order by T1.Id
end
go
create procedure spAdtProceduresIns @ParentId int, @No int, @Group bit, @Description nvarchar (1000), @AdtFieldId int, @MtdReference nvarchar (1000),
	@DocumentId int, @AssertionId int, @ExcUserId nvarchar (10), @VrfUserId nvarchar (10), @TrgDuration numeric (4, 1), @TrgDate datetime, @AdtPrcStatusId int
as
begin
	insert into AdtProcedures (ParentId, No, [Group], Description, AdtFieldId, MtdReference, DocumentId, AssertionId, ExcUserId, VrfUserId,
		TrgDuration, TrgDate, AdtPrcStatusId)
	values (@ParentId, @No, @Group, @Description, @AdtFieldId, @MtdReference, @DocumentId, @AssertionId, @ExcUserId, @VrfUserId,
		@TrgDuration, @TrgDate, @AdtPrcStatusId)
end
go
create procedure spAdtProceduresUpd @Id int, @ParentId int, @No int, @Group bit, @Description nvarchar (1000), @AdtFieldId int, @MtdReference nvarchar (1000),
	@DocumentId int, @AssertionId int, @ExcUserId nvarchar (10), @VrfUserId nvarchar (10), @TrgDuration numeric (4, 1), @TrgDate datetime, @AdtPrcStatusId int
as
begin
	update AdtProcedures
	set ParentId = @ParentId, No = @No, [Group] = @Group, Description = @Description, AdtFieldId = @AdtFieldId, MtdReference = @MtdReference,
		DocumentId = @DocumentId, AssertionId = @AssertionId, ExcUserId = @ExcUserId, VrfUserId = @VrfUserId, TrgDuration = @TrgDuration,
		TrgDate = @TrgDate, AdtPrcStatusId = @AdtPrcStatusId
	where Id = @Id
end
go
create procedure spAdtProceduresUpdChilds @Id int, @AdtFieldId int, @MtdReference nvarchar (1000), @DocumentId int, @AssertionId int,
	@ExcUserId nvarchar (10), @VrfUserId nvarchar (10), @TrgDuration numeric (4, 1), @TrgDate datetime, @AdtPrcStatusId int,
	@UpdAdtFieldId bit, @UpdMtdReference bit, @UpdDocumentId bit, @UpdAssertionId bit, @UpdExcUserId bit, @UpdVrfUserId bit,
	@UpdTrgDuration bit, @UpdTrgDate bit, @UpdAdtPrcStatusId bit
as
begin
	with R (Id) as
	(
		select Id from AdtProcedures where ParentId = @Id
		union all
		select T1.Id from AdtProcedures T1 join R T2 on T1.ParentId = T2.Id
	)
	update AdtProcedures
	set AdtFieldId = case when @UpdAdtFieldId = 1 then @AdtFieldId else AdtFieldId end,
		MtdReference = case when @UpdMtdReference = 1 then @MtdReference else MtdReference end,
		DocumentId = case when @UpdDocumentId = 1 then @DocumentId else DocumentId end,
		AssertionId = case when @UpdAssertionId = 1 then @AssertionId else AssertionId end,
		ExcUserId = case when @UpdExcUserId = 1 then @ExcUserId else ExcUserId end,
		VrfUserId = case when @UpdVrfUserId = 1 then @VrfUserId else VrfUserId end,
		TrgDuration = case when @UpdTrgDuration = 1 then @TrgDuration else TrgDuration end,
		TrgDate = case when @UpdTrgDate = 1 then @TrgDate else TrgDate end,
		AdtPrcStatusId = case when @UpdAdtPrcStatusId = 1 then @AdtPrcStatusId else AdtPrcStatusId end
	where Id in (select Id from R)
end
go
create procedure spAdtProceduresDel @Id int
as
begin
	with R (Id) as
	(
		select Id from AdtProcedures where Id = @Id
		union all
		select T1.Id from AdtProcedures T1 join R T2 on T1.ParentId = T2.Id
	)
	delete AdtProcedures where Id in (select Id from R)
end
go
create procedure spAccountChildsUpd @Id int, @ParentId int, @Debit bit, @AccAnlDtTypeId int, @Crossable bit, @SgnDstEvaluationId int,
	@AdtFieldId int, @BlnProfitId int, @UpdParentId bit, @UpdDebit bit, @UpdAccAnlDtType bit, @UpdCrossable bit, @UpdSgnDstEvaluationId bit,
	@UpdAdtFields bit, @UpdBlnProfit bit, @UpdOther bit
as
begin
	with R (Id) as
	(
		select Id from Accounts where ParentId = @Id
		union all
		select T1.Id from Accounts T1 join R T2 on T1.ParentId = T2.Id
	)
	update Accounts
	set Debit = case when @UpdDebit = 1 then @Debit else Debit end,
		AccAnlDtTypeId = case when @UpdAccAnlDtType = 1 then @AccAnlDtTypeId else AccAnlDtTypeId end,
		Crossable = case when @UpdCrossable = 1 then @Crossable else Crossable end,
		SgnDstEvaluationId = case when @UpdSgnDstEvaluationId = 1 then @SgnDstEvaluationId else SgnDstEvaluationId end,
		AdtFieldId = case when @UpdAdtFields = 1 then @AdtFieldId else AdtFieldId end,
		BlnProfitId = case when @UpdBlnProfit = 1 then @BlnProfitId else BlnProfitId end
	where Id in (select Id from R)
end
go
