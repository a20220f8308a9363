/*
 * Holds the input of one profile analysis: a depth range, zone limits, a boundary condition with
 * top and bottom concentration and flux, and a list of settings for sub-ranges of that depth.
 */
using System.Collections.ObjectModel;

namespace Suite.Module.Profiling.Models
{
   public class AnalysisSettings
   {
      public AnalysisSettings()
      {
         // Created here so a new object starts with an empty list rather than null; the public
         // setter can still replace it.
         DsAndThetaAnalysisSettings = new ObservableCollection<DsAndThetaAnalyseSettings>();
      }
      public string Sensor { get; set; }
      public string Name { get; set; }
      public string Description { get; set; }
      public long ProfileId { get; set; }
      public long ProfileAnalyseSettingsId { get; set; }
      public long StartDepth { get; set; }
      public long EndDepth { get; set; }
      public long MaxZones { get; set; }
      public long MinWidthZone { get; set; }
      public string BoundaryCondition { get; set; }
      public float BottomConcentration { get; set; }
      public float TopConcentration { get; set; }
      public float TopFlux { get; set; }
      public float BottomFlux { get; set; }

      public ObservableCollection<DsAndThetaAnalyseSettings> DsAndThetaAnalysisSettings { get; set; } 
   }

   /// <summary>
   /// One sub-range entry of that list, with its own bounds, porosity, diffusion coefficient, zone
   /// count and concentration.
   /// </summary>
   public class DsAndThetaAnalyseSettings
   {
      public long Id { get; set; }
      public long Start { get; set; }
      public long End { get; set; }
      public float Porosity { get; set; }
      public float DiffusionCoefficient { get; set; }
      public long Zones { get; set; }
      public float Concentration { get; set; }
      public string Formular { get; set; }
   }
}
