/*
 * Plain data record pairing a chamber's rate with its average concentration and the brush used to
 * draw it.
 */
using System.Windows;
using System.Windows.Media;
using Duration = System.Windows.Duration;
using DoubleAnimation = System.Windows.Media.Animation.DoubleAnimation;

namespace Suite.Module.RateExperiment.Models
{
	public class RateVSConcentration
	{
		public string ChamberName;

		public double Rate;

		public double AverageConcentration;

		public Brush Color;
	}
}
