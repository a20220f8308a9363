/*
 * Static estimates for a planned profiling run: the profiles still to do, the time the motors need
 * to reach their start positions, how often Z returns to its safe position, and the fixed waiting
 * time, plus a text form of a millisecond duration. An axis counts its positions as (End − Start)
 * / StepSize + 1, and only an axis whose Move flag is set counts.
 */
using System;
using System.Collections.Generic;
using Suite.Device.Enums;
using Suite.Module.Motors.Models;
using Suite.Module.Profiling.ViewModels;

namespace Suite.Module.Profiling.Models
{
   public static class ProfileTimeEstimator
   {
      /// <summary>
      /// Example: X from 0 to 10 in steps of 5 gives 3 positions and Y from 0 to 5 in steps of 5
      /// gives 2, so with both axes moving, 4 cycles become 4 × 3 × 2 = 24.
      /// </summary>
      public static int EstimateNumberOfProfilesLeft(int remainingCycles, MotorSettingsViewModel motorSettings, List<MotorModel> profileMotors)
      {
         var numberOfSteps_x = Convert.ToInt32((motorSettings.EndX - motorSettings.StartX) / motorSettings.StepSizeX + 1);
         var numberOfSteps_y = Convert.ToInt32((motorSettings.EndY - motorSettings.StartY) / motorSettings.StepSizeY + 1);

         if (motorSettings.MoveXMotor)
            remainingCycles = numberOfSteps_x * remainingCycles;
         if (motorSettings.MoveYMotor)
            remainingCycles = numberOfSteps_y * remainingCycles;
         var x_pos = 0;
         var y_pos = 0;
         // y_pos ends up with the X motor's position and x_pos with the Y motor's; the formulas
         // below use them that way.
         foreach (MotorModel motor in profileMotors)
         {
            if (motor.Axis == MotorAxis.X && motorSettings.MoveXMotor)
               y_pos = motor.Position;
            if (motor.Axis == MotorAxis.Y && motorSettings.MoveYMotor)
               x_pos = motor.Position;
         }

         int steps = numberOfSteps_y * numberOfSteps_x;
         int count = 0;
         // Counts the grid positions still to visit. With 3 X and 2 Y positions (6 steps), Y one
         // step past StartY and X one step past StartX, the count is 6 − (1 × 3 + 1) = 2. With
         // only X moving, EndX 10, position 5 and step 5 give 2. With neither axis moving, one is
         // added to the cycles instead.
         if (motorSettings.MoveXMotor && motorSettings.MoveYMotor)
            count = steps - ((x_pos - motorSettings.StartY) / motorSettings.StepSizeY * numberOfSteps_x + (y_pos - motorSettings.StartX) / motorSettings.StepSizeX);
         else if (motorSettings.MoveXMotor)
            count = (motorSettings.EndX - y_pos) / motorSettings.StepSizeX + 1;
         // Scanning Y alone counts the Y positions left, as the X branch does for X.
         else if (motorSettings.MoveYMotor)
            count = (motorSettings.EndY - x_pos) / motorSettings.StepSizeY + 1;
         else
            remainingCycles++;
         

         remainingCycles += count;
         return remainingCycles;
      }

      /// <summary>
      /// Adds up each motor's distance converted to time: Z to the safe position, and X and Y to
      /// their start positions when they move. Math.Abs is applied to the total.
      /// </summary>
      public static double EstimateTimeFromActualPositionToStartPosition(List<MotorModel> profileMotors, int safe, MotorSettingsViewModel motorSettings)
      {
         double timeFromActualPositionToStartPosition = 0;
         foreach (MotorModel motor in profileMotors)
         {
            if (motor.Axis == MotorAxis.Z)
               timeFromActualPositionToStartPosition += motor.ConvertFromDistanceToTime(motor.Position - safe);
            if (motor.Axis == MotorAxis.X && motorSettings.MoveXMotor)
               timeFromActualPositionToStartPosition += motor.ConvertFromDistanceToTime(motor.Position - motorSettings.StartX);
            if (motor.Axis == MotorAxis.Y && motorSettings.MoveYMotor)
               timeFromActualPositionToStartPosition += motor.ConvertFromDistanceToTime(motor.Position - motorSettings.StartY);
         }
         return Math.Abs(timeFromActualPositionToStartPosition);
      }

      /// <summary>
      /// Multiplies by the position count of each moving axis, e.g. 2 returns with 3 X positions
      /// and 2 Y positions give 12.
      /// </summary>
      public static int EstimateNumberOfZMovementsBeforeProfiling(int numberOfTimeZMustReturnToSafe, MotorSettingsViewModel motorSettings)
      {
         if (motorSettings.MoveXMotor)
            numberOfTimeZMustReturnToSafe = Convert.ToInt32((motorSettings.EndX - motorSettings.StartX) / motorSettings.StepSizeX + 1) * numberOfTimeZMustReturnToSafe;
         if (motorSettings.MoveYMotor)
            numberOfTimeZMustReturnToSafe = Convert.ToInt32((motorSettings.EndY - motorSettings.StartY) / motorSettings.StepSizeY + 1) * numberOfTimeZMustReturnToSafe;

         return numberOfTimeZMustReturnToSafe;
      }

      /// <summary>
      /// Inputs are multiplied by 1000, so seconds go in and milliseconds come out. Example: 10
      /// measurements × 2 replicates = 20, × (1 + 2) s = 60000 ms, plus a 5 s delay × 4 cycles =
      /// 20000 ms, giving 80000.
      /// </summary>
      public static double EstimateStaticWaitTime(int replicates, double waitBeforeMeasures, double measurePeriods, double delayBetween, int remainingCycles, int numberOfMeasurementsWithoutReplicates)
      {
         double duration = 0;
         int numberOfMeasurements = numberOfMeasurementsWithoutReplicates * replicates;
         return duration + numberOfMeasurements * ((waitBeforeMeasures + measurePeriods) * 1000) + delayBetween * 1000 * remainingCycles;
      }

      /// <summary>
      /// Days are folded into hours and seconds are dropped: 90061000 ms gives "Duration ~ 25 hours
      /// and 1 minute", and under a minute with no hours gives "less than 1 minute".
      /// </summary>
      public static string GetEstimatedTime(double duration)
      {
         var t = TimeSpan.FromMilliseconds(duration);
         string estimatedTime = "Duration ~ ";
         if (((t.Hours + (t.Days * 24))) > 0)
            estimatedTime += ((t.Hours + (t.Days * 24))) + " hours and ";
         if (((t.Hours + (t.Days * 24))) == 0 && t.Minutes == 0)
            estimatedTime += "less than 1 minute";
         else
         {
            estimatedTime += t.Minutes + " minute";
            if (t.Minutes > 1)
               estimatedTime += "s";
         }

         return estimatedTime;
      }
   }
}
