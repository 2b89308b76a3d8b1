/*
 * Looks up one BlnProfit line by id and adds two money totals worked out in SQL: what its accounts
 * held before corrections, and the corrections posted to them. Find sends the query built by
 * SqlFindBalanceProfitLine to DbServer.Main and maps the returned row, or returns null when none
 * comes back.
 */
using System.Linq;
using Torbeto.Domain;
using LantaVio;

namespace Torbeto.Repository.MsSql
{
    public class BalanceProfitRepository : IBalanceProfitRepository
    {
        public BalanceProfitLine Find(int balanceProfitId)
        {
            // A null row gives null below. Because the query inner-joins the aggregated totals, a
            // BlnProfit line that no account points at through Accounts.BlnProfitId also yields no
            // row, even though the line itself exists.
            var row = DbServer.Main.GetDataRow(SqlFindBalanceProfitLine(balanceProfitId));
            if (row != null)
                return new BalanceProfitLine
                {
                    Id = row["Id"].ToInt().Value,
                    ParentId = row["ParentId"].ToInt(),
                    No = row["No"].ToString(),
                    Name = row["Name"].ToString(),

                    AmountBeforeCorections = row["AmountBefore"].ToDec(),
                    AmountCorections = row["AmountCorections"].ToDec(),
                    Debit = row["Debit"].ToBl()
                };

            return null;
        }

        /// <summary>
        /// Amounts stacks every value per account in one of two columns. IntBalance, both
        /// ClnCorrection columns and the monthly Debit and Credit all go into the first column with
        /// a plus sign. Each CrcAmount goes into the second column, positive on AccountId and
        /// negative on CrcCrsAccountId. For example, 30 posted from account A to B adds 30 to A and
        /// -30 to B, and if both belong to one line its corrections net to 0. The unqualified Id in
        /// the where clause resolves to BlnProfit.Id.
        /// </summary>
        private string SqlFindBalanceProfitLine(int blnProfitId)
        {
            return DomainHelpers.Args(@"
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
	            BalanceLineProfit(BlnProfitId, AmountBefore, AmountCorections) as -- Agreguotos saskaitu sumos ir agreguotos korekciju sumos
	            (
		            select T2.BlnProfitId, sum(T1.AmountBefore), sum(T1.AmountCorections)	
		            from Amounts T1
			            join Accounts T2 on T2.Id = T1.AccountId
		            where T2.BlnProfitId is not null 
		            group by T2.BlnProfitId
 	            )
 	            
 	            select T1.Id, T1.ParentId, T1.No, T1.Name, T2.AmountBefore, T2.AmountCorections, T1.Debit
 	            from BlnProfit T1
 					inner join BalanceLineProfit T2 on  T2.BlnProfitId = T1.Id
 				where Id = {0}
 		    ", blnProfitId.ToSql());
        }
    }
}
