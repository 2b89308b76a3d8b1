/*
 * Holds the evaluation rows returned by SgnLvlGroupsCalculator; the constructor starts an empty
 * list.
 */
using System.Collections.Generic;

namespace Torbeto.Domain.SgnLvlGroup
{
    public class SgnLvlGroupsResult
    {
        public List<SgnLvlGroupEvaluation> SgnLvlGroups { get; set; }

        public SgnLvlGroupsResult()
        {
            SgnLvlGroups = new List<SgnLvlGroupEvaluation>();
        }
    }
}
