using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using log4net;
using Suite.Module.Calibration.ViewModels;
using Suite.Module.Calibration.ViewModels.DataViewModels;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Suite.Module.Calibration.Views
{
	/// <summary>
	/// Interaction logic for CalibrationSettings.xaml
	/// </summary>
	public partial class CalibrationSettings : UserControl
	{
		private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private ACalibrationViewModel previousViewModel;

		public CalibrationSettings()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Routes the edited row to the matching view model; both BriteZa row types go to the BriteZa
		/// path, all others to the N path.
		/// </summary>
		private void calibratoinGridView_RowEditEnded(object sender, GridViewRowEditEndedEventArgs e)
		{
			if (e.NewData != null)
			{
				// Exact type comparison, so subclasses of these row types fall through to
				// EditComment.
				if (e.NewData.GetType() == typeof(BriteZaCalibrationDataViewModel))
				{
					EditBriteZaComment(e.NewData);
					return;
				}
				if (e.NewData.GetType() == typeof(BriteZaTwoPointCalibrationDataViewModel))
				{
					EditBriteZaComment(e.NewData);
					return;
				}
				EditComment(e.NewData);
			}
			else
			{
				Log.Error("e.NewData was == null ?");
			}
		}

		/// <summary>
		/// The row edit can finish after the grid's DataContext was cleared, so the view model
		/// stored on that change is used instead.
		/// </summary>
		private void EditBriteZaComment(object newData)
		{
			// Throws InvalidCastException if the DataContext is a different view model type.
			var vm = (SensorBriteZaCalibrationViewModel)this.DataContext;
			if (vm == null)
			{
			    if (previousViewModel != null)
			    {
			        vm = (SensorBriteZaCalibrationViewModel) previousViewModel;
			    }
			    else
			    {
			        Log.Error("DataContext and ViewModel (previousViewModel was == null ?");
			    }
			}

			// If both DataContext and previousViewModel are null, vm stays null and the update
			// call below throws when Calibration is set.
			var data = (ICalibrationDataViewModel)newData;

			// if you scroll around to quickly the view might hav empty cells that can mess up data since VM still conatins old calibration data
			if (data?.Calibration != null)
			{
				vm.UpdateCalibrationData(data.Calibration);
			}
		}

		/// <summary>
		/// Same fallback as EditBriteZaComment, for the N-sensor view model.
		/// </summary>
		private void EditComment(object newData)
		{
			var vm = (SensorNCalibrationViewModel)this.DataContext;
			if (vm == null)
			{
				if (previousViewModel != null)
				{
					vm = (SensorNCalibrationViewModel)previousViewModel;
				}
				else
				{
					Log.Error("DataContext and ViewModel (previousViewModel was == null ?");
				}
			}

			var data = (ICalibrationDataViewModel)newData;

			// if you scroll around to quickly the view might hav empty cells that can mess up data since VM still conatins old calibration data
			if (data?.Calibration != null)
			{
				vm.UpdateCalibrationData(data.Calibration);
			}
		}

		//If the VM is not the active view (but the previos one is still stored for a little while) 
		//changes to the data grid might cause issue due to synching issues,
		//the calibration files are not up to date when a user tries to "Update" a calibration-file (editing a comment e.g.) due to
		//"old" view remains used when row in grid is clicked
		private void CalibratoinGridView_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Only the DataContext property matters; the comparison ignores case.
			if (e.Property.Name.ToLower() == "datacontext")
			{
				// Remembers the outgoing view model only when the context is cleared; OldValue is
				// assumed non-null whenever NewValue is null.
				if ((e.NewValue == null) && (e.OldValue.GetType() == typeof(SensorNCalibrationViewModel)))
				{
					this.previousViewModel = (SensorNCalibrationViewModel)e.OldValue;
				}
				if ((e.NewValue == null) && (e.OldValue.GetType() == typeof(SensorBriteZaCalibrationViewModel)))
				{
					this.previousViewModel = (SensorBriteZaCalibrationViewModel)e.OldValue;
				}
			}
		}
	}
}
