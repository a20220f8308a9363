/*
 * Chart modifier whose double-click does no zooming itself: it only raises ZoomOutChanged for
 * listeners to act on. Wheel input goes to the base handler and then raises ZoomChanged.
 */
using System;
using System.Windows;
using SciChart.Charting.ChartModifiers;
using SciChart.Core.Utility.Mouse;

namespace Suite.Module.Common.Modifiers
{
    public class ZoomExtentsModifier : ChartModifierBase
    {
        public event EventHandler ZoomChanged;
        public event EventHandler ZoomOutChanged;

        public static readonly DependencyProperty IsAnimatedProperty = DependencyProperty.Register(
            "IsAnimated",
            typeof(bool),
            typeof(ZoomExtentsModifier),
            new PropertyMetadata(true));

        public ZoomExtentsModifier()
        {
            // Opting in to handled events lets double-clicks and wheel turns reach this modifier
            // even after another modifier has consumed them.
            ReceiveHandledEvents = true;
        }

        public bool IsAnimated
        {
            get { return (bool)GetValue(IsAnimatedProperty); }
            set { SetValue(IsAnimatedProperty, value); }
        }

        public override void OnModifierDoubleClick(ModifierMouseArgs e)
        {
            if (ZoomOutChanged != null)
                ZoomOutChanged(this, null);
        }

        public override void OnModifierMouseWheel(ModifierMouseArgs e)
        {
            base.OnModifierMouseWheel(e);
            if (ZoomChanged != null)
                ZoomChanged(this, null);
        }
    }
}
