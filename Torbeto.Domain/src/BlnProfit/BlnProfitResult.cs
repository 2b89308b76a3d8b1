/*
 * Container for the report lines that BlnProfitCalculator produces.
 */
using System.Collections.Generic;

namespace Torbeto.Domain.BlnProfit
{
    public class BlnProfitResult
    {
        /// <summary>
        /// Creates an empty list up front, so Calculate can add lines without a null check.
        /// </summary>
        public BlnProfitResult()
        {
            BlnProfitReportLines = new List<BlnProfitReportLine>();
        }

        public List<BlnProfitReportLine> BlnProfitReportLines { get; set; }
    }
}
