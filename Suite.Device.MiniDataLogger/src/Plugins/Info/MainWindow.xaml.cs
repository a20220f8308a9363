/*
 * An Info window that opens at 360 by 360 in the middle of the primary screen. Pressing Return and
 * then Up, Down, Left, Right toggles IsInPit. Entering that mode also grows the window to 720 by
 * 720 and recenters it, unless its size has changed from the initial one; leaving the mode does
 * not shrink it. Bindings learn of the change through PropertyChanged.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace Suite.Device.MiniDataLogger.Plugins.Info
{
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        private static readonly Key[] PIT_FILTER_KEYS = new Key[]{Key.Up, Key.Down, Key.Left, Key.Right};

        private const int INITIAL_WIDTH = 360;
        private const int INITIAL_HEIGHT = 360;
        private const int PIT_WINDOW_WIDTH = 720;
        private const int PIT_WINDOW_HEIGHT = 720;

        /// <summary>
        /// Position in PIT_FILTER_KEYS of the next expected key. A wrong key does not reset it, so
        /// Up, A, Down still advances.
        /// </summary>
        private int pitFilterKeyIdx = 0;
        /// <summary>
        /// Only ever set to true here, so after the first Return every later key down is marked
        /// handled and doesn't reach the window's controls.
        /// </summary>
        private bool isPitFilterActive;

        public MainWindow()
        {
            InitializeComponent();

            this.Width = INITIAL_WIDTH;
            this.Height = INITIAL_HEIGHT;
            Recenter();
        }

        public bool IsInPit { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void OnWindowPreviewKeyDown(object sender, KeyEventArgs e)
        {
            bool handled = true;
            if(e.Key == Key.Return)
            {
                isPitFilterActive = true;
            }
            else if(isPitFilterActive)
            {
                if(e.Key == PIT_FILTER_KEYS[pitFilterKeyIdx])
                {
                    pitFilterKeyIdx++;
                    if(pitFilterKeyIdx == PIT_FILTER_KEYS.Length)
                    {
                        TogglePit();
                        pitFilterKeyIdx = 0;
                    }
                }
            }
            else
            {
                handled = false;
            }

            e.Handled = handled;
        }

        private void OnWindowPreviewKeyUp(object sender, KeyEventArgs e)
        {
            bool handled = false;
            if (e.Key == Key.Return)
            {
                isPitFilterActive = true;
                handled = true;
            }

            e.Handled = handled;
        }

        private void TogglePit()
        {
            if(!IsInPit)
            {
                IsInPit = true;
                // ActualWidth is compared exactly with 360, so any resize, even by one pixel,
                // keeps the current size.
                if(this.ActualWidth == INITIAL_WIDTH && this.ActualHeight == INITIAL_HEIGHT)
                {
                    this.Width = PIT_WINDOW_WIDTH;
                    this.Height = PIT_WINDOW_HEIGHT;
                    Recenter();
                }
            }
            else
            {
                IsInPit = false;
            }

            NotifyPropertyChanged("IsInPit");
        }

        private void Recenter()
        {
            double screenWidth = SystemParameters.PrimaryScreenWidth;
            double screenHeight = SystemParameters.PrimaryScreenHeight;
            double windowWidth = this.Width;
            double windowHeight = this.Height;

            // Centers using the requested size: on a 1920 by 1080 screen with a 720 by 720 window,
            // Left is 600 and Top is 180.
            this.Left = screenWidth / 2 - windowWidth / 2;
            this.Top = screenHeight / 2 - windowHeight / 2;
        }
    }
}
