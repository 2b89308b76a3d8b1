/*
 * Computes a sample size from significance rate, error rate, amount, risk factor and population
 * totals. Call SetParameters first and then Calculate, which derives TlrMistake and, when that is
 * non-zero, SelectionSize.
 */
namespace Torbeto.Domain
{
    public class SelectionCalculator
    {
        /// <summary>
        /// Įvertintos rizikos faktorius
        /// </summary>
        public decimal? RFactor;

        /// <summary>
        /// klaidos tikimybės lygis
        /// </summary>
        public decimal TlrMistake;

        /// <summary>
        /// individualiai pasirenkamos vietos
        /// </summary>
        public decimal IndChcPositions;

        /// <summary>
        /// Auditorius skaičiuoja atrankos apimtis 
        /// </summary>
        public decimal? SelectionSize;

        /// <summary>
        /// fikuotas atrankos vienetų
        /// </summary>
        public int FctChcUntCount;

        /// <summary>
        /// Pasirinkimo viso
        /// </summary>
        public decimal Totality;

        private decimal _significancePercentage;
        private decimal _error;
        private decimal _tlrAmount;
        public bool SgnPrcExceededMax;
        public bool SgnPrcExceededMin;


        /// <summary>
        /// Stores every input; Calculate does not use the two exceeded flags or FctChcUntCount,
        /// which are only carried to the caller.
        /// </summary>
        public void SetParameters(decimal significancePercentage, decimal error, decimal amount, bool sgnPrcExceededMax, bool sgnPrcExceededMin, decimal? rFactor, decimal totality, decimal indChcPositions, int fctChcUntCount)
        {
            this._significancePercentage = significancePercentage;
            this._error = error;
            this._tlrAmount = amount;
            this.SgnPrcExceededMax = sgnPrcExceededMax;
            this.SgnPrcExceededMin = sgnPrcExceededMin;
            this.RFactor = rFactor;
            this.Totality = totality;
            this.IndChcPositions = indChcPositions;
            this.FctChcUntCount = fctChcUntCount;
        }

        public void Calculate()
        {
            
            // Example: 0.02 * 0.5 * 100000 = 1000; then RFactor 3, Totality 100000 and
            // IndChcPositions 20000 give 3 / 1000 * 80000 = 240. A null RFactor makes
            // SelectionSize null, and a zero TlrMistake leaves SelectionSize unchanged.
            TlrMistake = _significancePercentage * _error * _tlrAmount;
            if (TlrMistake != 0)
            {
                this.SelectionSize = this.RFactor / this.TlrMistake * (this.Totality - this.IndChcPositions);
            }          
        }
    }
}
