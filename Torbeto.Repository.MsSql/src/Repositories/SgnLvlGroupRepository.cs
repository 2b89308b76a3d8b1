/*
 * Reads and writes SgnLvlGroup rows, a tree linked by ParentId, through the Entity Framework
 * context, and runs raw SQL through DbServer.Main for the heavier work. The two tree readers load
 * the whole table, let DomainHelpers.CollectToggleFilter choose the visible ids, and then compute
 * each row's FllNo and Sort from a dictionary of the chosen rows; both return the rows ordered by
 * Sort. PrefillSgnLvlGroupsEstablishment sends two SQL batches that roll account amounts up the
 * BlnProfit tree and store the totals in SgnLvlGroups.IntAmount and BlnProfit.SgnLvlIntAmount. The
 * save and delete methods each end with their own SaveChanges call, so their changes are written
 * right away.
 */
namespace Torbeto.Repository.MsSql.Repositories
{
    using Torbeto.Domain;
    using Torbeto.Domain.SgnLvlGroup;
    using Torbeto.Domain.SgnDstValuation;
    using System.Collections.Generic;
    using System;
    using System.Linq;
    using LantaVio;
    using Torbeto.Domain.Documents;

    public class SgnLvlGroupRepository : Repository<SgnLvlGroup>, ISgnLvlGroupRepository
    {
        /// <summary>
        /// The `as` cast gives null rather than throwing when the base Context is some other type,
        /// so every member below that uses this property depends on the constructor having received
        /// a TorbetoContext.
        /// </summary>
        public TorbetoContext TorbetoContext { get { return Context as TorbetoContext; } }

        public SgnLvlGroupRepository(TorbetoContext context) : base(context) { }

        public List<SgnLvlGroupView> GetSgnLvlGroups(int[] parentIds, bool expandAll)
        {
            // The whole table is loaded into memory so the helper can walk parent links without
            // further queries; the cost grows with the table size.
            var dicAccFolders = TorbetoContext.SgnLvlGroups.ToList<IParent>();

            var toggleFilterIds = new HashSet<int>();
            // The helper fills toggleFilterIds in place; the query below returns only the rows
            // whose ids end up in that set.
            DomainHelpers.CollectToggleFilter(toggleFilterIds, expandAll, parentIds.ToList(), dicAccFolders);

            // Id is nullable, so `.Value` throws for a row with no Id; a HashSet used in the
            // predicate becomes an IN list in the generated SQL.
            var roots = TorbetoContext.SgnLvlGroups.Where(q => toggleFilterIds.Contains(q.Id.Value))
                                                    .Select(q => new { Root = q })
                                                    .ToList();

            // The dictionary holds only the filtered rows, so GetFlNo and GetSort can look up
            // ancestors only among those rows. Ids come from the primary key, so ToDictionary
            // meets no duplicate keys.
            var dicQuestionary = roots.ToDictionary(s => s.Root.Id.Value, s => (IReqursiveNo)s.Root);
            // Select is lazy: the views are built only when ToList runs on the return line, and by
            // then the dictionary is complete.
            var docFolders = roots.Select(a =>
            {
                var data = a.Root;
                return new SgnLvlGroupView
                {
                    Id = data.Id,
                    ParentId = data.ParentId,
                    No = data.No,
                    Description = data.Description,
                    Group = data.Group,
                    MinRate = data.MinRate,
                    MaxRate = data.MaxRate,
                    RtIncrement = data.RtIncrement,
                    FllNo = DomainHelpers.GetFlNo(dicQuestionary[data.Id.Value], dicQuestionary),
                    Sort = DomainHelpers.GetSort(dicQuestionary[data.Id.Value], dicQuestionary)
                };
            });

            // Sort comes from GetSort and sets the display order of the tree, not the database
            // order.
            return docFolders.OrderBy(s => s.Sort).ToList();
        }
        /// <summary>
        /// Returns only the direct children of one parent, with no FllNo or Sort, for loading one
        /// level of the tree at a time.
        /// </summary>
        public List<SgnLvlGroupItemView> GetSgnLvlGroups(int? parentIds)
        {
            var docs = TorbetoContext.SgnLvlGroups.Where(q => q.ParentId == parentIds).ToList();
            var res = docs.Select(a =>
            {
                var data = a;
                return new SgnLvlGroupItemView
                {
                    Id = data.Id,
                    ParentId = data.ParentId,
                    No = data.No,
                    Description = data.Description,
                    Group = data.Group,
                    MinRate = data.MinRate,
                    MaxRate = data.MaxRate,
                    RtIncrement = data.RtIncrement
                };
            });
            return res.ToList();
        }
        public SgnLvlGroupItemView GetFinanceLineClosestSgnLvlGroupOfAccount(int accountId)
        {
            // The SQL is run directly on the database server, outside the Entity Framework
            // context, so changes still pending in the context are not visible to it.
            var dt = DbServer.Main.GetDataTable(SqlFinanceLineClosestSgnLvlGroupOfAccount(accountId));

            // Only the three columns named here are copied from each row; the other view
            // properties keep their defaults.
            var resultset = dt.Rows.OfType<System.Data.DataRow>()
                            .Select(s => new SgnLvlGroupItemView
                            {
                                Id = s["Id"].ToInt(),
                                IntSgnLvlRate = s["IntSgnLvlRate"].ToDecimal(),
                                IntPrmErrRatePrc = s["IntPrmErrRatePrc"].ToDecimal()
                                
                            });
            // FirstOrDefault returns null when no BlnProfit line on the account's path has a
            // group, so callers must allow for null.
            var value = resultset.FirstOrDefault();
            return value;
        }
        private string SqlFinanceLineClosestSgnLvlGroupOfAccount(int accountId)
        {
            var sql = $@"
                     with BlnProfitParents(BlnProfitId, SgnLvlGroupId) as
                    (
	                    select BlnProfitId, null from Accounts where Id = {accountId.ToSql()}
	                    union all
	                    select 
                        CASE
                            WHEN BlnProfit.SgnLvlGroupId is null THEN ParentId
                            ELSE NULL
                        END ParentId ,
                        BlnProfit.SgnLvlGroupId
                        from BlnProfit
		                    inner join BlnProfitParents on BlnProfitParents.BlnProfitId = BlnProfit.Id
                    )

                    select * from SgnLvlGroups
                    where id in
                    (
                       select SgnLvlGroupId from BlnProfitParents
                    )
                    ";
            return sql;
        }
        /// <summary>
        /// Follows the same filter, dictionary and ordering steps as the first GetSgnLvlGroups, but
        /// it also copies the stored amounts and rates into SgnLvlGroupEvaluation.
        /// </summary>
        public List<SgnLvlGroupEvaluation> GetSgnLvlEstabishments(int[] parentIds, bool expandAll)
        {
            var dicAccFolders = TorbetoContext.SgnLvlGroups.ToList<IParent>();

            var toggleFilterIds = new HashSet<int>();
            DomainHelpers.CollectToggleFilter(toggleFilterIds, expandAll, parentIds.ToList(), dicAccFolders);

            var roots = TorbetoContext.SgnLvlGroups.Where(q => toggleFilterIds.Contains(q.Id.Value))
                                                    .Select(q => new { Root = q })
                                                    .ToList();

            var dicQuestionary = roots.ToDictionary(s => s.Root.Id.Value, s => (IReqursiveNo)s.Root);
            var docFolders = roots.Select(a =>
            {
                var data = a.Root;
                return new SgnLvlGroupEvaluation
                {
                    Id = data.Id,
                    ParentId = data.ParentId,
                    No = data.No,
                    Description = data.Description,
                    Group = data.Group,
                    MinRate = data.MinRate,
                    MaxRate = data.MaxRate,
                    RtIncrement = data.RtIncrement,

                    //papildomi laukai
                    IntAmount = data.IntAmount,
                    IntSgnLvlRate = data.IntSgnLvlRate,
                    FnlSgnLvlRate = data.FnlSgnLvlRate,
                    IntPrmErrRatePrc = data.IntPrmErrRatePrc,
                    IntPrmMinErrRatePrc = data.IntPrmMinErrRatePrc,
                    FnlPrmErrRatePrc = data.FnlPrmErrRatePrc,
                    FnlPrmMinErrRatePrc = data.FnlPrmMinErrRatePrc,

                    FllNo = DomainHelpers.GetFlNo(dicQuestionary[data.Id.Value], dicQuestionary),
                    Sort = DomainHelpers.GetSort(dicQuestionary[data.Id.Value], dicQuestionary)
                };
            });

            return docFolders.OrderBy(s => s.Sort).ToList();
        }
        /// <summary>
        /// The two batches are sent one after the other as separate Execute calls. Neither batch
        /// reads a column that the other writes.
        /// </summary>
        public void PrefillSgnLvlGroupsEstablishment()
        {
            //Pirmos lentelės eilutėms prekdyti
            DbServer.Main.Execute(SQLCollectDataForFirstTable());

            //Antros lentelės eilutėms ir ir diagramos prekdymui
            DbServer.Main.Execute(SQLCollectDataForSecondTable());
        }
        /// <summary>
        /// Account amounts are summed per BlnProfit line and rolled up through the BlnProfit tree.
        /// The catch block rolls back any open transaction and raises the error again with its
        /// message and severity, so the caller still sees the failure.
        /// </summary>
        private string SQLCollectDataForFirstTable()
        {
            /*
              Taikomi tik koreguotiniems balanso ir pelno/nuostolių skaičiavimo modelio laukams; 
              Taikoma koreguota į apskaičiavimo periodo pabaigą suma, neįvertinant audito metu nustatytų koreguotinų klaidų.
             */
            var sql = @"
            begin try
	        ;with Amounts (AccountId, AmountBefore, AmountCorections) as --sumos pries audito korekcijas ir korekcijos
            (
                -- sumos pries korekcijas
                select Id, IntBalance, 0
                from Accounts

                union all

                select Id, ClnCorrectionD, 0
                from Accounts

                union all		

                select Id, ClnCorrectionC, 0
                from Accounts

                union all

                select AccountId, Debit, 0
                from accMonthTrnDC
         
                union all

                select AccountId, Credit, 0
                from accMonthTrnDC
                union all

                --korekcijos
                select AccountId, 0, CrcAmount
                from AccAnlData
        	
                union all		

                select CrcCrsAccountId, 0, -CrcAmount
                from AccAnlData
            ),
            AccData (Id, AmountBefore, AmountCorections) as -- Agreguotos saskaitu sumos ir agreguotos korekciju sumos
            (
                select T2.BlnProfitId, sum(T1.AmountBefore), sum(T1.AmountCorections)	
                from Amounts T1
	                join Accounts T2 on T2.Id = T1.AccountId
                where T2.BlnProfitId is not null 
                group by T2.BlnProfitId
            ),	
            
            BlnProfitModifiedTmp (Id, ParentId, ClnBlnBfrAdtSum) as -- BlnProfit ivertinus aritmetines eilutes
            (
                --BlnProfit modifikuotos isskaiciuojamos eilutes 
                select T2.Id, T1.Id ParentId, T2.ClnBlnBfrAdtSum
                from vwBlnProfitCalcTree T0 
	                join BlnProfit T1 on T0.ParentCode = T1.Code  
	                join BlnProfit T2 on T0.Code = T2.Code
                where T1.Type = T2.Type
	                and T2.ParentId is null

                union all
        	
                select Id, ParentId, ClnBlnBfrAdtSum 
                from BlnProfit
                where Code not in (select Code from vwBlnProfitCalcTree)
	                or ParentId is not null
            ),
            BlnProfitModified (Id, ParentId, ClnBlnBfrAdtSum, [Group]) as
            (
                select Id, ParentId, ClnBlnBfrAdtSum,  (select cast(sign(count(Id)) as bit) from BlnProfitModifiedTmp where T.Id = ParentId)
                from  BlnProfitModifiedTmp T
            ),
            BlnDataTemp(Id, AmountBefore, AmountCorections, ClnBlnBfrAdtSum) as -- BlnProfit sumu dedamosios
            (
                --accounts agreguotos sumos ir BlnProfit sumos
                select T2.Id, T1.AmountBefore, T1.AmountCorections, T2.ClnBlnBfrAdtSum
                from BlnProfitModified T2
	                left join AccData T1 on T1.Id = T2.Id 
                where T2.[Group] = 0

                union all
        		
                select T1.ParentId Id, T2.AmountBefore , T2.AmountCorections , convert(numeric (12, 2), T2.ClnBlnBfrAdtSum)
                from BlnProfitModified T1 
	                join BlnDataTemp T2 on T2.Id = T1.Id
            ),
            BlnData (Id, AmountBefore, AmountCorections,ClnBlnBfrAdtSum) as -- BlnProfit agreguotos sumos
            (
                select Id,  isnull(sum(AmountBefore), 0), isnull(sum(AmountCorections), 0), isnull(sum(ClnBlnBfrAdtSum), 0)
                from BlnDataTemp
                group by Id
            ),
		    X(SgnLvlGroupId, AmountBefore, RmnAftCrrAdtTime) as
		    (

			    select T1.SgnLvlGroupId, convert(numeric(12, 2),sum(T2.AmountBefore * case T1.Debit when 0 then -1 else 1 end)) , convert(numeric(12, 2),sum(T2.AmountBefore + T2.AmountCorections))
			    from BlnProfit T1
				     join BlnData T2 on T1.Id = T2.Id
			    where SgnLvlGroupId is not null
			    group by T1.SgnLvlGroupId
		    )
    		update T2
		    set T2.IntAmount = X.AmountBefore 
		    from 
			    X join SgnLvlGroups T2 on X.SgnLvlGroupId = T2.Id
                where T2.MinRate is not null
		    end try
		    begin catch
			    declare @ErrMessage nvarchar (2048), @ErrSeverity int

			    if xact_state() <> 0
				    rollback transaction

			    select @ErrMessage = error_message(), @ErrSeverity = error_severity()

			    raiserror (@ErrMessage, @ErrSeverity, 1)                       
		    end catch
            ";


            // The update sets IntAmount only on groups with a non-null MinRate, and groups that X
            // does not reach keep their earlier value.
            return sql;
        }
        /// <summary>
        /// Uses the same CTE chain as the first batch. The final update writes the rolled-up
        /// before-audit amount, with its sign flipped when Debit is 0, to every BlnProfit line that
        /// has a BlnData row.
        /// </summary>
        private string SQLCollectDataForSecondTable()
        {
            /*
             Taikomi tik koreguotiniems balanso ir pelno/nuostolių skaičiavimo modelio laukams;
             */
            var sql = @"
                 begin try;
					with Amounts (AccountId, AmountBefore, AmountCorections) as --sumos pries audito korekcijas ir korekcijos
					(
						-- sumos pries korekcijas
						select Id, IntBalance, 0
						from Accounts

						union all

						select Id, ClnCorrectionD, 0
						from Accounts

						union all		

						select Id, ClnCorrectionC, 0
						from Accounts

						union all

						select AccountId, Debit, 0
						from accMonthTrnDC
		         
						union all

						select AccountId, Credit, 0
						from accMonthTrnDC
						union all

						--korekcijos
						select AccountId, 0, CrcAmount
						from AccAnlData
		        	
						union all		

						select CrcCrsAccountId, 0, -CrcAmount
						from AccAnlData
					),
					AccData (Id, AmountBefore, AmountCorections) as -- Agreguotos saskaitu sumos ir agreguotos korekciju sumos
					(
						select T2.BlnProfitId, sum(T1.AmountBefore), sum(T1.AmountCorections)	
						from Amounts T1
							join Accounts T2 on T2.Id = T1.AccountId
						where T2.BlnProfitId is not null 
						group by T2.BlnProfitId
					),	
		            
					BlnProfitModifiedTmp (Id, ParentId, ClnBlnBfrAdtSum) as -- BlnProfit ivertinus aritmetines eilutes
					(
						--BlnProfit modifikuotos isskaiciuojamos eilutes 
						select T2.Id, T1.Id ParentId, T2.ClnBlnBfrAdtSum
						from vwBlnProfitCalcTree T0 
							join BlnProfit T1 on T0.ParentCode = T1.Code  
							join BlnProfit T2 on T0.Code = T2.Code
						where T1.Type = T2.Type
							and T2.ParentId is null

						union all
		        	
						select Id, ParentId, ClnBlnBfrAdtSum 
						from BlnProfit
						where Code not in (select Code from vwBlnProfitCalcTree)
							or ParentId is not null
					),
					BlnProfitModified (Id, ParentId, ClnBlnBfrAdtSum, [Group]) as
					(
						select Id, ParentId, ClnBlnBfrAdtSum,  (select cast(sign(count(Id)) as bit) from BlnProfitModifiedTmp where T.Id = ParentId)
						from  BlnProfitModifiedTmp T
					),
					BlnDataTemp(Id, AmountBefore, AmountCorections, ClnBlnBfrAdtSum) as -- BlnProfit sumu dedamosios
					(
						--accounts agreguotos sumos ir BlnProfit sumos
						select T2.Id, T1.AmountBefore, T1.AmountCorections, T2.ClnBlnBfrAdtSum
						from BlnProfitModified T2
							left join AccData T1 on T1.Id = T2.Id 
						where T2.[Group] = 0

						union all
		        		
						select T1.ParentId Id, T2.AmountBefore , T2.AmountCorections , convert(numeric (12, 2), T2.ClnBlnBfrAdtSum)
						from BlnProfitModified T1 
							join BlnDataTemp T2 on T2.Id = T1.Id
					),
					BlnData (Id, AmountBefore, AmountCorections,ClnBlnBfrAdtSum) as -- BlnProfit agreguotos sumos
					(
						select Id,  isnull(sum(AmountBefore), 0), isnull(sum(AmountCorections), 0), isnull(sum(ClnBlnBfrAdtSum), 0)
						from BlnDataTemp
						group by Id
					)
            		update T1
						set T1.SgnLvlIntAmount = T2.AmountBefore * case T1.Debit when 0 then -1 else 1 end
					from BlnProfit T1
						join BlnData T2 on T2.Id = T1.Id
				end try
				begin catch
				    declare @ErrMessage nvarchar (2048), @ErrSeverity int

				    if xact_state() <> 0
					    rollback transaction

				    select @ErrMessage = error_message(), @ErrSeverity = error_severity()

				    raiserror (@ErrMessage, @ErrSeverity, 1)                       
				end catch  
            ";


            return sql;
        }
        /// <summary>
        /// Builds the dictionary from every group, not a filtered set, so FllNo can use all
        /// ancestors; Sort is not filled here.
        /// </summary>
        public SgnLvlGroupItemView GetSgnLvlGroup(int id)
        {
            var sdt = TorbetoContext.SgnLvlGroups.Where(qt => qt.Id == id).FirstOrDefault();
            var sdd = TorbetoContext.SgnLvlGroups.Where(q => q.Id == id).FirstOrDefault();

            // This is an unexecuted query; ToDictionary below loads the whole table into memory.
            var dicAccFolders = TorbetoContext.SgnLvlGroups.Select(q => q);

            var dicQuestionary = dicAccFolders.ToDictionary(s => s.Id.Value, s => (IReqursiveNo)s);

            // An id that does not exist leaves sdd null, so reading its properties throws a
            // NullReferenceException.
            return new SgnLvlGroupItemView
            {
                Id = sdd.Id,
                ParentId = sdd.ParentId,
                No = sdd.No,
                Description = sdd.Description,
                Group = sdd.Group,
                MinRate = sdd.MinRate,
                MaxRate = sdd.MaxRate,
                RtIncrement = sdd.RtIncrement,
                FllNo = DomainHelpers.GetFlNo(dicQuestionary[sdd.Id.Value], dicQuestionary)
            };
        }
        public void SaveSgnLvlGroupInitalAmounts(List<SgnLvlGroupInitialAmount> amounts)
        {
            // An empty list makes no changes, and SaveChanges then has nothing to write.
            foreach (var item in amounts)
            {
                SgnLvlGroup sd = null;

                // Find returns an entity already tracked by the context before it queries the
                // database; if no row has that id it returns null, and the assignment below
                // throws.
                sd = TorbetoContext.SgnLvlGroups.Find(item.Id);


                sd.IntAmount = item.IntAmount;

                TorbetoContext.Entry(sd).State = sd.Id.HasValue ? System.Data.Entity.EntityState.Modified : System.Data.Entity.EntityState.Added;
            }

            // All items are written by one SaveChanges call after the loop, not one call per item.
            TorbetoContext.SaveChanges();

        }
        public void SaveSgnLvlGroup(SgnLvlGroupItemView sdt)
        {
            SgnLvlGroup sd = null;

            if (sdt.Id.HasValue)
            {
                // Editing loads the stored entity, so fields not set below keep their stored
                // values.
                sd = TorbetoContext.SgnLvlGroups.Find(sdt.Id);
            }
            else
            {
                sd = new SgnLvlGroup();
            }

            sd.Id = sdt.Id;
            sd.ParentId = sdt.ParentId;
            sd.No = sdt.No;
            sd.Description = sdt.Description;
            sd.Group = sdt.Group;

            // A leaf row gets defaults for missing rates, for example a null MaxRate becomes 3,
            // while a group row has its rates set to null. A null MinRate also keeps group rows
            // out of the IntAmount update in the first prefill batch.
            if (!sd.Group) // bendri nesiskaičiuojami laukai
            {
                sd.MinRate = sdt.MinRate ?? 1;
                sd.MaxRate = sdt.MaxRate ?? 3;
                sd.RtIncrement = sdt.RtIncrement ?? 0.25m;
            }
            else
            {
                sd.MinRate = null;
                sd.MaxRate = null;
                sd.RtIncrement = null;
            }

            // A missing Id marks the entity Added, so the database creates its key on insert.
            TorbetoContext.Entry(sd).State = sd.Id.HasValue ? System.Data.Entity.EntityState.Modified : System.Data.Entity.EntityState.Added;

            TorbetoContext.SaveChanges();
        }
        public void DeleteSgnLvlGroup(int id)
        {
            // A stub with only its key lets Remove issue a DELETE by Id without first loading the
            // row.
            var SgnLvlGroup = new SgnLvlGroup
            {
                Id = id,
            };

            // Entity Framework 6 throws from Attach if the context already tracks an entity with
            // this key.
            TorbetoContext.SgnLvlGroups.Attach(SgnLvlGroup);
            TorbetoContext.SgnLvlGroups.Remove(SgnLvlGroup);

            TorbetoContext.SaveChanges();

        }


    }
}
