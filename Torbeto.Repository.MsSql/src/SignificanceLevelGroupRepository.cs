/*
 * Reads significance level groups from SgnLvlGroups, either one group by Id or all of them, and
 * maps each row to a SignificanceLevelGroup through a shared Create method.
 */
using Torbeto.Domain;
using LantaVio;
using System.Collections.Generic;
using System.Data;

namespace Torbeto.Repository.MsSql
{
    public class SignificanceLevelGroupRepository : ISignificanceLevelGroupRepository
    {
        /// <summary>
        /// The id is passed through ToSql before DomainHelpers.Args places it into the {0} slot of
        /// the query text; when no row comes back, null is returned.
        /// </summary>
        public SignificanceLevelGroup Find(int sgnLvlGroupId)
        {
            DataRow dr = DbServer.Main.GetDataRow(DomainHelpers.Args(@"
                                        Select Id, No, Description, MinRate, MaxRate, IntAmount, IntSgnLvlRate 
                                        from SgnLvlGroups
                                        where Id = {0}", sgnLvlGroupId.ToSql()));
            if (dr != null)
            {
                return Create(dr);
            }
            return null;
        }

        /// <summary>
        /// Shared by Find and FindAll, so both read the same columns in the same way.
        /// </summary>
        private SignificanceLevelGroup Create(DataRow dr)
        {
            return new SignificanceLevelGroup
            {
                Id = dr["Id"].ToInt().Value,
                No = dr["No"].ToString(),
                Description = dr["Description"].ToString(),
                MinRate = dr["MinRate"].ToDec(),
                MaxRate = dr["MaxRate"].ToDec(),
                IntAmount = dr["IntAmount"].ToDec(),
                IntSgnLvlRate = dr["IntSgnLvlRate"].ToDecimal()
            };
        }

        /// <summary>
        /// Returns one group per row, in the order the database gives them.
        /// </summary>
        public List<SignificanceLevelGroup> FindAll()
        {
            List<SignificanceLevelGroup> items = new List<SignificanceLevelGroup>();
            var dt = DbServer.Main.GetDataTable(@"
                                                    Select Id, No, Description, MinRate, MaxRate, IntAmount, IntSgnLvlRate 
                                                    from SgnLvlGroups");
            for (int x = 0; x < dt.Rows.Count; x++)
            {
                items.Add(Create(dt.Rows[x]));
            }
            return items;
        }
    }
}
