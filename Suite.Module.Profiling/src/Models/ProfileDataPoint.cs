/*
 * A Telerik scatter chart point that also carries a tooltip text and a standard deviation.
 */
using Telerik.Charting;

namespace Suite.Module.Profiling.Models
{
   public class ProfileDataPoint : ScatterDataPoint
   {
      public string ToolTip { get; set; }

      public double StandardDeviation { get; set; }
   }
}
