// Stands in for Telerik UI for WPF: RadGridView as a plain WPF DataGrid with the grid events the code handles.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls.GridView;

namespace Telerik.Windows.Controls
{
    public class RadGridView : DataGrid
    {
        public static readonly new RoutedEvent SelectionChangedEvent =
            EventManager.RegisterRoutedEvent("SelectionChanged", RoutingStrategy.Bubble, typeof(EventHandler<SelectionChangeEventArgs>), typeof(RadGridView));

        public static readonly RoutedEvent DeletingEvent =
            EventManager.RegisterRoutedEvent("Deleting", RoutingStrategy.Bubble, typeof(EventHandler<GridViewDeletingEventArgs>), typeof(RadGridView));

        public static readonly RoutedEvent RowEditEndedEvent =
            EventManager.RegisterRoutedEvent("RowEditEnded", RoutingStrategy.Bubble, typeof(EventHandler<GridViewRowEditEndedEventArgs>), typeof(RadGridView));

        public static readonly RoutedEvent SelectedCellsChangedEvent =
            EventManager.RegisterRoutedEvent("SelectedCellsChanged", RoutingStrategy.Bubble, typeof(EventHandler<GridViewSelectedCellsChangedEventArgs>), typeof(RadGridView));

        public new event EventHandler<SelectionChangeEventArgs> SelectionChanged
        {
            add { AddHandler(SelectionChangedEvent, value); }
            remove { RemoveHandler(SelectionChangedEvent, value); }
        }

        public event EventHandler<GridViewDeletingEventArgs> Deleting
        {
            add { AddHandler(DeletingEvent, value); }
            remove { RemoveHandler(DeletingEvent, value); }
        }

        public event EventHandler<GridViewRowEditEndedEventArgs> RowEditEnded
        {
            add { AddHandler(RowEditEndedEvent, value); }
            remove { RemoveHandler(RowEditEndedEvent, value); }
        }

        public new event EventHandler<GridViewSelectedCellsChangedEventArgs> SelectedCellsChanged
        {
            add { AddHandler(SelectedCellsChangedEvent, value); }
            remove { RemoveHandler(SelectedCellsChangedEvent, value); }
        }

        /// <summary>
        /// This stub has no group panel, so setting this property changes nothing on screen, unlike
        /// Telerik's grid, which shows or hides its grouping area.
        /// </summary>
        public bool ShowGroupPanel { get; set; }

        public new event EventHandler<GridViewSortingEventArgs> Sorting;

        protected override void OnSorting(DataGridSortingEventArgs eventArgs)
        {
            var direction = eventArgs.Column.SortDirection;
            // NewSortingState is never filled in, so handlers always see None. Telerik's grid
            // passes the state the column is about to take.
            var args = new GridViewSortingEventArgs
            {
                Column = eventArgs.Column,
                DataControl = this,
                OldSortingState = direction == null ? SortingState.None : direction == ListSortDirection.Ascending ? SortingState.Ascending : SortingState.Descending
            };
            Sorting?.Invoke(this, args);
            eventArgs.Handled = args.Cancel;
            if (!args.Cancel)
            {
                base.OnSorting(eventArgs);
            }
        }

        /// <summary>
        /// Each read builds a fresh copy, so adding to or removing from it selects nothing, unlike
        /// Telerik's SelectedItems, which is a live collection that changes the selection.
        /// </summary>
        public new IList<object> SelectedItems => base.SelectedItems.Cast<object>().ToList();

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new GridViewRow();
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            RaiseEvent(new SelectionChangeEventArgs(SelectionChangedEvent));
        }

        protected override void OnSelectedCellsChanged(SelectedCellsChangedEventArgs e)
        {
            base.OnSelectedCellsChanged(e);
            RaiseEvent(new GridViewSelectedCellsChangedEventArgs(SelectedCellsChangedEvent));
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // The grid's own delete runs only when no handler cancels it.
            if (e.Key == Key.Delete && SelectedItems.Count > 0)
            {
                var args = new GridViewDeletingEventArgs(DeletingEvent);
                RaiseEvent(args);
                e.Handled = args.Cancel;
            }
            base.OnPreviewKeyDown(e);
        }

        protected override void OnRowEditEnding(DataGridRowEditEndingEventArgs e)
        {
            base.OnRowEditEnding(e);
            if (!e.Cancel)
                Dispatcher.BeginInvoke(new Action(() => RaiseEvent(new GridViewRowEditEndedEventArgs(RowEditEndedEvent,
                    e.EditAction == DataGridEditAction.Commit ? e.Row.Item : null))));
        }
    }

    public class GridViewDataColumn : DataGridTextColumn
    {
    }

    public class SelectionChangeEventArgs : RoutedEventArgs
    {
        public SelectionChangeEventArgs(RoutedEvent routedEvent)
            : base(routedEvent)
        {
        }
    }

    /// <summary>
    /// Unlike Telerik's args, these carry no Items, so a handler must read the rows to be deleted
    /// from the grid's selection.
    /// </summary>
    public class GridViewDeletingEventArgs : RoutedEventArgs
    {
        public GridViewDeletingEventArgs(RoutedEvent routedEvent)
            : base(routedEvent)
        {
        }

        public bool Cancel { get; set; }
    }

    public class GridViewRowEditEndedEventArgs : RoutedEventArgs
    {
        public GridViewRowEditEndedEventArgs(RoutedEvent routedEvent, object newData)
            : base(routedEvent)
        {
            NewData = newData;
        }

        public object NewData { get; }
    }

    public enum SortingState
    {
        None,
        Ascending,
        Descending
    }

    public class GridViewSortingEventArgs : EventArgs
    {
        public DataGridColumn Column { get; set; }

        public RadGridView DataControl { get; set; }

        public SortingState OldSortingState { get; set; }

        public SortingState NewSortingState { get; set; }

        public bool Cancel { get; set; }
    }
}

namespace Telerik.Windows.Controls.GridView
{
    public class GridViewSelectedCellsChangedEventArgs : RoutedEventArgs
    {
        public GridViewSelectedCellsChangedEventArgs(RoutedEvent routedEvent)
            : base(routedEvent)
        {
        }
    }

    public class GridViewRow : DataGridRow
    {
    }
}
