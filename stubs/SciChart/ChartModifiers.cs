// Stand-in for SciChart's chart modifiers (SciChart.Charting.ChartModifiers) and their mouse
// arguments (SciChart.Core.Utility.Mouse) and hit-test surface (SciChart.Core.Framework). The
// modifiers are thin WPF elements: the handlers the code overrides, which act on nothing here.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Markup;
using SciChart.Core.Framework;
using SciChart.Core.Utility.Mouse;

namespace SciChart.Core.Framework
{
    public interface IHitTestable
    {
        Rect GetBoundsRelativeTo(IHitTestable relativeTo);
    }
}

namespace SciChart.Core.Utility.Mouse
{
    public class ModifierMouseArgs : System.EventArgs
    {
        public Point MousePoint { get; set; }
        public bool Handled { get; set; }
    }
}

namespace SciChart.Charting.ChartModifiers
{
    public class ChartModifierBase : FrameworkElement
    {
        public bool ReceiveHandledEvents { get; set; }
        public IHitTestable ModifierSurface { get; set; }

        public virtual void OnModifierMouseDown(ModifierMouseArgs e) { }
        public virtual void OnModifierMouseUp(ModifierMouseArgs e) { }
        public virtual void OnModifierMouseMove(ModifierMouseArgs e) { }
        public virtual void OnModifierMouseWheel(ModifierMouseArgs e) { }
        public virtual void OnModifierDoubleClick(ModifierMouseArgs e) { }
        protected virtual void OnParentSurfaceMouseEnter() { }
    }

    /// <summary>
    /// Passes no mouse event to its children here; SciChart's group forwards each one to its child
    /// modifiers.
    /// </summary>
    [ContentProperty("ChildModifiers")]
    public class ModifierGroup : ChartModifierBase
    {
        public ObservableCollection<ChartModifierBase> ChildModifiers { get; } = new ObservableCollection<ChartModifierBase>();
    }

    /// <summary>
    /// Pans nothing on a drag here, unlike SciChart's.
    /// </summary>
    public class ZoomPanModifier : ChartModifierBase
    {
    }

    public class RubberBandXyZoomModifier : ChartModifierBase
    {
    }

    public class MouseWheelZoomModifier : ChartModifierBase
    {
    }
}
