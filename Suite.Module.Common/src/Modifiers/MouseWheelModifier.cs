/*
 * SciChart wheel-zoom modifier that raises ZoomChanged after each wheel event, once the base class
 * has handled the wheel input.
 */
using System;
using SciChart.Charting.ChartModifiers;
using SciChart.Core.Utility.Mouse;

namespace Suite.Module.Common.Modifiers
{
    public class MouseWheelModifier : MouseWheelZoomModifier
    {
        public event EventHandler ZoomChanged;

        public override void OnModifierMouseWheel(ModifierMouseArgs e)
        {
            base.OnModifierMouseWheel(e);
            if (ZoomChanged != null)
                ZoomChanged(this, null);
        }
    }
}
