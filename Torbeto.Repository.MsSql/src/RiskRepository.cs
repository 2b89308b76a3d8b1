/*
 * Serves a fixed in-memory set of six risk levels instead of reading a table: RiskRepository reads
 * the static Risks.All array, whose order matches each entry's Id.
 */
using System.Collections.Generic;
using System.Linq;
using Torbeto.Domain;

namespace Torbeto.Repository.MsSql
{
    public class RiskRepository : IRiskRepository
    {
        public Risk Find(int id)
        {
            // The id is used as an array index, which works because each entry's Id equals its
            // position; an id outside 0 to 5 throws IndexOutOfRangeException.
            return Risks.All[id];
        }

        public List<Risk> FindAll()
        {
            // ToList builds a new list on each call, so adding or removing items in it leaves
            // Risks.All unchanged.
            return Risks.All.ToList();
        }
    }

    class Risks
    {
        /// <summary>
        /// NotAssessed is the only entry whose RiskLevel (-1) differs from its Id, placing it below
        /// every assessed level from 1 to 5.
        /// </summary>
        public static Risk NotAssessed = new Risk { Id = 0, Description = "Nevertinama", RiskLevel = -1 };
        public static Risk VeryLow = new Risk { Id = 1, Description = "Labai žemas", RiskLevel = 1 };
        public static Risk Low = new Risk { Id = 2, Description = "Žemas", RiskLevel = 2 };
        public static Risk Average = new Risk { Id = 3, Description = "Vidutinis", RiskLevel = 3 };
        public static Risk High = new Risk { Id = 4, Description = "Aukštas", RiskLevel = 4 };
        public static Risk VeryHigh = new Risk { Id = 5, Description = "Labai aukštas", RiskLevel = 5 };
        
        public static Risk[] All = new[] { NotAssessed, VeryLow, Low, Average, High, VeryHigh};
    }
}
