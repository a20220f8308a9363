/*
 * Drives a chart of calibration points in which pointer movement and left Shift switch the first
 * chart behavior between zooming and panning. Clicking a point opens a delete annotation through
 * PointAnnotation.Show, which fills the shared annotation and timer fields by reference, and
 * records the point on whichever view model is the DataContext. The annotation closes on delete,
 * on pointer leave, or after a tick countdown.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Suite.Module.Calibration.ViewModels;
using Suite.Utilities;

namespace Suite.Module.Calibration.Views
{
    /// <summary>
    /// Interaction logic for ChartViewNitrateField.xaml
    /// </summary>
    public partial class ChartViewNitrateField
    {
        /// <summary>
        /// Set on pointer movement over the grid and cleared on leaving it; Shift switches to
        /// panning only while it is set.
        /// </summary>
        bool _isPanning;
        System.Timers.Timer _closeAnnotationTimer;
        /// <summary>
        /// Tick limit for an untouched annotation; the check is strict, so it closes on the fifth
        /// tick.
        /// </summary>
        private int _secondsToCloseAnnotation = 3;
        private Telerik.Windows.Controls.ChartView.CartesianCustomAnnotation annotation;
        private int _secondsPassed = 0;
        private bool _mouseHasEntered;


        public ChartViewNitrateField()
        {
            InitializeComponent();

            // Handlers sit on the grid, so pointer and key events anywhere over it control the
            // chart's drag mode.
            Grid.KeyDown += Chart_KeyDown;
            Grid.KeyUp += Chart_KeyUp;
            Grid.MouseMove += On_MouseMove;
            Grid.MouseLeave += On_MouseLeave;
            
        }


        /// <summary>
        /// Leaving restores zoom dragging and clears _isPanning, so Shift does nothing until the
        /// pointer moves over the grid again.
        /// </summary>
        private void On_MouseLeave(object sender, MouseEventArgs e)
        {
            (chart.Behaviors[0] as Telerik.Windows.Controls.ChartView.ChartPanAndZoomBehavior).DragMode = Telerik.Windows.Controls.ChartView.ChartDragMode.Zoom;
            _isPanning = false;
        }

        private void On_MouseMove(object sender, MouseEventArgs e)
        {
            // Focusing on every move lets key presses be handled while hovering, without a click.
            chart.Focus();
            _isPanning = true;
        }

        private void Chart_KeyDown(object sender, KeyEventArgs e)
        {
           if (Keyboard.IsKeyDown(Key.LeftShift) && _isPanning)
           {                                
                (chart.Behaviors[0] as Telerik.Windows.Controls.ChartView.ChartPanAndZoomBehavior).DragMode = Telerik.Windows.Controls.ChartView.ChartDragMode.Pan;
           }
           
        }

        private void Chart_KeyUp(object sender, KeyEventArgs e)
        {
            // Checks key state rather than e.Key, so releasing another key while left Shift is
            // held keeps panning.
            if (!Keyboard.IsKeyDown(Key.LeftShift))
            {                
                (chart.Behaviors[0] as Telerik.Windows.Controls.ChartView.ChartPanAndZoomBehavior).DragMode = Telerik.Windows.Controls.ChartView.ChartDragMode.Zoom;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// Anything that is neither of the first two view model types is cast to
        /// SensorBriteZaCalibrationViewModel, and a different type throws.
        /// </summary>
        private void DeletePointClick(object sender, RoutedEventArgs e)
        {
            // Handle normal N flow.
            if (DataContext.GetType() ==  typeof(SensorNCalibrationViewModel))
            {
                ((SensorNCalibrationViewModel)DataContext).DeletePoint();
            }
            else if (DataContext.GetType() == typeof(SensorBriteZaNitrateCalibrationViewModel))
            {
                ((SensorBriteZaNitrateCalibrationViewModel)DataContext).DeletePoint();
            }
            else
            {
                ((SensorBriteZaCalibrationViewModel)DataContext).DeletePoint();
            }

            // The timer and annotation are assigned only through Show in Ellipse_MouseDown, so
            // this relies on a point having been clicked first.
            _closeAnnotationTimer.Stop();
            annotation.Content = null;
        }

        /// <summary>
        /// A click on a point marks it for deletion and shows its delete button.
        /// </summary>
        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The fields go by reference so that what Show assigns is what DeletePointClick and
            // the close handlers later stop and clear.
            var point = PointAnnotation.Show(sender, chart, (DataTemplate)Resources["AnnotationTemplate"], ref annotation, ref _closeAnnotationTimer,
                Annotation_OnMouseEnter, Annotation_OnMouseLeave, OnDataCollectDataCollectTimer);
            // Uses the same type chain as DeletePointClick, so the view model marked here is the
            // one it later calls.
            if (DataContext is SensorNCalibrationViewModel viewModelN)
                viewModelN.PointToDelete = point;
            else if (DataContext is SensorBriteZaNitrateCalibrationViewModel nitrate)
                nitrate.PointToDelete = point;
            else
                ((SensorBriteZaCalibrationViewModel)DataContext).PointToDelete = point;
        }

        private void chart_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A 1-by-1 zoom and a zero offset undo all zooming and panning.
            chart.Zoom = new Size(1, 1);
            chart.PanOffset = new Point(0, 0);
        }

        private void OnDataCollectDataCollectTimer(object sender,

            EventArgs e)
        {
            // With a limit of 3, the count reads 0 to 3 on the first four ticks and 4 on the
            // fifth, which closes it; the count then ends at 1, because the increment runs after
            // the reset.
            if (!_mouseHasEntered)
            {
                if (_secondsPassed > _secondsToCloseAnnotation)
                {
                    // The tick may arrive off the UI thread, so the annotation is changed through
                    // the dispatcher.
                    Dispatcher.Invoke(() =>
                        {
                            annotation.Content = null;
                            annotation.MouseLeave -= Annotation_OnMouseLeave;
                        });
                    _closeAnnotationTimer.Stop();
                    _secondsPassed = 0;
                }
            }
            _secondsPassed++;

        }

        private void Annotation_OnMouseLeave(object sender, MouseEventArgs e)
        {
            annotation.Content = null;
            // The handler removes itself, so a later leave does not run it again unless it is
            // hooked anew.
            annotation.MouseLeave -= Annotation_OnMouseLeave;
            _closeAnnotationTimer.Stop();
            _secondsPassed = 0;
        }

        private void Annotation_OnMouseEnter(object sender, MouseEventArgs e)
        {
            _mouseHasEntered = true;
        }
        
        private void ExportAsImageClick(object sender, RoutedEventArgs e)
        {
            ImageExporter imageExporter = new ImageExporter();
            imageExporter.ExportUiElement(chart);
            
        }
    }
}
