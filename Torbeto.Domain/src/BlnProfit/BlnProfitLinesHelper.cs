/*
 * Classifies a BlnProfitLineTypes value as credit or not.
 */
using Torbeto.Domain.Types;
using System;

namespace Torbeto.Domain.BlnProfit
{
    public static class BlnProfitLinesHelper
    {
        /// <summary>
        /// True only for PorpertyAndLiabilities; every other value of the enum returns false.
        /// </summary>
        public static Boolean IsCredit(BlnProfitLineTypes type)
        {
            return type == BlnProfitLineTypes.PorpertyAndLiabilities;
        }
    }
}
