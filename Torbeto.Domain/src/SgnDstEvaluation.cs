/*
 * Represents an evaluation node in a tree built from ParentId and Childs, carrying InbRskLevel and
 * CntRskLevel risks, and turns them into risk factors. CalculateRFactors multiplies the two levels
 * into a CombainedSignificantRisk, whose RFactor then seeds a NessasaryAssertion; each class maps
 * its value to one of five description bands.
 */
using System.Collections.Generic;

namespace Torbeto.Domain
{
    public class SgnDstEvaluation
    {
        public int Id;
        public int? ParentId;
        public string Number;
        public bool IsGroup;
        public string Name;
        public string Description;
        public string HdrDescription;
        public bool RskLvlEstimated;
        public string InbComment;
        public string InbConclusion;
        public Risk InbRskLevel;
        public string CntComment;
        public string CntConclusion;
        public Risk CntRskLevel;
        public int No;
        public int Order;


        public RFactors CalculateRFactors()
        {
            RFactors r = new RFactors();
            // Both risks must be set with an Id above 0; otherwise both factors stay null and
            // callers must check for that.
            if (this.InbRskLevel != null && this.CntRskLevel != null && this.InbRskLevel.Id > 0 && this.CntRskLevel.Id > 0)
            {
                r.CombainedSignificantRisk = new CombainedSignificantRisk(InbRskLevel.RiskLevel * CntRskLevel.RiskLevel);
                r.NessasaryAssertion = new NessasaryAssertion(r.CombainedSignificantRisk.RFactor);
            }
            return r;
        }

        public List<SgnDstEvaluation> Childs = new List<SgnDstEvaluation>();
    }

    public class RFactors
    {
        public CombainedSignificantRisk CombainedSignificantRisk;
        public NessasaryAssertion NessasaryAssertion;
    }

    public class CombainedSignificantRisk
    {
        private decimal _CombinedRisk;
        public CombainedSignificantRisk(decimal combinedRisk)
        {
            this._CombinedRisk = combinedRisk;
        }

        public decimal CombinedRisk
        {
            get
            {
                return _CombinedRisk;
            }
        }
        public string Description
        {
            get
            {
                // The bands break at 6, 11, 16 and 21 on the combined value.
                if (_CombinedRisk < 6) return "Labai žema";
                else if (_CombinedRisk < 11) return "Žema";
                else if (_CombinedRisk < 16) return "Vidutinė";
                else if (_CombinedRisk < 21) return "Aukšta";
                else return "Labai aukšta";
            }
        }

        public decimal RFactor
        {
            get
            {
                // Example: combined 6 gives 2.88 - 0.6912 = 2.1888, and combined 25 gives 0. The
                // value 1 is special-cased to 2.88, where the formula would give 2.7648.
                if (_CombinedRisk == 1)
                    return 2.88M;
                else
                    return 2.88M - _CombinedRisk * 11.52M / 100;
            }
        }
    }

    public class NessasaryAssertion
    {
        private decimal _CmbSgnRFactor;
        
        public NessasaryAssertion(decimal cmbSgnRFactor)
        {
            _CmbSgnRFactor = cmbSgnRFactor;
        }

        public decimal RFactor
        {
            get
            {
                // Complements the combined factor: 2.1888 gives 0.8112, which falls in the lowest
                // band below 1.
                return 3 - _CmbSgnRFactor;
            }
        }

        public string Description
        {
            get
            {
                if (RFactor < 1) return "Labai žemas";
                else if (RFactor < 1.4M) return "Žemas";
                else if (RFactor < 2.2M) return "Vidutinis";
                else if (RFactor < 2.85M) return "Aukštas";
                else return "Labai aukštas";
            }

        }
    }
}
