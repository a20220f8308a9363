/*
 * Page that mirrors a ProjectPreviewViewModel as AvalonDock document tabs and keeps the model's
 * ActiveDocument in step with the selected tab. On each DataContext change it builds a tab for
 * every sequence document: a scrolling SequenceArea inside a fixed DocumentContent. It stores the
 * tab and the editor on the document under the View and Editor keys. Those stored views link both
 * sides: the active document's View becomes the selected tab, and a selected tab is matched back
 * to its document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using SequenceTool.ViewModels;
using AvalonDock;

namespace SequenceTool.Controls
{
    public partial class ProjectPreviewPage : Page
    {
        public ProjectPreviewPage()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (ViewModel != null)
            {
                IList<Visual> documentItems = new List<Visual>(ViewModel.Documents.Count());

                foreach (DocumentViewModel document in ViewModel.Documents)
                {
                    Visualize(document, documentItems);
                }

                // Any failure while filling the pane or selecting the active tab, including a null
                // ActiveDocument, unvisualizes every document, empties the pane and rethrows with
                // the original stack.
                try
                {
                    documentPane.Items.Clear();

                    foreach (Visual documentView in documentItems)
                    {
                        documentPane.Items.Add(documentView);
                    }

                    documentPane.SelectedItem = ViewModel.ActiveDocument.GetData(ViewData);
                }
                catch (Exception)
                {
                    // something wrong here...
                    // cleanup document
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
                // With no usable new model, the previous one comes from e.OldValue, since
                // DataContext already holds the new value.
                ProjectPreviewViewModel oldViewModel = e.OldValue as ProjectPreviewViewModel;

                // cleanup document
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

        private void Visualize(SequenceDocumentViewModel document, IList<Visual> documentItems)
        {
            // document viewing
            ScrollViewer viewer = new ScrollViewer();
            viewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            viewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            viewer.Focusable = true;

            SequenceArea editor = new SequenceArea();
            editor.DataContext = document.ViewModel;
            editor.ViewModel = document.ViewModel;
            editor.Background = Brushes.White;
            editor.AllowDrop = true;
            editor.Size = -3;

            viewer.Content = editor;

            DocumentContent view = new DocumentContent();
            view.IsCloseable = false;
            view.IsFloatingAllowed = false;
            view.Content = viewer;
            // The tab title follows the document's Name, because the view's DataContext is set to
            // the document below.
            view.SetBinding(DocumentContent.TitleProperty, new Binding(NameViewModelPath) { Mode = BindingMode.OneWay });

            document.SetData(ViewData, view);
            document.SetData(EditorData, editor);
            view.DataContext = document;

            // Each view goes to the front, so tabs run in reverse model order: documents A, B, C
            // show as C, B, A.
            documentItems.Insert(0, view);

            // document finalization
            UpdateLayout();
            // Centres the scroll position: a ScrollableHeight of 800 gives a vertical offset of
            // 400.
            viewer.ScrollToVerticalOffset(viewer.ScrollableHeight / 2.0);
            viewer.ScrollToHorizontalOffset(viewer.ScrollableWidth / 2.0);
        }

        /// <summary>
        /// Non-sequence documents have no view, matching Visualize, so they are skipped.
        /// </summary>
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

        /// <summary>
        /// Keys shared by Visualize, the initial tab selection and OnDocumentPaneSelectionChanged;
        /// changing one breaks the match between tabs and documents.
        /// </summary>
        private const string NameViewModelPath = "Name";
        private const string ViewData = "View";
        private const string EditorData = "Editor";

        /// <summary>
        /// Scans all documents and compares each stored View by reference with the selected tab.
        /// The match becomes ActiveDocument, and no match leaves it unchanged.
        /// </summary>
        private void OnDocumentPaneSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            foreach (DocumentViewModel document in ViewModel.Documents)
            {
                object view = document.GetData(ViewData);

                if (documentPane.SelectedItem == view)
                {
                    ViewModel.ActiveDocument = document;
                }
            }
        }

        /// <summary>
        /// Null when DataContext is not a ProjectPreviewViewModel, which sends OnDataContextChanged
        /// to its cleanup branch and makes the selection handler do nothing.
        /// </summary>
        private ProjectPreviewViewModel ViewModel
        {
            get
            {
                return DataContext as ProjectPreviewViewModel;
            }
        }
    }
}
