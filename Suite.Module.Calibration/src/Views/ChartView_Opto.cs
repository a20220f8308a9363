/*
 * Code-behind for a chart that switches between zoom and pan with the left Shift key and pops up a
 * point annotation closed by a timer or by the mouse. Grid mouse movement focuses the chart and
 * sets a panning flag that the key handlers check. A point click calls PointAnnotation.Show, which
 * sets up the annotation field and its timer. The delete button closes that annotation; the timer
 * and mouse-leave handlers share the counter and flag fields to decide when it closes.
 */
#pragma warning disable 1591

namespace Suite.Module.Calibration.Views {
    
    
    /// <summary>
    /// Interaction logic for ChartView _Opto.xaml
    /// </summary>
    public partial class ChartView_Opto : System.Windows.Controls.UserControl {
        
        /// <summary>
        /// Set on grid mouse move and cleared on grid mouse leave; pan mode is entered only while
        /// it is true.
        /// </summary>
        private bool _isPanning;
        /// <summary>
        /// The annotation closes only once the tick counter exceeds this value and the pointer has
        /// not entered it.
        /// </summary>
        private int _secondsToCloseAnnotation = 3;
        /// <summary>
        /// Assigned through PointAnnotation.Show, so it stays null until the first point click.
        /// </summary>
        private System.Timers.Timer _closeAnnotationTimer;
        private Telerik.Windows.Controls.ChartView.CartesianCustomAnnotation annotation;
        private int _secondsPassed;
        /// <summary>
        /// Nothing in this class sets this back to false after the first mouse enter.
        /// </summary>
        private bool _mouseHasEntered = false;
        
        public ChartView_Opto() {
            this.InitializeComponent();
            this.Grid.KeyDown += this.Chart_KeyDown;
            this.Grid.KeyUp += this.Chart_KeyUp;
            this.Grid.MouseMove += this.On_MouseMove;
            // All four handlers go on the grid, so the key events need the chart focus that the
            // mouse-move handler gives it.
            this.Grid.MouseLeave += this.On_MouseLeave;
        }
        
        private void On_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e) {
            (this.chart.Behaviors[0] as Telerik.Windows.Controls.ChartView.ChartPanAndZoomBehavior).DragMode = Telerik.Windows.Controls.ChartView.ChartDragMode.Zoom;
            this._isPanning = false;
        }
        
        private void On_MouseMove(object sender, System.Windows.Input.MouseEventArgs e) {
            this.chart.Focus();
            this._isPanning = true;
        }
        
        private void Chart_KeyDown(object sender, System.Windows.Input.KeyEventArgs e) {
            // Pan is chosen only while left Shift is held and the pointer is over the grid.
            if (System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftShift) 
                        && this._isPanning) {
                (this.chart.Behaviors[0] as Telerik.Windows.Controls.ChartView.ChartPanAndZoomBehavior).DragMode = Telerik.Windows.Controls.ChartView.ChartDragMode.Pan;
            }
        }
        
        private void Chart_KeyUp(object sender, System.Windows.Input.KeyEventArgs e) {
            // Zoom returns only when left Shift is no longer down, so releasing another key keeps
            // pan mode.
            if (!System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftShift)) {
                (this.chart.Behaviors[0] as Telerik.Windows.Controls.ChartView.ChartPanAndZoomBehavior).DragMode = Telerik.Windows.Controls.ChartView.ChartDragMode.Zoom;
            }
        }
        
        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e) {
        }
        
        private void DeletePointClick(object sender, System.Windows.RoutedEventArgs e) {
            // This cast throws InvalidCastException if the DataContext is not a
            // SensorTwoCalibrationViewModel.
            Suite.Module.Calibration.ViewModels.SensorTwoCalibrationViewModel viewModel = (Suite.Module.Calibration.ViewModels.SensorTwoCalibrationViewModel)this.DataContext;
            
            // The timer is stopped before the content is cleared, so no later tick acts on this
            // annotation.
            _closeAnnotationTimer.Stop();
            annotation.Content = null;
        }
        
        /// <summary>
        /// A click on a point shows its delete button.
        /// </summary>
        private void Ellipse_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            // The point returned by Show is not kept here.
            PointAnnotation.Show(sender, this.chart, (System.Windows.DataTemplate)this.Resources["AnnotationTemplate"], ref this.annotation, ref this._closeAnnotationTimer,
                this.Annotation_OnMouseEnter, this.Annotation_OnMouseLeave, this.OnDataCollectDataCollectTimer);
        }

        private void chart_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            // A double click resets the zoom factor and the pan offset to their starting values.
            this.chart.Zoom = new System.Windows.Size(1, 1);
            this.chart.PanOffset = new System.Windows.Point(0, 0);
        }
        
        private void OnDataCollectDataCollectTimer(object sender, System.EventArgs e) {
            // With the limit at 3 and no mouse enter, the check passes when the counter has
            // reached 4, which is on the fifth tick.
            if (!_mouseHasEntered && _secondsPassed > _secondsToCloseAnnotation) {
                // Dispatcher.Invoke runs the annotation change on the UI thread, since the tick
                // may be raised on another thread.
                this.Dispatcher.Invoke(new System.Action(() =>
                {
                    this.annotation.Content = null;
                    this.annotation.MouseLeave -= Annotation_OnMouseLeave;
                }));
                _closeAnnotationTimer.Stop();
                _secondsPassed = 0;
            }
            
            // This step also runs after a reset, so the next count starts at 1.
            _secondsPassed++;
        }
        
        private void Annotation_OnMouseLeave(object sender, System.Windows.Input.MouseEventArgs e) {
            // Leaving the annotation closes it right away and resets the counter that the tick
            // handler uses.
            this.annotation.Content = null;
            this.annotation.MouseLeave -= Annotation_OnMouseLeave;
            _closeAnnotationTimer.Stop();
            _secondsPassed = 0;
        }

        private void Annotation_OnMouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // After this, the tick handler stops closing the annotation.
            _mouseHasEntered = true;
        }

        private void ExportAsImageClick(object sender, System.Windows.RoutedEventArgs e) {
            // The chart control is exported as an image through the shared exporter.
            var imageExporter = new Suite.Utilities.ImageExporter();
            imageExporter.ExportUiElement(this.chart);
        }
    }
}

#pragma warning restore 1591
