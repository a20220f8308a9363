/*
 * Code-behind for a calibration chart that switches between zoom and pan with the left Shift key
 * and shows a delete annotation when a data point is clicked. Mouse movement over the grid sets a
 * panning flag, and the key handlers read it. A point click creates the annotation and a close
 * timer through PointAnnotation.Show. The timer closes the annotation unless the pointer has
 * entered it; leaving the annotation closes it at once. The delete button and point clicks reach
 * one of three calibration view models, chosen by the runtime type of the DataContext.
 */
#pragma warning disable 1591

namespace Suite.Module.Calibration.Views {
    using Suite.Module.Calibration.ViewModels;
    using Suite.Utilities;
    using System;
    using System.Timers;
    using System.Windows;
    using System.Windows.Input;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.ChartView;

    
    /// <summary>
    /// Interaction logic for ChartViewNitrate.xaml
    /// </summary>
    public partial class ChartViewNitrate : System.Windows.Controls.UserControl {
        
        /// <summary>
        /// True while the pointer is over the grid; the Shift handler only switches to pan mode
        /// when this is set.
        /// </summary>
        private bool _isPanning;
        /// <summary>
        /// Tick count the annotation may stay open with no mouse enter; closing needs the counter
        /// to go above this value.
        /// </summary>
        private int _secondsToCloseAnnotation = 3;
        /// <summary>
        /// Created by PointAnnotation.Show on a point click, so the handlers that stop it assume a
        /// point has been clicked first.
        /// </summary>
        private Timer _closeAnnotationTimer;
        private CartesianCustomAnnotation annotation;
        private int _secondsPassed;
        /// <summary>
        /// Once set, nothing in this class clears it, so from then on only the mouse-leave handler
        /// closes the annotation.
        /// </summary>
        private bool _mouseHasEntered = false;
        
        public ChartViewNitrate() {
            this.InitializeComponent();
            // Handlers are on the grid rather than the chart, so key and mouse events from
            // anywhere in the grid reach them.
            this.Grid.KeyDown += this.Chart_KeyDown;
            this.Grid.KeyUp += this.Chart_KeyUp;
            this.Grid.MouseMove += this.On_MouseMove;
            this.Grid.MouseLeave += this.On_MouseLeave;
        }
        
        private void On_MouseLeave(object sender, MouseEventArgs e) {
            (this.chart.Behaviors[0] as ChartPanAndZoomBehavior).DragMode = ChartDragMode.Zoom;
            this._isPanning = false;
        }
        
        private void On_MouseMove(object sender, MouseEventArgs e) {
            // Focus is moved to the chart on every move so that the Shift key events reach it.
            this.chart.Focus();
            this._isPanning = true;
        }
        
        private void Chart_KeyDown(object sender, KeyEventArgs e) {
            // Both conditions must hold: Shift pressed with the pointer outside the grid leaves
            // zoom mode in place.
            if (Keyboard.IsKeyDown(Key.LeftShift) && this._isPanning) {
                (this.chart.Behaviors[0] as ChartPanAndZoomBehavior).DragMode = ChartDragMode.Pan;
            }
        }
        
        private void Chart_KeyUp(object sender, KeyEventArgs e) {
            // Any key released while left Shift is still held keeps pan mode.
            if (!Keyboard.IsKeyDown(Key.LeftShift)) {
                (this.chart.Behaviors[0] as ChartPanAndZoomBehavior).DragMode = ChartDragMode.Zoom;
            }
        }
        
        private void UserControl_Loaded(object sender, RoutedEventArgs e) {
        }
        
        private void DeletePointClick(object sender, System.Windows.RoutedEventArgs e) {
            // Exact type comparison picks the view model, so a subclass of either of the first two
            // types falls into the last branch and its cast.
            if (this.DataContext.GetType() == typeof(SensorNCalibrationViewModel))
            {
                SensorNCalibrationViewModel viewmodelN = (SensorNCalibrationViewModel)this.DataContext;
                viewmodelN.DeletePoint();
            }
            else if (this.DataContext.GetType() == typeof(Suite.Module.Calibration.ViewModels.SensorBriteZaNitrateCalibrationViewModel))
            {
                var viewModel = (SensorBriteZaNitrateCalibrationViewModel)this.DataContext;
                viewModel.DeletePoint();
            }  else 
            {
                // Any DataContext that is not one of the first two types is cast here, which
                // throws InvalidCastException if it is not a SensorBriteZaCalibrationViewModel.
                var viewModel = (SensorBriteZaCalibrationViewModel)this.DataContext;
                viewModel.DeletePoint();    
            }
            
            // Stopping the timer and clearing the content closes the annotation at once, so the
            // timer cannot act on a point that has already been deleted.
            _closeAnnotationTimer.Stop();
            annotation.Content = null;
        }
        
        /// <summary>
        /// A click on a point marks it for deletion and shows its delete button.
        /// </summary>
        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e) {
            var point = PointAnnotation.Show(sender, this.chart, (DataTemplate)this.Resources["AnnotationTemplate"], ref this.annotation, ref this._closeAnnotationTimer,
                this.Annotation_OnMouseEnter, this.Annotation_OnMouseLeave, this.OnDataCollectDataCollectTimer);
            // Pattern matching here, unlike the exact type checks in DeletePointClick, also
            // accepts subclasses.
            if (this.DataContext is SensorNCalibrationViewModel viewmodelN)
                viewmodelN.PointToDelete = point;
            else if (this.DataContext is SensorBriteZaNitrateCalibrationViewModel nitrate)
                nitrate.PointToDelete = point;
            else
                ((SensorBriteZaCalibrationViewModel)this.DataContext).PointToDelete = point;
        }

        private void chart_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
            // A double click resets the zoom factor to 1 by 1 and the pan offset to the origin.
            this.chart.Zoom = new System.Windows.Size(1, 1);
            this.chart.PanOffset = new System.Windows.Point(0, 0);
        }
        
        private void OnDataCollectDataCollectTimer(object sender, EventArgs e) {
            // Example: the counter starts at 0, and the ticks see 0, 1, 2, 3 and then 4, so the
            // annotation closes on the fifth tick. The counter is then reset and raised again to
            // 1.
            if (!_mouseHasEntered && _secondsPassed > _secondsToCloseAnnotation) {
                // The annotation is changed inside Dispatcher.Invoke because the tick may arrive
                // on a timer thread rather than the UI thread.
                this.Dispatcher.Invoke(new System.Action(() =>
                {
                    this.annotation.Content = null;
                    // Removing the leave handler means a later mouse leave does nothing to an
                    // annotation that is already closed.
                    this.annotation.MouseLeave -= Annotation_OnMouseLeave;
                }));

                _closeAnnotationTimer.Stop();
                _secondsPassed = 0;
            }
            
            _secondsPassed++;
        }
        
        private void Annotation_OnMouseLeave(object sender, MouseEventArgs e) {
            // Moving the pointer off the annotation closes it at once and resets the counter, so
            // the next annotation starts counting from zero.
            this.annotation.Content = null;
            this.annotation.MouseLeave -= Annotation_OnMouseLeave;
            _closeAnnotationTimer.Stop();
            _secondsPassed = 0;
        }

        private void Annotation_OnMouseEnter(object sender, MouseEventArgs e)
        {
            _mouseHasEntered = true;
        }

        private void ExportAsImageClick(object sender, System.Windows.RoutedEventArgs e) {
            // The whole chart element is passed to the exporter, which produces the image.
            var imageExporter = new ImageExporter();
            imageExporter.ExportUiElement(this.chart);
        }
    }
}

#pragma warning restore 1591
