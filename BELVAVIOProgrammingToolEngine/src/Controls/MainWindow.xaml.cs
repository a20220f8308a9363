/*
 * The main WPF window shows the view model's documents in an AvalonDock document pane and keeps
 * the two in step. The constructor registers the window as the IMainContextService, subscribes to
 * the view model's document events, and builds View menu entries for the dockable panels and the
 * size presets. Each sequence document gets a DocumentContent holding a ScrollViewer around a
 * SequenceArea, and both are stored on the document under "View" and "Editor" so later handlers
 * can find them. Selection flows both ways: choosing a pane tab sets ViewModel.ActiveDocument, and
 * ActiveDocumentChanged moves the pane selection. Menu and keyboard commands act on the active
 * document's editor.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using AvalonDock;
using SequenceTool.ViewModels;

namespace SequenceTool.Controls
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, IMainContextService
    {
        /// <summary>
        /// Logger for this window type, assigned once in the static constructor.
        /// </summary>
        private static readonly ILog log;

        static MainWindow()
        {
            log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
            // Runs once, before the first MainWindow is created, so the theme is in place when the
            // first window's XAML loads.
            ThemeFactory.ChangeTheme(new Uri("pack://application:,,,/BELVAVIOProgrammingToolEngine;component/Assets/aero.normalcolor.xaml"));
        }

        public MainWindow()
        {
            InitializeComponent();
            // Registers this window as a constant, so anything that resolves IMainContextService
            // gets this instance.
            GlobalsHost.Instance.DependencyResolver.Bind<IMainContextService>().ToConstant(this);

            // These subscriptions and all the steps below need DataContext to already hold an
            // IMainViewModel; if it does not, ViewModel is null and this line throws.
            ViewModel.ActiveDocumentChanged += OnActiveDocumentChanged;
            ViewModel.DocumentContextChanged += OnDocumentContextChanged;
            ViewModel.DocumentAdded += OnDocumentAdded;
            ViewModel.DocumentRemoved += OnDocumentRemoved;

            // The call order here sets the order of the entries in the View menu.
            AddDockableContentViewItem(projectContent);
            AddDockableContentViewItem(propertyContent);
            AddDockableContentViewItem(connectionContent);
            AddDockableContentViewItem(scriptOutputContent);
            AddDockableContentViewItem(scriptErrorContent);
            AddDockableContentViewItem(toolContent);

            // Each preset becomes a MenuItem whose ResizeDocumentData carries the offset;
            // OnViewSizeSubmenuOpened compares these values with the editor's Size to tick the
            // current one.
            AddSizeViewItem("Very small", -5);
            AddSizeViewItem("Small", -2);
            AddSizeViewItem("Normal", 0);
            AddSizeViewItem("Large", 2);
            AddSizeViewItem("Very large", 5);

            // Documents that exist before DocumentAdded was subscribed get their views here.
            foreach (DocumentViewModel document in ViewModel.Documents)
                Visualize(document);

            UpdateDocumentPaneSelection();
        }

        /// <summary>
        /// The 'as' cast gives null when DataContext is missing or of another type.
        /// </summary>
        IMainViewModel ViewModel
        {
            get { return DataContext as IMainViewModel; }
        }

        void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            // Gives keyboard focus to the main grid once the window is loaded.
            Keyboard.Focus(mainGrid);
        }

        void OnWindowClosing(object sender, CancelEventArgs e)
        {
            // A false return from CloseProject cancels the close, so the window stays open.
            if (!ViewModel.CloseProject())
                e.Cancel = true;
        }

        void OnDocumentClosed(object sender, EventArgs e)
        {
            // Finds the document by comparing its stored view with the closed DocumentContent;
            // First throws InvalidOperationException if no document matches.
            DocumentViewModel document = ViewModel.Documents.First(s => s.GetData("View") == sender);
            ViewModel.RemoveDocument(document);
        }

        void OnDocumentContextChanged(object sender, EventArgs e)
        {
            // Rebuilds the pane from scratch and keeps only views whose document is in the current
            // DocumentContext.
            documentPane.Items.Clear();
            foreach (DocumentViewModel document in ViewModel.Documents)
            {
                object view = document.GetData("View");
                if (view != null && ViewModel.DocumentContext == document.Context)
                    documentPane.Items.Add(view);
            }
        }

        void OnDocumentAdded(object sender, DocumentAddedEventArgs eventArgs)
        {
            // Only sequence documents get a view; other document types are ignored here.
            if (eventArgs.Document is SequenceDocumentViewModel)
                Visualize(eventArgs.Document as SequenceDocumentViewModel);
        }

        void OnDocumentRemoved(object sender, DocumentRemovedEventArgs eventArgs)
        {
            // Undoes the work of Visualize: takes the view out of the pane, unhooks Closed, and
            // detaches the editor from its view model.
            object view = eventArgs.Document.GetData("View");
            DocumentContent documentContent = view as DocumentContent;
            Trace.Assert(documentContent != null);
            documentPane.Items.Remove(documentContent);
            documentContent.Closed -= OnDocumentClosed;

            if (eventArgs.Document is SequenceDocumentViewModel)
            {
                SequenceArea editor = eventArgs.Document.GetData("Editor") as SequenceArea;
                Trace.Assert(editor != null);
                // Clears the editor's link to the sequence view model of the removed document.
                editor.ViewModel = null;
            }

            documentPane.Items.Remove(view);
        }

        /// <summary>
        /// Scrolls by the least amount that brings the requested rectangle into view. Example:
        /// HorizontalOffset 100 and ActualWidth 400 show x from 100 to 500; LowerRight.X 600
        /// scrolls to 200, while UpperLeft.X 50 scrolls to 50. When the rectangle is wider than the
        /// viewport, its right or bottom edge wins.
        /// </summary>
        void OnSequenceAreaRequestView(object sender, SequenceAreaRequestViewEventArgs eventArgs)
        {
            Trace.Assert(sender is SequenceArea);
            SequenceArea sequenceArea = sender as SequenceArea;
            Trace.Assert(sequenceArea.Parent is ScrollViewer);
            ScrollViewer scrollViewer = sequenceArea.Parent as ScrollViewer;

            if (scrollViewer.HorizontalOffset + scrollViewer.ActualWidth < eventArgs.LowerRight.X)
                scrollViewer.ScrollToHorizontalOffset(eventArgs.LowerRight.X - scrollViewer.ActualWidth);
            else if (eventArgs.UpperLeft.X < scrollViewer.HorizontalOffset)
                scrollViewer.ScrollToHorizontalOffset(eventArgs.UpperLeft.X);

            if (scrollViewer.VerticalOffset + scrollViewer.ActualHeight < eventArgs.LowerRight.Y)
                scrollViewer.ScrollToVerticalOffset(eventArgs.LowerRight.Y - scrollViewer.ActualHeight);
            else if (eventArgs.UpperLeft.Y < scrollViewer.VerticalOffset)
                scrollViewer.ScrollToVerticalOffset(eventArgs.UpperLeft.Y);
        }

        /// <summary>
        /// Closing goes through OnWindowClosing, so the project can still veto it.
        /// </summary>
        void CloseExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }

        void CanClose(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Only sequence documents have an editor to select in.
        /// </summary>
        void SelectAllExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (ViewModel.ActiveDocument is SequenceDocumentViewModel)
            {
                object editor = ViewModel.ActiveDocument.GetData("Editor");
                Trace.Assert(editor != null);
                (editor as SequenceArea).SelectAll();
            }
        }

        void DeleteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Deletes the selection through the document's inner view model, not through the
            // editor control.
            if (ViewModel.ActiveDocument is SequenceDocumentViewModel)
                (ViewModel.ActiveDocument as SequenceDocumentViewModel).ViewModel.RemoveSelection();
        }

        void CanSelectAll(object sender, CanExecuteRoutedEventArgs e)
        {
            // This command is enabled only while the active document is a sequence document.
            e.CanExecute = ViewModel.ActiveDocument is SequenceDocumentViewModel;
        }

        void ShowAboutBoxExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            AboutBox aboutBox = new AboutBox(this);
            aboutBox.ShowDialog();
        }

        void CanShowAboutBox(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Toggles a panel: a hidden panel is shown, and a panel in any other state is hidden.
        /// </summary>
        void ViewDockableContentExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter is DockableContent)
            {
                DockableContent content = e.Parameter as DockableContent;
                if (content.State == DockableContentState.Hidden)
                {
                    content.Show();
                    // Forces a layout pass right after the panel is shown.
                    UpdateLayout();
                }
                else content.Hide();
            }
        }

        void CanViewDockableContent(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        void ResizeDocumentExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter is ResizeDocumentData)
            {
                ResizeDocumentData data = e.Parameter as ResizeDocumentData;
                // Resizes only a sequence editor; for other active documents the command does
                // nothing.
                if (ViewModel.ActiveDocument is SequenceDocumentViewModel)
                    GetActiveSequenceEditor().Size = data.NewSize;
            }
        }

        void CanResizeDocument(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// The document whose stored view matches the selected tab, compared by reference, becomes
        /// the active document.
        /// </summary>
        void OnDocumentPaneSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            foreach (DocumentViewModel document in ViewModel.Documents)
            {
                object view = document.GetData("View");
                if (documentPane.SelectedItem == view)
                    ViewModel.ActiveDocument = document;
            }
        }

        void OnActiveDocumentChanged(object sender, EventArgs eventArgs)
        {
            UpdateDocumentPaneSelection();
        }

        /// <summary>
        /// Sends sequence documents to the overload that builds their view; other kinds stay
        /// without a view.
        /// </summary>
        void Visualize(DocumentViewModel document)
        {
            if (document is SequenceDocumentViewModel)
                Visualize(document as SequenceDocumentViewModel);
        }

        /// <summary>
        /// Builds the view stack for one document: DocumentContent, then ScrollViewer, then
        /// SequenceArea. OnSequenceAreaRequestView relies on the SequenceArea being the direct
        /// content of the ScrollViewer.
        /// </summary>
        void Visualize(SequenceDocumentViewModel document)
        {
            ScrollViewer scrollViewer = new ScrollViewer();
            scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            scrollViewer.Focusable = true;

            SequenceArea sequenceArea = new SequenceArea();
            sequenceArea.RequestScrollTo += OnSequenceAreaRequestView;
            // Sets both DataContext and the ViewModel property, so bindings and code in the editor
            // see the same inner view model.
            sequenceArea.DataContext = document.ViewModel;
            sequenceArea.ViewModel = document.ViewModel;
            sequenceArea.AllowDrop = true;
            scrollViewer.Content = sequenceArea;

            DocumentContent documentContent = new DocumentContent();
            documentContent.IsCloseable = true;
            documentContent.Closed += OnDocumentClosed;
            documentContent.Content = scrollViewer;

            // Databinding to viewmodel name
            Binding nameBinding = new Binding("Name");
            nameBinding.Mode = BindingMode.OneWay;
            // The binding resolves against documentContent.DataContext, which is set to the
            // document below, so the tab title follows the document's Name.
            documentContent.SetBinding(AvalonDock.ManagedContent.TitleProperty, nameBinding);

            // Save to db for later removal or lookup
            document.SetData("View", documentContent);
            // OnDocumentClosed, OnDocumentRemoved, selection sync and the commands all look up
            // these two keys.
            document.SetData("Editor", sequenceArea);

            // Set datacontext to viewmodel
            documentContent.DataContext = document;

            // Only add if we are in context
            if (ViewModel.DocumentContext == document.Context)
                documentPane.Items.Insert(0, documentContent);
        }

        /// <summary>
        /// Refreshes each panel entry each time the View menu opens, so it reflects the panel's
        /// current state.
        /// </summary>
        void OnViewSubmenuOpened(object sender, RoutedEventArgs e)
        {
            foreach (Control item in viewMenuItem.Items)
            {
                if (item is DockableContentViewMenuItem)
                    (item as DockableContentViewMenuItem).Refresh();
            }
        }

        /// <summary>
        /// Ticks the size preset equal to the active editor's Size, for example Large when Size is
        /// 2. When the active document is not a sequence document, the ticks are left unchanged.
        /// </summary>
        void OnViewSizeSubmenuOpened(object sender, RoutedEventArgs e)
        {
            if (ViewModel.ActiveDocument is SequenceDocumentViewModel)
            {
                int currentSize = GetActiveSequenceEditor().Size;
                foreach (Control item in viewSizeMenuItem.Items)
                {
                    if (item is MenuItem)
                    {
                        MenuItem menuItem = item as MenuItem;
                        // Every MenuItem here comes from AddSizeViewItem, which always sets a
                        // ResizeDocumentData parameter.
                        Trace.Assert(menuItem.CommandParameter is ResizeDocumentData);
                        int size = (menuItem.CommandParameter as ResizeDocumentData).NewSize;
                        menuItem.IsChecked = size == currentSize;
                    }
                }
            }
        }

        void OnErrorListMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // ErrorItemViewModel is a value type, so the cast goes through a nullable; an empty or
            // foreign selection gives no value and nothing happens.
            ErrorItemViewModel? errorItem = errorList.SelectedItem as ErrorItemViewModel?;
            if (errorItem.HasValue)
                ViewModel.SelectErrorItem(errorItem.Value);
        }

        /// <summary>
        /// The command parameter is the panel itself, which ViewDockableContentExecuted then shows
        /// or hides.
        /// </summary>
        void AddDockableContentViewItem(DockableContent content)
        {
            DockableContentViewMenuItem menuItem = new DockableContentViewMenuItem(content);
            menuItem.Command = Commands.ViewDockableContent;
            menuItem.CommandParameter = content;
            viewMenuItem.Items.Add(menuItem);
        }

        void AddSizeViewItem(string header, int newSize)
        {
            MenuItem menuItem = new MenuItem();
            menuItem.Command = Commands.ResizeDocument;
            menuItem.CommandParameter = new ResizeDocumentData(newSize);
            menuItem.Header = header;
            viewSizeMenuItem.Items.Add(menuItem);
        }

        /// <summary>
        /// Selects the active document's tab, or clears the selection when there is no active
        /// document.
        /// </summary>
        void UpdateDocumentPaneSelection()
        {
            if (ViewModel.ActiveDocument != null)
                documentPane.SelectedItem = ViewModel.ActiveDocument.GetData("View");
            else documentPane.SelectedItem = null;
        }

        /// <summary>
        /// Callers must first check that the active document is a sequence document; the 'as' cast
        /// returns null if "Editor" holds no SequenceArea.
        /// </summary>
        SequenceArea GetActiveSequenceEditor()
        {
            Trace.Assert(ViewModel.ActiveDocument is SequenceDocumentViewModel);
            object activeEditor = ViewModel.ActiveDocument.GetData("Editor");
            return activeEditor as SequenceArea;
        }

        /// <summary>
        /// Only MainContext.Errors is handled; for any other context nothing happens.
        /// </summary>
        public void FocusContent(MainContext context)
        {
            if (context == MainContext.Errors)
                scriptErrorContent.Activate();
        }
    }
}
