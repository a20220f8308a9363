using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SequenceTool
{
    /// <summary>
    /// The application of the SequenceTool's programs: it holds the resources the engine's views
    /// look up in the application (the border of call statements).
    /// </summary>
    public class AppBase : Application
    {
        public AppBase()
        {
            Style callStatementStyle = new Style(typeof(UserControl));
            callStatementStyle.Setters.Add(new Setter(Control.BorderBrushProperty, Brushes.SteelBlue));
            callStatementStyle.Setters.Add(new Setter(Control.BorderThicknessProperty, new Thickness(2)));
            callStatementStyle.Setters.Add(new Setter(Control.BackgroundProperty, Brushes.AliceBlue));
            Resources["callStatementControlBorderStyle"] = callStatementStyle;
        }
    }
}
