/*
 * Wraps initial-amount rows; the constructor starts with an empty list, so callers can add to it
 * at once.
 */
using System.Collections.Generic;

namespace Torbeto.Domain.SgnLvlGroup
{
    public class SgnLvlGroupInitialAmountResult
    {
        public List<SgnLvlGroupInitialAmount> SgnLvlGroupInitialAmounts { get; set; }
        public SgnLvlGroupInitialAmountResult()
        {
            SgnLvlGroupInitialAmounts = new List<SgnLvlGroupInitialAmount>();
        }
    }
}
