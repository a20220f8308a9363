/*
 * SciChart rubber-band zoom that records where a drag starts and, on release, raises OnZoomIn if
 * the pointer moved on both axes. Setting IsSuspended skips the event for exactly one mouse-up,
 * after which it resets itself. The mouse-enter and mouse-wheel overrides only call the base.
 */
using System;
using System.Windows;
using System.Windows.Input;
using SciChart.Charting.ChartModifiers;
using SciChart.Core.Utility.Mouse;

namespace Suite.Module.Common.Modifiers
{
    public class RubberBandZoomModifier : RubberBandXyZoomModifier
    {

        public delegate void ZoomInHandler(object sender, ZoomInEventArgs eventArgs);
        public event ZoomInHandler OnZoomIn;
        public class ZoomInEventArgs : EventArgs
        {
            public ZoomInEventArgs(bool zoomGraph)
            {
                ZoomGraph = zoomGraph;
            }
            public bool ZoomGraph { get; private set; }
        } 
        public bool IsSuspended { get; set; }
        /// <summary>
        /// Press position from the last mouse-down, compared on mouse-up to tell a drag from a
        /// click.
        /// </summary>
        private Point _point;

        public override void OnModifierMouseUp(ModifierMouseArgs e)
        {
            base.OnModifierMouseUp(e);
            if (!IsSuspended)
            {
                // Both coordinates must differ, so a purely horizontal drag such as (10,5) to
                // (40,5) raises no event.
                if (_point.X != e.MousePoint.X && _point.Y != e.MousePoint.Y)
                {
                    if(OnZoomIn != null)
                        OnZoomIn(this, new ZoomInEventArgs(e.Handled));
                }
            }
            else
            {
                IsSuspended = false;
            }
        }

        public override void OnModifierMouseDown(ModifierMouseArgs e)
        {
            _point.X = e.MousePoint.X;
            _point.Y = e.MousePoint.Y;
            base.OnModifierMouseDown(e);
        }

        protected override void OnParentSurfaceMouseEnter()
        {
            base.OnParentSurfaceMouseEnter();
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
        }
    }
}
