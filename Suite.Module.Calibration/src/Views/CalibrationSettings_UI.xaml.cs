using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using log4net;
using Suite.Module.Calibration.ViewModels;
using Suite.Module.Calibration.ViewModels.DataViewModels;
using Telerik.Windows.Controls;

namespace Suite.Module.Calibration.Views
{
    /// <summary>
    /// Interaction logic for CalibrationSettings_UI.xaml
    /// </summary>
    public partial class CalibrationSettings_UI : UserControl
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public CalibrationSettings_UI()
        {
            InitializeComponent();
        }

        // All changes to the comment cell are pushed immediately to the ViewModel and Calibration
        private void calibratoinGridView_RowEditEnded(object sender, GridViewRowEditEndedEventArgs e)
        {
            try
            {
                if (e.NewData != null)
                {                    
                    // GetType() equality matches the exact type only, not derived types.
                    if (e.NewData.GetType() == typeof(BriteZaCalibrationDataViewModel))
                    {
                        EditBriteZaComment( e.NewData );
                    }
                    else if (e.NewData.GetType() == typeof(BriteZaTwoPointCalibrationDataViewModel))
                    {
                        EditBriteZaComment( e.NewData );
                    }
                    else
                    {
                        EditComment( e.NewData );
                    }
                }
                else
                {
                    Log.Error("e.NewData was == null ?");
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions are logged and swallowed so a failed comment update does not bring
                // down the grid edit.
                Log.Error(ex);
            }
        }



        /// <summary>
        /// Pushes the edited row's calibration to the BriteZa view model, falling back to the last
        /// view model seen before DataContext was cleared.
        /// </summary>
        private void EditBriteZaComment(object newData)
        {
            // A DataContext of another type makes this cast throw before the try block, so the
            // exception is not caught here.
            var viewModel = (SensorBriteZaCalibrationViewModel)DataContext;
            try
            {
                if (viewModel == null)
                {
                    // Check if the datacontext == null because of a dataprovider changed event
                    if (previousViewModel != null)
                    {
                        viewModel = (SensorBriteZaCalibrationViewModel)previousViewModel;
                    }                    
                    else
                    {
                        Log.Error("DataContext and ViewModel (previousViewModel was == null ?");
                    }
                }
                // A row that does not implement ICalibrationDataViewModel makes this cast throw,
                // which the catch below logs.
                var x = (ICalibrationDataViewModel)newData;
                if (x?.Calibration != null)
                {
                    // If both DataContext and previousViewModel are null, viewModel is still null
                    // here and the call throws into the catch.
                    viewModel.UpdateCalibrationData(x.Calibration);
                }
            }
            catch (System.Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// Same flow as EditBriteZaComment, for SensorNCalibrationViewModel.
        /// </summary>
        private void EditComment(object newData)
        {

            var viewModel = (SensorNCalibrationViewModel)DataContext;
            try
            {
                if (viewModel == null)
                {
                    // Check if the datacontext == null because of a dataprovider changed event
                    if (previousViewModel != null)
                    {
                        // previousViewModel may hold a SensorBriteZaCalibrationViewModel, in which
                        // case this cast throws into the catch.
                        viewModel = (SensorNCalibrationViewModel)previousViewModel;
                    }                    
                    else
                    {
                        Log.Error("DataContext and ViewModel (previousViewModel was == null ?");
                    }
                }

                var x = (ICalibrationDataViewModel)newData;
                if (x?.Calibration != null)
                {
                    viewModel.UpdateCalibrationData(x.Calibration);
                }                
            }
            catch (System.Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// Set only when DataContext changes to null; never cleared afterwards.
        /// </summary>
        private ACalibrationViewModel previousViewModel;


        // Keep track of the last ViewModel while a new Dataprovider is connected. Otherwise accessing the ViewModel will be NULL
        private void CalibratoinGridView_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // Only a change to null with a recognised old type is recorded.
                if (e.Property.Name.ToLower() == "datacontext")
                {
                    // A null OldValue throws on GetType; the exception is logged by the catch.
                    if (e.NewValue == null && e.OldValue.GetType() == typeof(SensorNCalibrationViewModel))
                    {
                        previousViewModel = (SensorNCalibrationViewModel)e.OldValue;
                    }

                    if (e.NewValue == null && e.OldValue.GetType() == typeof(SensorBriteZaCalibrationViewModel))
                    {
                        previousViewModel = (SensorBriteZaCalibrationViewModel)e.OldValue;
                    }
                }
            }
            catch (System.Exception ex)
            {
                Log.Error(ex);
            }
        }
    }
}
