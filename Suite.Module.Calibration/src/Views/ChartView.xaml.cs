/*
 * Mouse and keyboard handling for a calibration chart. Holding left Shift while the pointer is
 * over the grid switches the chart's first behavior from zoom dragging to pan dragging, and a
 * double-click resets zoom and pan. Clicking a data point shows a delete annotation and stores
 * that point on the N or BriteZa view model, whose DeletePoint is called when the delete button is
 * pressed. The close timer, the tick count and the mouse-entered flag together decide when an
 * untouched annotation disappears.
 */
namespace Suite.Module.Calibration.Views
{
	using System;
    using System.Timers;
	using System.Windows;
	using System.Windows.Controls;
    using System.Windows.Input;
    using Suite.Module.Calibration.ViewModels;
    using Suite.Utilities;
    using Telerik.Windows.Controls;

    /// <summary>
    /// Interaction logic for ChartView.xaml
    /// </summary>
    public partial class ChartView : UserControl
	{
	    /// <summary>
	    /// Set on every mouse move and cleared on leave, so it only means the pointer is over the
	    /// grid; Chart_KeyDown requires it before switching to pan.
	    /// </summary>
	    private bool _isPanning;
        private System.Timers.Timer _closeAnnotationTimer;
        private Telerik.Windows.Controls.ChartView.CartesianCustomAnnotation annotation;

        private int _secondsPassed;
        private bool _mouseHasEntered;
        /// <summary>
        /// This threshold is counted in ticks of _closeAnnotationTimer, starting from 0. With 3,
        /// ticks seeing 0 to 3 pass, and the fifth tick sees 4 &gt; 3 and clears the annotation.
        /// </summary>
        private int _secondsToCloseAnnotation = 3;

        public ChartView()
		{
			this.InitializeComponent();

		    // On_MouseMove gives the chart focus, so Shift presses raise these key events while
		    // the pointer is over the area.
		    Grid.KeyDown += Chart_KeyDown;
            Grid.KeyUp += Chart_KeyUp;
            Grid.MouseMove += On_MouseMove;
            Grid.MouseLeave += On_MouseLeave;
        }

	    /// <summary>
	    /// Leaving always returns to zoom dragging, so releasing Shift outside the area cannot
	    /// leave pan mode on.
	    /// </summary>
	    private void On_MouseLeave(object sender, MouseEventArgs e)
	    {
            ((this.chart.Behaviors[0]) as Telerik.Windows.Controls.ChartView.ChartPanAndZoomBehavior).DragMode = Telerik.Windows.Controls.ChartView.ChartDragMode.Zoom;
	        this._isPanning = false;
        }

        private void On_MouseMove(object sender, MouseEventArgs e)
        {
            chart.Focus();
            this._isPanning = true;
        }

        private void Chart_KeyDown(object sender, KeyEventArgs e)
        {
            // Only left Shift counts. The first entry of chart.Behaviors is taken as the
            // pan-and-zoom behavior.
            if (Keyboard.IsKeyDown(Key.LeftShift) && this._isPanning)
            {
                ((this.chart.Behaviors[0]) as Telerik.Windows.Controls.ChartView.ChartPanAndZoomBehavior).DragMode = Telerik.Windows.Controls.ChartView.ChartDragMode.Pan;
            }
        }

        private void Chart_KeyUp(object sender, KeyEventArgs e)
        {
            // Any key release restores zoom unless left Shift is still held.
            if (!Keyboard.IsKeyDown(Key.LeftShift))
            {
                ((this.chart.Behaviors[0]) as Telerik.Windows.Controls.ChartView.ChartPanAndZoomBehavior).DragMode = Telerik.Windows.Controls.ChartView.ChartDragMode.Zoom;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
	    {
	    }

        

        /// <summary>
        /// Any DataContext that is not SensorNCalibrationViewModel is cast to the BriteZa model, so
        /// another type throws here.
        /// </summary>
        private void DeletePointClick(object sender, RoutedEventArgs e)
        {
            // The second type test repeats the first, so DeletePoint is called on whichever
            // variable was assigned.
            SensorNCalibrationViewModel control = null;
            SensorBriteZaCalibrationViewModel uniCtrl = null;
            if (this.DataContext.GetType() == typeof(SensorNCalibrationViewModel))
            {
                control = (SensorNCalibrationViewModel)this.DataContext;
            }
            else
            {
                uniCtrl = (SensorBriteZaCalibrationViewModel)this.DataContext;
            }

            if (this.DataContext.GetType() == typeof(SensorNCalibrationViewModel))
	        {
	            control.DeletePoint();
	        }
	        else
            {
                uniCtrl.DeletePoint();
            }
            

            // Stopping the timer and clearing Content hide the delete button at once after the
            // deletion.
            _closeAnnotationTimer.Stop();
            this.annotation.Content = null;
        }

        /// <summary>
        /// A click on a point marks it for deletion and shows its delete button.
        /// </summary>
        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Annotation and timer are passed by ref, so these fields hold whatever Show assigns,
            // and the delete and timer handlers below use them.
            var point = PointAnnotation.Show(sender, chart, (DataTemplate)Resources["DeletePointTemplate"], ref annotation, ref _closeAnnotationTimer,
                Annotation_OnMouseEnter, Annotation_OnMouseLeave, OnDataCollectDataCollectTimer);
            // Unlike DeletePointClick, any other DataContext type is simply ignored here.
            if (DataContext is SensorNCalibrationViewModel control)
            {
                control.PointToDelete = point;
            }
            else if (DataContext is SensorBriteZaCalibrationViewModel uniCtrl)
            {
                uniCtrl.PointToDelete = point;
            }
        }

        private void chart_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Zoom of 1,1 with offset 0,0 gives the unzoomed, unpanned view.
            this.chart.Zoom = new Size(1, 1);
            this.chart.PanOffset = new Point(0, 0);
        }
        
        private void OnDataCollectDataCollectTimer(object sender, EventArgs e)
        {
            if (!this._mouseHasEntered && this._secondsPassed > this._secondsToCloseAnnotation)
            {
                // The annotation is a UI element and this handler can run off the UI thread, so
                // the change is marshalled through the Dispatcher.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.annotation.Content = null;
                    // The MouseLeave handler is detached so that an annotation already closed by
                    // the timer is not closed again.
                    this.annotation.MouseLeave -= this.Annotation_OnMouseLeave;
                }));
               
                this._closeAnnotationTimer.Stop();
                this._secondsPassed = 0;
            }

            // This increment runs after a reset too, so the count resumes at 1.
            this._secondsPassed++;
        }
        
        private void Annotation_OnMouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving the annotation closes it at once and resets the tick count for the next
            // point.
            this.annotation.Content = null;
            this.annotation.MouseLeave -= this.Annotation_OnMouseLeave;

            this._closeAnnotationTimer.Stop();
            this._secondsPassed = 0;
        }

        private void Annotation_OnMouseEnter(object sender, MouseEventArgs e)
        {
            // Once this is set, the timer no longer clears the annotation, and only leaving it or
            // deleting the point does.
            this._mouseHasEntered = true;
        }

        private void ExportAsImageClick(object sender, RoutedEventArgs e)
        {
            // Exports the chart control alone as an image.
            ImageExporter i = new ImageExporter();
            i.ExportUiElement(this.chart);
        }
    }
}
