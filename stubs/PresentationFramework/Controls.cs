// Stands in for WPF's PresentationFramework in the test runs only: the value converter interface that the
// converters of the infrastructure implement (Entity Framework reads every type of an assembly whose types a
// query names), and the data grid under the grid that the import from devices keeps, so that Mono can load them.
namespace System.Windows.Data
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, Globalization.CultureInfo culture);

        object ConvertBack(object value, Type targetType, object parameter, Globalization.CultureInfo culture);
    }
}

namespace System.Windows.Controls
{
    public class DataGrid
    {
    }
}
