/*
 * Comment categories, each with a Description attribute holding its display text. Several display
 * texts differ from the member names, e.g. StartExperiment shows "Experiment Started".
 */
using System.ComponentModel;
namespace Suite.Infrastructure.Enums
{
    public enum CommentType
    {
        [Description("Experiment Started")]
        StartExperiment,
        /// <summary>
        /// ToString returns "Instruments"; reflection on DescriptionAttribute is needed to get
        /// "Devices".
        /// </summary>
        [Description("Devices")]
        Instruments,
        [Description("Calibration")]
        Calibration,
        [Description("Photo")]
        Photo,
        [Description("Photo Calculation")]
        PhotoCalculation,
        [Description("Logger")]
        Logger,
        [Description("Logger Session")]
        LoggerExperiment,
        [Description("Rate")]
        Rate,
        [Description("Profiling")]
        Profiling,
        [Description("Profile Experiment")]
        ProfileExperiment,
        [Description("Profile")]
        Profile,
        [Description("Profiling Analysis")]
        ProfilingAnalysis,
        [Description("General")]
        General,
        [Description("UniCam")]
        UniCam
    }
}
