/*
 * Numeric box whose small, medium and large steps are 0.01, 0.1 and 1.
 */
namespace Optimum.Library
{
    public class PercentBox : NumericBox
    {
        public PercentBox()
        {
            SmallStep = 0.01m;
            MediumStep = 0.1m;
            LargeStep = 1m;
        }
    }
}
