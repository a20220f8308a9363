// Stands in for WPF's PresentationFramework in the test runs only: the value converter interface that the
// converters of the infrastructure implement (Entity Framework reads every type of an assembly whose types a
// query names), the data grid under the grid that the import from devices keeps, the user control and text box
// under the views that MotorTool's locator registers and the SequenceTool's statement views, the style of its call
// statements, the label of the motor channel plug-in's window, the property metadata of the date picker that the
// rate experiment's chamber view holds, and the elements and controls that the progress dialog of
// Suite.Utilities builds, declared where WPF declares the members it calls, so that Mono can load them.
// Nothing is drawn.
using System.Collections.Generic;

namespace System.Windows.Data
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, Globalization.CultureInfo culture);

        object ConvertBack(object value, Type targetType, object parameter, Globalization.CultureInfo culture);
    }
}

namespace System.Windows
{
    [Flags]
    public enum FrameworkPropertyMetadataOptions
    {
        None = 0,
        BindsTwoWayByDefault = 256
    }

    public class FrameworkPropertyMetadata : PropertyMetadata
    {
        public FrameworkPropertyMetadata(object defaultValue, FrameworkPropertyMetadataOptions flags, PropertyChangedCallback propertyChangedCallback)
            : base(defaultValue, propertyChangedCallback)
        {
        }
    }

    public struct Thickness
    {
        public Thickness(double uniformLength)
            : this(uniformLength, uniformLength, uniformLength, uniformLength)
        {
        }

        public Thickness(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
    }

    public enum HorizontalAlignment
    {
        Left,
        Center,
        Right,
        Stretch
    }

    public class FrameworkElement : UIElement
    {
        public object DataContext { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public Thickness Margin { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public Style Style { get; set; }

        public event RoutedEventHandler Loaded;

        /// <summary>Raises Loaded; false when nothing handles it.</summary>
        protected bool RaiseLoaded()
        {
            Loaded?.Invoke(this, new RoutedEventArgs());
            return Loaded != null;
        }
    }

    public class Style
    {
        public Style(Type targetType)
        {
        }

        public SetterBaseCollection Setters { get; } = new SetterBaseCollection();
    }

    public abstract class SetterBase
    {
    }

    public class SetterBaseCollection : Collections.ObjectModel.Collection<SetterBase>
    {
    }

    public class Setter : SetterBase
    {
        public Setter(DependencyProperty property, object value)
        {
        }
    }
}

namespace System.Windows.Controls
{
    public class DataGrid
    {
    }

    public class Control : FrameworkElement
    {
        public static readonly DependencyProperty BorderBrushProperty = DependencyProperty.Register("BorderBrush", typeof(Media.Brush), typeof(Control));
        public static readonly DependencyProperty BorderThicknessProperty = DependencyProperty.Register("BorderThickness", typeof(Thickness), typeof(Control));
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register("Background", typeof(Media.Brush), typeof(Control));
    }

    public class ContentControl : Control
    {
        public object Content { get; set; }
    }

    public class UserControl : ContentControl
    {
    }

    public class Label : ContentControl
    {
    }

    public class TextChangedEventArgs : RoutedEventArgs
    {
    }

    public class TextBox : Primitives.TextBoxBase
    {
        public string Text { get; set; }
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
    }

    public class UIElementCollection : List<UIElement>
    {
        public new int Add(UIElement element)
        {
            base.Add(element);
            return Count - 1;
        }
    }

    public abstract class Panel : FrameworkElement
    {
        public UIElementCollection Children { get; } = new UIElementCollection();
    }

    public class StackPanel : Panel
    {
    }

    public class ProgressBar : Primitives.RangeBase
    {
        public bool IsIndeterminate { get; set; }
    }

    public class Button : Primitives.ButtonBase
    {
    }
}

namespace System.Windows.Controls.Primitives
{
    public abstract class TextBoxBase : Control
    {
        protected virtual void OnTextChanged(TextChangedEventArgs e)
        {
        }
    }

    public abstract class RangeBase : Control
    {
        public double Value { get; set; }
    }

    public abstract class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;
    }
}
