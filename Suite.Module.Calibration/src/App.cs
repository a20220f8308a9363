/*
 * WPF application class for the calibration module; it adds no members.
 */
using System.Windows;

namespace Suite.Module.Calibration
{
	public class App : Application
	{
	}
}
