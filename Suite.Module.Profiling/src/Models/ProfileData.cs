namespace Suite.Module.Profiling.Models
{
   /// <summary>
   /// A record represents a measurement of a profile of a sensor
   /// </summary>
   public class ProfileData
   {
      /// <summary>
      /// Shifted by the zero-depth amount in VisualizeViewModel.Refresh.
      /// </summary>
      public long MotorDepth { get; set; }
      
      public long MotorXPosition { get; set; }

      public long MotorYPosition { get; set; }

      public double XCalibrated { get; set; }

      public double XUnCalibrated { get; set; }

      public double StandardDeviation { get; set; }

      public long Cycle { get; set; }

      public string Time { get; set; }
   }
}
