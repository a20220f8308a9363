/*
 * Lets the right mouse button pan a chart while a still right-click opens its context menu, for
 * either a Telerik chart or a SciChart surface, chosen by calling one Activate method after
 * construction. In the Telerik path a right press switches the pan-zoom behaviour to pan and fakes
 * a left-button press through user32, and the release undoes both. In the SciChart path presses
 * enable the pan or zoom-extents modifier and opening the menu disables them. Both paths compare
 * press and release points to tell a click from a drag and suppress the menu after a drag.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SciChart.Charting.ChartModifiers;
using Suite.Module.Common.Modifiers;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ChartView;

namespace Suite.Module.Common.Utils
{
    public class GraphDragger
    {
        #region Events

        public event EventHandler ZoomInGraph;

        #endregion //Events

        #region Private Variables

        private readonly FrameworkElement _graph;
        private ContextMenu _contextMenu;
        private ZoomPanModifier _zoomPanModifier;
        private Modifiers.ZoomExtentsModifier _zoomExtendModifier;
        private ChartPanAndZoomBehavior _panZoomBehaviour;
        /// <summary>
        /// Set by a Telerik right release that moved, cleared by one that did not; read when the
        /// menu opens to close it at once.
        /// </summary>
        private bool _forceClose;
        /// <summary>
        /// Win32 mouse_event flags for left-button down and up.
        /// </summary>
        private const UInt32 MouseEventLeftDown = 0x00000002;
        private const uint MouseEventLeftUp = 0x00000004;
        private Point _mousePosition = new Point();
        #endregion //Private Variables

        #region PInvoke method

        [DllImport("user32", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        static extern void mouse_event(UInt32 dwFlags, UInt32 dx, UInt32 dy, UInt32 dwData, UInt32 dwExtraInfo);

        [DllImport("user32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern bool ReleaseCapture();

        #endregion // PInvoke method

        #region Constructor

        public GraphDragger(FrameworkElement graph)
        {
            _graph = graph;
        }

        #endregion

        #region Telerik

        /// <summary>
        /// Calling this twice subscribes every handler twice.
        /// </summary>
        public void ActivateTelerikDragging(ChartPanAndZoomBehavior panZoomBehaviour, ContextMenu contextMenu)
        {
            _contextMenu = contextMenu;
            _panZoomBehaviour = panZoomBehaviour;
            _graph.PreviewMouseDown += TelerikOnPreviewMouseDown;
            _graph.PreviewMouseUp += TelerikOnPreviewMouseUp;
            contextMenu.Opened += TelerikContextMenuOpened;
        }

        /// <summary>
        /// Remembers the press point and turns on pan mode, then fakes a left press at the current
        /// pointer position so a drag starts while the right button is held.
        /// </summary>
        private void TelerikOnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Right)
            {
                _contextMenu.Visibility = Visibility.Visible;
                _mousePosition = Mouse.GetPosition(_graph);
                _panZoomBehaviour.DragMode = ChartDragMode.Pan;
                mouse_event(MouseEventLeftDown, 0, 0, 0, 0);
            }
        }

        private void TelerikOnPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Right)
            {
                // The fake left release ends that drag before zoom mode is restored.
                mouse_event(MouseEventLeftUp, 0, 0, 0, 0);
                _panZoomBehaviour.DragMode = ChartDragMode.Zoom;
                ReleaseCapture();
                var endMousePosition = Mouse.GetPosition(_graph);

                // Rounding to whole units makes small drift count as a click: 100.4 and 99.6 both
                // become 100.
                if (Convert.ToInt32(_mousePosition.X) == Convert.ToInt32(endMousePosition.X) &&
                    Convert.ToInt32(_mousePosition.Y) == Convert.ToInt32(endMousePosition.Y))
                {
                    _forceClose = false;
                }
                else
                {
                    // The armed flag lets the Opened handler close the menu if it opens after this
                    // drag.
                    _forceClose = true;
                    _contextMenu.Visibility = Visibility.Collapsed;
                }
            }
        }

        private void TelerikContextMenuOpened(object sender, RoutedEventArgs e)
        {
            if (_forceClose)
            {
                _contextMenu.IsOpen = false;
            }
        }

        #endregion //Telerik

        #region SciChart

        /// <summary>
        /// The group must contain a ZoomPanModifier and this project's ZoomExtentsModifier, since
        /// the mouse handlers use both; with several of one kind the last is kept.
        /// </summary>
        public void ActivateSciChartDragging(ModifierGroup modifierGroup, ContextMenu contextMenu)
        {
            _contextMenu = contextMenu;
            foreach (var modifier in modifierGroup.ChildModifiers)
            {
                if (modifier is ZoomPanModifier)
                {
                    _zoomPanModifier = modifier as ZoomPanModifier;
                }
                if (modifier is Modifiers.ZoomExtentsModifier)
                {
                    _zoomExtendModifier = modifier as Modifiers.ZoomExtentsModifier;
                }

            }
            _contextMenu.Opened += SciChartContextMenuOpened;
            _contextMenu.Closed += SciChartContextMenuClosed;
            _graph.PreviewMouseDown += SciChartOnPreviewMouseDown;
            _graph.PreviewMouseRightButtonUp += SciChartOnPreviewMouseRightButtonUp;
        }

        private void SciChartOnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Reads live button state, not the changed button, so a left press made while the
            // right is held takes the pan branch.
            if (Mouse.RightButton == MouseButtonState.Pressed)
            {
                _mousePosition = Mouse.GetPosition(_graph);
                _contextMenu.Visibility = Visibility.Visible;
                _zoomPanModifier.IsEnabled = true;
            }
            else if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                _zoomExtendModifier.IsEnabled = true;
            }
        }

        private void SciChartOnPreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            var endMousePosition = Mouse.GetPosition(_graph);
            // Same rounded click test as the Telerik path; a drag closes and collapses the menu
            // instead.
            if (Convert.ToInt32(_mousePosition.X) == Convert.ToInt32(endMousePosition.X) &&
                Convert.ToInt32(_mousePosition.Y) == Convert.ToInt32(endMousePosition.Y))
            {
                _contextMenu.IsOpen = true;
            }
            else
            {
                _contextMenu.IsOpen = false;
                _contextMenu.Visibility = Visibility.Collapsed;
            }
        }

        private void SciChartContextMenuOpened(object sender, RoutedEventArgs e)
        {
            // Both modifiers stay off while the menu is used and come back on the next matching
            // mouse press.
            _zoomPanModifier.IsEnabled = false;
            _zoomExtendModifier.IsEnabled = false;
        }
        private void SciChartContextMenuClosed(object sender, EventArgs e)
        {
        }
        #endregion //SciChart

    }
}
