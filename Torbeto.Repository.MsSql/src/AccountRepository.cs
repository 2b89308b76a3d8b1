/*
 * Loads accounts from SQL Server through the session-bound DbServer.Main connection, building each
 * query as formatted SQL text. Find runs one two-statement batch: the first result set holds the
 * account's fields and correction sums, the second its monthly debit and credit turnover.
 * FindByFullCode turns a dotted hierarchical code into an Id with a recursive query and then calls
 * Find, so it makes two round trips. IsAccountInGroup resolves the group through FindByFullCode,
 * then checks with a second recursive query whether the account lies anywhere below that group in
 * the parent tree.
 */
using LantaVio;
using Torbeto.Domain;
using System.Data;

namespace Torbeto.Repository.MsSql
{
    /// <summary>
    /// Holds no state; every call reads through DbServer.Main, so it needs an HTTP session from
    /// which DbServer.Connect can take the database name and credentials.
    /// </summary>
    public class AccountRepository : IAccountRepository
    {
        public Account Find(int accountId)
        {
            DataSet ds = DbServer.Main.GetDataSet(SqlAccountData(accountId));
            // An unknown Id gives an empty first table, so null is returned before any column is
            // read.
            if (ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0) return null;
            DataRow drAccount = ds.Tables[0].Rows[0];
            // ToDec and ToInt0 turn NULL into 0, ToInt keeps NULL as null, and ToBl makes NULL
            // false. The two correction columns come from the Q1 and Q2 sums, which are NULL when
            // no AccAnlData rows match, so they read as 0 here.
            Account account = new Account 
            { 
                Id = accountId, 
                No = drAccount["No"].ToString(),
                Name = drAccount["Name"].ToString(),
                InitialBalance = drAccount["IntBalance"].ToDec(),
                EndBalance = drAccount["EndBalance"].ToDec(),
                ClientCorrectionsCredit = drAccount["ClnCorrectionC"].ToDec(),
                ClientCorrectionsDebit = drAccount["ClnCorrectionD"].ToDec(),
                AccountCorrections = drAccount["ThisAccountCorrections"].ToDec(),
                OtherAcountCorrections = drAccount["OtherAccountCorrections"].ToDec(),
                SlcClcComment = drAccount["SlcClcComment"].ToString(), 
                SlcClcConclusion = drAccount["SlcClcConclusion"].ToString(),
                BlnProfitId = drAccount["BlnProfitId"].ToInt(), 
                Debit = drAccount["Debit"].ToBl(),
                Accumulative = drAccount["Accumulative"].ToBl(),                 
                FctChcUntCount = drAccount["FctChcUntCount"].ToInt0(),
                IndChcPositions = drAccount["IndChcPositions"].ToDec(),
                SgnDstEvaluationId = drAccount["SgnDstEvaluationId"].ToInt(), 
            };

            if (ds.Tables.Count == 2 || ds.Tables[1].Rows.Count > 0)
            {
                DataRowCollection drMonths = ds.Tables[1].Rows;
                // Row i is the i-th month in MonthId order, so the row's position decides which
                // MonthsTurnovers slot is filled, not its MonthId. For example, if only months 3
                // and 4 are stored, they land in slots 0 and 1.
                for (int i = 0; i < drMonths.Count; i++)
                {
                    MonthTurnover monthTurnover = new MonthTurnover();
                    monthTurnover.Credit = drMonths[i]["MonthCredit"].ToDec();
                    monthTurnover.Debit = drMonths[i]["MonthDebit"].ToDec();
                    account.MonthsTurnovers[i] = monthTurnover;
                }
            }

            return account;
        }

        public Account FindByFullCode(string fullCode)
        {
            // GetDataRow returns the first row or null, so an unknown code returns null without
            // calling Find.
            DataRow drAccount = DbServer.Main.GetDataRow(SqlAccountIdByFullCode(fullCode));
            if (drAccount == null) return null;
            // The Id column comes from Accounts.Id through the FullCode query, and .Value unwraps
            // the nullable result of ToInt.
            return Find(drAccount["Id"].ToInt().Value);
        }

        /// <summary>
        /// Returns false when the group code matches no account. Otherwise it returns true only
        /// when the recursive query finds account.Id among the group's descendants at any depth.
        /// The group itself does not count, because the query starts from its direct children, so
        /// passing the group's own account gives false.
        /// </summary>
        public bool IsAccountInGroup(Account account, string groupAccountFullCode)
        {
            Account groupAccount = FindByFullCode(groupAccountFullCode);
            if (groupAccount == null) return false;
            DataRow drResult = DbServer.Main.GetDataRow(SqlIsAccountInGroup(account.Id, groupAccount.Id));
            return drResult == null ? false : true;
        }

        /// <summary>
        /// Q1 sums the correction amounts booked on this account, and Q2 negates the sum of the
        /// amounts where this account is the cross account. Each aggregate without GROUP BY returns
        /// exactly one row, so the cross joins keep the single Accounts row, and a missing Id still
        /// leaves the first result set empty. The semicolon starts a second select, which
        /// GetDataSet fills into a second table.
        /// </summary>
        private string SqlAccountData(int accountId)
        {
            return string.Format(
                @"
                with Q1 (ThisAccountCorrections) as
				(
					select sum(isnull(CrcAmount, 0))
					from AccAnlData
					where AccountId = {0}
				),
				Q2 (OtherAccountCorrections) as
				(
					select -sum(isnull(CrcAmount, 0))
					from AccAnlData
					where CrcCrsAccountId = {0}
				)

                select T1.No, T1.Name, T1.IntBalance, T1.EndBalance, T1.ClnCorrectionD, T1.ClnCorrectionC,
                    Q1.ThisAccountCorrections, Q2.OtherAccountCorrections, T1.SlcClcComment, T1.SlcClcConclusion,
                    T1.BlnProfitId, T1.Debit, T1.Accumulative, T1.SgnDstEvaluationId, T1.FctChcUntCount, T1.IndChcPositions
                from Accounts T1 
                    cross join Q1 
                    cross join Q2
                where T1.Id = {0}

                ;select Debit MonthDebit, Credit MonthCredit
						from accMonthTrnDC
						where AccountId = {0}
                        order by MonthId
                ",
                accountId);
        }

        /// <summary>
        /// Builds each account's full code by walking down from the root accounts (ParentId null),
        /// joining the parent's code and the child's code with a dot. For example, root 2, child 41
        /// and grandchild 1 give 2.41.1. The convert gives the anchor and recursive parts the same
        /// varchar(30) type, so longer paths are cut at 30 characters. The input is quoted by
        /// ToSql, which doubles single quotes.
        /// </summary>
        private string SqlAccountIdByFullCode(string fullCode)
        {
            return string.Format(@"
                with FullCode (Id, ParentId, FllCode) as
				(
					select Id, ParentId, convert(varchar(30), Code)
					from Accounts
					where ParentId is null
					union all
					select T1.Id, T1.ParentId, convert(varchar(30), T2.FllCode + '.' + T1.Code)
					from Accounts T1
						join FullCode T2 on T2.Id = T1.ParentId
				)

                select * from FullCode where FllCode = {0}
                ",
                fullCode.ToSql());
        }

        /// <summary>
        /// Placeholder {1} is the group and {0} is the account. The anchor takes the group's direct
        /// children and each recursion adds the next level down, so the final select returns a row
        /// only when the account is a descendant of the group.
        /// </summary>
        private string SqlIsAccountInGroup(int accountId, int accountGroupId)
        {
            return string.Format(@"
                with ChildAccounts (ChildAccountId) as
				(
					select T2.Id
					from Accounts T1
                        inner join Accounts T2 on T1.Id = T2.ParentId
					where T1.Id = {1}
					union all
					select T2.Id
					from ChildAccounts T1
                        inner join Accounts T2 on T1.ChildAccountId = T2.ParentId
				)

                select * from ChildAccounts where ChildAccountId = {0}
                ",
                accountId.ToSql(), accountGroupId.ToSql());
        }
    }
}
