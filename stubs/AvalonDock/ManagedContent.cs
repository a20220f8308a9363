// Stand-in for AvalonDock's ManagedContent: a tab of a pane whose Title is shown as its header.
using System.Windows;
using System.Windows.Controls;

namespace AvalonDock
{
    public class ManagedContent : TabItem
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string),
            typeof(ManagedContent), new PropertyMetadata(null, (d, e) => ((ManagedContent)d).Header = e.NewValue));

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public void Activate()
        {
            IsSelected = true;
            Focus();
        }
    }
}
