/*
 * Pairs a SlopeCalculation with a motor Z depth; the constructor sets only the calculation, so
 * MotorZDepth stays 0 until it is assigned.
 */
using Telerik.Windows.Controls.ChartView;
using Suite.ServiceAgent;

namespace Suite.Module.SlopeExperiment.Models
{
    public class SlopeCalculationHelper
    {
        public SlopeCalculationHelper(SlopeCalculation calc)
        {
            CalculationHelper = calc;
        }

        public SlopeCalculation CalculationHelper { get; set; }

        public int MotorZDepth { get; set; }
    }
}
