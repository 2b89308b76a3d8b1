/*
 * Builds the SQL Server query text for a procedure tree, with caller-supplied fragments spliced
 * in. The query takes the procedures with Group 0 under the given procedure that pass the user
 * filter, adds all their ancestors, and returns each one with its dotted number, joined
 * descriptions and totals over its subtree, sorted in tree order.
 */
using Torbeto.Domain;

public class AdtPlanData
{
	/// <summary>
	/// The arguments are passed in the order userFilter, procedure, expandableFilter, matching the
	/// {0}, {1} and {2} slots: a condition after the anchor's where clause, the argument of
	/// SubAdtProcedures, and a clause inside the recursive numbering step. Aggregates counts only
	/// subtree rows with no AdtPrcStatusId, and MinExecuted and MinVerified treat rows with a
	/// non-zero Group as 1, so only rows with Group 0 can lower them.
	/// </summary>
	public static string SQLMain(string procedure, string userFilter, string expandableFilter)
	{
		// Sort pads each No to three digits: parent No 7 with child No 12 gives "007.012", so
		// string order follows numeric order while each No has at most three digits.
		return DomainHelpers.Arguments(@"
				with RA (Id, ParentId) as
				(
					select T1.Id, T1.ParentId
					from AdtProcedures T1
						join SubAdtProcedures({1}) T2 on T2.Id = T1.Id
					where T1.[Group] = 0		
					{0}
					union all

					select T.Id, T.ParentId
					from RA
						join AdtProcedures T on T.Id = RA.ParentId
              	),
				R (Id, ParentId) as
				(
					select distinct Id, ParentId from RA
              	),
				Aggregates(Id,SumTrgDuration,MaxTrgDate,MinExecuted,SumExcDuration,MaxExcDate,MinVerified,SumVrfDuration,MaxVrfDate,CountAdtPrcStatusIsNull) as(
					SELECT	 T1.Id,
							 sum(T2.TrgDuration) as SumTrgDuration,
							 max(T2.TrgDate) as MaxTrgDate,
							 min(CASE WHEN T2.[Group]=0  THEN T2.Executed  ELSE 1 END) as MinExecuted,
							 sum(T2.ExcDuration) as SumExcDuration,
							 max(T2.ExcDate) as MaxExcDate,
							 min(CASE WHEN T2.[Group]=0  THEN T2.Verified ELSE 1 END ) as MinVerified,
							 sum(T2.VrfDuration) as SumVrfDuration,
							 max(T2.VrfDate) as MaxVrfDate,
                             count(T2.Id) CountAdtPrcStatusIsNull
					FROM AdtProcedures AS T1
						CROSS APPLY SubAdtProcedures(T1.Id) AS T3
						join AdtProcedures T2 on T3.Id = T2.Id
                     where T2.AdtPrcStatusId is null   
					group by T1.Id
				),
				Procedures(Id, ParentId, RecursiveNumber, Sort)
				as
				(
					select Id, ParentId, convert(varchar (max), No) as RecursiveNumber, 
						convert(varchar (100), replicate('0', 3 - len(convert(varchar (100), No))) + convert(varchar (100), No)) as Sort
					from AdtProcedures
					where ParentId is null
                    
					union all

					select T1.Id, T1.ParentId, T2.RecursiveNumber + '.' + convert(varchar (max), T1.No), 
						convert(varchar (100), T2.Sort + '.' + replicate('0', 3 - len(convert(varchar (100), T1.No))) + convert(varchar (100), T1.No))
					from AdtProcedures as T1
						inner join Procedures as T2 on T2.Id = T1.ParentId
					{2}
				)
				select T1.Id, T1.ParentId, T0.RecursiveNumber, T1.[Group], T1.Description, T1.MtdReference, T5.Id as ExcUserId, T5.FllName as ExcUser,
					T6.Id as VrfUserId, T6.Fllname as VrfUser, T1.TrgDuration, T1.TrgDate, T1.ExcDuration, T1.ExcDate, T1.VrfDuration, T1.VrfDate,
					T1.Comment, T1.Sum, T1.Conclusion, Executed, Verified, T7.Description as AuditField,
					T3.DocCode + ' - ' + T3.Description as Document, T3.WebFrmFlName, T4.Description as Assertion, T1.AdtPrcStatusId,
					T8.*
				from Procedures T0 
					join AdtProcedures T1 on T0.Id = T1.Id
					join R T2 on T1.Id = T2.Id
					left join Aggregates T8 on T8.Id = T1.Id 
					left join AdtFields  T7 on T1.AdtFieldId = T7.Id
					left join vwAllDocuments  T3 on T1.DocumentId = T3.Id
					left join Assertions T4 on T1.AssertionId = T4.Id
					left join Users T5 on T1.ExcUserId = T5.Id
					left join Users T6 on T1.VrfUserId = T6.Id
              order by T0.Sort
			", userFilter, procedure, expandableFilter);
	}
}
