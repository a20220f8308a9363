/*
 * Shows each of a project's documents as a tab in a document pane, rebuilding the tabs whenever
 * the window's DataContext changes. Each sequence document gets a scrolling SequenceArea inside a
 * pane that cannot be closed or floated. The pane and the editor are stored on the document under
 * the keys "View" and "Editor". The stored pane links tabs and documents both ways:
 * OnDataContextChanged selects the active document's tab, and the selection handler maps the
 * selected tab back to its document. Documents of other types get no tab.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using AvalonDock;
using SequenceTool.ViewModels;

namespace SequenceTool.Controls
{
    /// <summary>
    /// Interaction logic for ProjectPreviewWindow.xaml
    /// </summary>
    public partial class ProjectPreviewWindow : Window
    {
        public ProjectPreviewWindow()
        {
            InitializeComponent();
            this.DataContextChanged += OnDataContextChanged;
        }

        /// <summary>
        /// Builds every tab into a list before the pane is touched, so an exception while building
        /// leaves the old tabs in place. If filling the pane or selecting the active tab throws,
        /// every document is unvisualized, the pane is emptied and the exception is rethrown.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (ViewModel != null)
            {
                IList<Visual> documentItems = new List<Visual>(ViewModel.Documents.Count());
                foreach (DocumentViewModel document in ViewModel.Documents)
                {
                    Visualize(document, documentItems);
                }

                try
                {
                    documentPane.Items.Clear();
                    foreach (Visual item in documentItems)
                    {
                        documentPane.Items.Add(item);
                    }
                    // Selects, by reference, the pane that Visualize stored for the active
                    // document under "View".
                    documentPane.SelectedItem = ViewModel.ActiveDocument.GetData("View");
                }
                catch (Exception)
                {
                    foreach (DocumentViewModel document in ViewModel.Documents)
                    {
                        Unvisualize(document);
                    }
                    documentPane.Items.Clear();
                    throw;
                }
            }
            else
            {
                // With no usable view model, the documents of the previous one, if it was a
                // ProjectPreviewViewModel, are unvisualized before the pane is cleared.
                ProjectPreviewViewModel oldViewModel = e.OldValue as ProjectPreviewViewModel;
                if (oldViewModel != null)
                {
                    foreach (DocumentViewModel document in oldViewModel.Documents)
                    {
                        Unvisualize(document);
                    }
                }
                documentPane.Items.Clear();
            }
        }

        private void Visualize(DocumentViewModel document, IList<Visual> documentItems)
        {
            if (document is SequenceDocumentViewModel)
            {
                Visualize(document as SequenceDocumentViewModel, documentItems);
            }
        }

        /// <summary>
        /// The SequenceArea gets the document's inner ViewModel as both its DataContext and its
        /// ViewModel, and sits in an auto-scrolling ScrollViewer that becomes the pane's content.
        /// </summary>
        private void Visualize(SequenceDocumentViewModel document, IList<Visual> documentItems)
        {
            ScrollViewer scrollViewer = new ScrollViewer();
            scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            scrollViewer.Focusable = true;
            SequenceArea sequenceArea = new SequenceArea();
            sequenceArea.DataContext = document.ViewModel;
            sequenceArea.ViewModel = document.ViewModel;
            sequenceArea.Background = Brushes.White;
            sequenceArea.AllowDrop = true;
            sequenceArea.Size = -1;
            scrollViewer.Content = sequenceArea;

            DocumentContent editPane = new DocumentContent();
            editPane.IsCloseable = false;
            editPane.IsFloatingAllowed = false;
            editPane.Content = scrollViewer;

            Binding titleBinding = new Binding("Name");
            titleBinding.Mode = BindingMode.OneWay;
            editPane.SetBinding(ManagedContent.TitleProperty, titleBinding);

            // Storing the pane under "View" is what lets OnDataContextChanged and
            // OnDocumentPaneSelectionChanged match tabs to documents.
            document.SetData("View", editPane);
            document.SetData("Editor", sequenceArea);
            // The pane's DataContext is the document itself, so the "Name" binding above resolves
            // against the document and supplies the tab title.
            editPane.DataContext = document;

            // Inserting at index 0 reverses the order, so documents A, B, C become tabs C, B, A.
            documentItems.Insert(0, editPane);
        }

        private void Unvisualize(DocumentViewModel document)
        {
            if (document is SequenceDocumentViewModel)
            {
                Unvisualize(document as SequenceDocumentViewModel);
            }
        }

        private void Unvisualize(SequenceDocumentViewModel document)
        {
        }

        private void OnDocumentPaneSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            // Compares each document's stored view with the selection by reference; if nothing
            // matches, ActiveDocument is left as it was.
            foreach (DocumentViewModel document in ViewModel.Documents)
            {
                object view = document.GetData("View");
                if (documentPane.SelectedItem == view)
                {
                    ViewModel.ActiveDocument = document;
                }
            }
        }

        private ProjectPreviewViewModel ViewModel
        {
            get { return this.DataContext as ProjectPreviewViewModel; }
        }

    }
}
