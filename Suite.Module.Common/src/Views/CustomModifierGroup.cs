/*
 * Extends a chart modifier group so that, when ScrollYOnly is set and IgnoreYScroll is not, mouse
 * down, move and up events reach the grouped modifiers with their X coordinate replaced by a fixed
 * value and only Y kept. Otherwise events pass through unchanged. Both flags are dependency
 * properties defaulting to false, so they can be bound from XAML.
 */
using System.Windows;
using SciChart.Charting.ChartModifiers;
using SciChart.Core.Framework;
using SciChart.Core.Utility.Mouse;

namespace Suite.Module.Common.Views
{
    public class CustomModifierGroup : ModifierGroup
    {
        public static readonly DependencyProperty ScrollYOnlyProperty = DependencyProperty.Register(
            "ScrollYOnly", typeof(bool), typeof(CustomModifierGroup), new PropertyMetadata(false));
        public static readonly DependencyProperty IgnoreYScrollProperty = DependencyProperty.Register(
            "IgnoreYScroll", typeof(bool), typeof(CustomModifierGroup), new PropertyMetadata(false));

        public bool ScrollYOnly
        {
            get { return (bool) GetValue(ScrollYOnlyProperty); }
            set { SetValue(ScrollYOnlyProperty, value); }
        }

        public bool IgnoreYScroll
        {
            get { return (bool)GetValue(IgnoreYScrollProperty); }
            set { SetValue(IgnoreYScrollProperty, value); }
        }

        public override void OnModifierMouseDown(ModifierMouseArgs e)
        {
            // The remap applies only while ScrollYOnly is true and IgnoreYScroll is false, so
            // setting IgnoreYScroll turns it off without clearing ScrollYOnly.
            if (ScrollYOnly && !IgnoreYScroll)
            {
                var chartModifierSurfaceBounds = ModifierSurface.GetBoundsRelativeTo(ModifierSurface);
                var modifierMouseDown = e;
                // The press is pinned to the surface's right edge, the move to its left edge and
                // the release to X = 0, so horizontal mouse motion is discarded; for example, a
                // press at (150, 80) arrives as (right edge, 80).
                modifierMouseDown.MousePoint = new Point(chartModifierSurfaceBounds.Right, e.MousePoint.Y);
                base.OnModifierMouseDown(modifierMouseDown);
            }
            else
            {
                base.OnModifierMouseDown(e);
            }
        }

        public override void OnModifierMouseUp(ModifierMouseArgs e)
        {
            if (ScrollYOnly && !IgnoreYScroll)
            {
                var modifierMouseUp = e;
                modifierMouseUp.MousePoint = new Point(0, e.MousePoint.Y);
                base.OnModifierMouseUp(modifierMouseUp);
            }
            else
            {
                base.OnModifierMouseUp(e);
            }
        }

        public override void OnModifierMouseMove(ModifierMouseArgs e)
        {
            if (ScrollYOnly && !IgnoreYScroll)
            {
                var chartModifierSurfaceBounds = ModifierSurface.GetBoundsRelativeTo(ModifierSurface);
                var modifierMouseMove = e;
                modifierMouseMove.MousePoint = new Point(chartModifierSurfaceBounds.Left, e.MousePoint.Y);
                base.OnModifierMouseMove(modifierMouseMove);
            }
            else
            {
                base.OnModifierMouseMove(e);
            }
        }
    }
}
