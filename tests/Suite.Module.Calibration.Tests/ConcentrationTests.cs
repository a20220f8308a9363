using Suite.Infrastructure.Tests;
using Suite.Module.Calibration.Helpers;
using Suite.Module.Calibration.ViewModels;
using Xunit;

namespace Suite.Module.Calibration.Tests
{
    /// <summary>
    /// The concentration table of a gas sensor's calibration, whose view model the table's view
    /// gets through the resolver.
    /// </summary>
    public class ConcentrationTests
    {
        [Fact]
        public void TheTableGivesTheDissolvedGasOrItsPartialPressureInTheUnitChosen()
        {
            var table = ProgramAssemblies.Resolver.Get<ConcentrationViewModel>();
            table.SetCalculatorType(CalculatorType.O2);
            table.Temperature = 20;

            // Air-saturated fresh water at 20 °C and 1013.25 mbar.
            table.SelectedOutputUnit = "µmol/L";
            Assert.Equal(284.14, table.Concentration, 0.05);
            table.SelectedOutputUnit = "mg/L";
            Assert.Equal(9.09, table.Concentration, 2);
            // The oxygen's share of the pressure of the water-saturated air.
            table.SelectedOutputUnit = "Torr";
            Assert.Equal(155.5, table.Concentration, 1);
            table.Salinity = 35;
            table.SelectedOutputUnit = "µmol/L";
            Assert.Equal(231.0, table.Concentration, 0.3);

            table.SetCalculatorType(CalculatorType.H2S);
            table.Salinity = 0;
            table.SelectedOutputUnit = "µg/L";
            Assert.Equal(table.OutputItems[3], table.SelectedOutputUnit);
            table.SelectedOutputUnit = "µmol/L";
            var micromolar = table.Concentration;
            table.SelectedOutputUnit = "µg/L";
            Assert.Equal(micromolar * 34.08, table.Concentration, 0);
        }
    }
}
