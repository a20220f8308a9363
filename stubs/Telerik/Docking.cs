// Stands in for Telerik UI for WPF: the docking control, its pane groups (tab controls) and panes (tab items).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using Telerik.Windows.Controls.Docking;

namespace Telerik.Windows.Controls.Docking
{
    public enum DockPosition
    {
        Center
    }

    public class StateChangeEventArgs : RoutedEventArgs
    {
        public StateChangeEventArgs(RoutedEvent routedEvent, IEnumerable<RadPane> panes)
            : base(routedEvent)
        {
            Panes = panes;
        }

        public IEnumerable<RadPane> Panes { get; }
    }
}

namespace Telerik.Windows.Controls
{
    public class RadPane : TabItem
    {
        public bool IsHidden
        {
            get { return Visibility != Visibility.Visible; }
            set
            {
                Visibility = value ? Visibility.Collapsed : Visibility.Visible;
                // Hiding a pane is closing it: the docking around it hears of it.
                if (value)
                    RaiseEvent(new StateChangeEventArgs(RadDocking.CloseEvent, new[] { this }));
            }
        }

        public bool IsPinned { get; set; } = true;

        public bool CanFloat { get; set; }

        public DataTemplate ContextMenuTemplate { get; set; }

        public bool IsActive
        {
            get { return IsSelected && IsKeyboardFocusWithin; }
            set
            {
                IsSelected = value;
                if (value)
                    Focus();
            }
        }
    }

    public class RadPaneGroup : TabControl
    {
        public void AddItem(RadPane pane, DockPosition position)
        {
            Items.Add(pane);
        }

        public void RemovePane(RadPane pane)
        {
            Items.Remove(pane);
        }
    }

    /// <summary>Holds the pane groups; the layout it saves and loads is each pane's name and hidden state.</summary>
    public class RadDocking : ContentControl
    {
        public static readonly RoutedEvent CloseEvent =
            EventManager.RegisterRoutedEvent("Close", RoutingStrategy.Bubble, typeof(EventHandler<StateChangeEventArgs>), typeof(RadDocking));

        public event EventHandler<StateChangeEventArgs> Close
        {
            add { AddHandler(CloseEvent, value); }
            remove { RemoveHandler(CloseEvent, value); }
        }

        public IEnumerable<RadPane> Panes => Descendants(this).OfType<RadPane>().ToList();

        /// <summary>
        /// Telerik's SaveLayout also records groups, split containers and sizes, and it matches
        /// panes by the SerializationTag attached property. This stub keeps none of the placement
        /// and matches panes by Name, so loading restores no docking positions.
        /// </summary>
        public void SaveLayout(Stream destination)
        {
            var layout = new XElement("RadDocking", Panes.Select(p => new XElement("RadPane",
                new XAttribute("Name", p.Name), new XAttribute("IsHidden", p.IsHidden))));
            layout.Save(destination);
        }

        public void LoadLayout(Stream source)
        {
            var panes = Panes.ToDictionary(p => p.Name);
            foreach (var element in XElement.Load(source).Elements("RadPane"))
            {
                RadPane pane;
                if (panes.TryGetValue((string)element.Attribute("Name"), out pane))
                    pane.IsHidden = (bool)element.Attribute("IsHidden");
            }
        }

        private static IEnumerable<object> Descendants(DependencyObject parent)
        {
            foreach (var child in LogicalTreeHelper.GetChildren(parent))
            {
                yield return child;
                var element = child as DependencyObject;
                if (element != null)
                    foreach (var descendant in Descendants(element))
                        yield return descendant;
            }
        }
    }
}

namespace Telerik.Windows.Controls.Docking
{
    public class ActivePangeChangedEventArgs : RoutedEventArgs
    {
    }

    public class LayoutSerializationEventArgs : RoutedEventArgs
    {
    }
}
