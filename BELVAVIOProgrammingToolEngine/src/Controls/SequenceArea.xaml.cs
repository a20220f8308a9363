using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using SequenceTool.Models;
using SequenceTool.Statements;
using SequenceTool.ViewModels;

namespace SequenceTool.Controls
{
    //
    // Represents the UI area for statements and their connections.
    //

    public partial class SequenceArea : Canvas
    {
        //
        // Constructors.
        //

        public SequenceArea()
        {
            InitializeComponent();

            //
            // Initialize publicly visible member objects.
            //

            this.dragCopyArea = new Rect();

            //
            // Initialize preconstructed member objects.
            //

            this.gridPen = new Pen(new SolidColorBrush(Color.FromRgb(238, 238, 238)), 1.0);

            this.connectionPen            = new Pen(new SolidColorBrush(Colors.Black ), 2.0);
            this.connectionArrowPen       = new Pen(new SolidColorBrush(Colors.Black ), 2.0);
            this.connectionActiveArrowPen = new Pen(new SolidColorBrush(Colors.Black ), 2.0);
            this.selectedConnectionPen    = new Pen(new SolidColorBrush(Colors.Red   ), 2.0);
            this.markedConnectionPen      = new Pen(new SolidColorBrush(Colors.Gold), 2.0);

            this.connectionArrowBrush       = Brushes.Black;
            this.connectionActiveArrowBrush = Brushes.Black;
            this.selectedConnectionArrowBrush = Brushes.Red;
            this.markedConnectionArrowBrush = Brushes.Gold;

            this.readOnlyBgBrush =
                new SolidColorBrush(Color.FromRgb(238, 238, 238));

            this.selectionRegionPen = new Pen(new SolidColorBrush(Colors.Black), 1.0);
            this.selectionRegionPen.DashStyle = DashStyles.DashDot;

            //
            // Prepare timer.
            //

            this.tapTimer = new DispatcherTimer();
            this.tapTimer.Interval = TimeSpan.FromMilliseconds(200);
            this.tapTimer.Tick += OnTapTimerTick;

            //
            // Prepare active statement marker timer.
            //

            this.activeStatementMarkerTimer = new DispatcherTimer();
            this.activeStatementMarkerTimer.Interval = TimeSpan.FromMilliseconds(300);
            this.activeStatementMarkerTimer.Tick += OnActiveStatementMarkerTimerTick;

            //
            // Prepare Pens for indicating currently running statement cell.
            //

            this.activeRunningCellPen  = new Pen(new SolidColorBrush(Color.FromRgb(128, 153, 0)), 3.0);
            this.activeRunningCellBrush = Brushes.Transparent;
            this.activePausingCellPen  = new Pen(new SolidColorBrush(Colors.Gold), 3.0);
            this.activePausingCellBrush = Brushes.Transparent;
            this.activePausedCellPen  = new Pen(new SolidColorBrush(Colors.Red), 3.0);
            this.activePausedCellBrush = Brushes.Transparent;

            //
            // Prepare statement context menu.
            //

            ContextMenu statementContextMenu = this.Resources["statementContextMenu"] as ContextMenu;
            statementContextMenu.Opened += OnStatementContextMenuOpened;

            //
            // Create model-related delegate object to avoid recreating it repeatedly during
            // coming and going model attachments.
            //

            this.isReadOnlyChangedHandler = (object sender, EventArgs e) =>
            {
                OnIsReadOnlyChanged();
            };

            //
            // Initialize with some default values.
            //

            this.VisualWidth = DEFAULT_VISUAL_WIDTH;
            this.VisualHeight = DEFAULT_VISUAL_HEIGHT;

            this.zoomStep = 0;
        }

        
        //
        // Public properties.
        //

        //
        // Gets or sets the view-model which is represented in this UI area.
        //

        public SequenceViewModel ViewModel
        {
            get
            {
                return this.viewModel;
            }

            set
            {
                BindToModel(value);
            }
        }


        //
        // Returns true if a read-only view-model is attached.
        //

        public bool IsReadOnly
        {
            get
            {
                // With no model attached the area counts as read-only. Drops, drags, connects and
                // the context menu are all refused.
                return (viewModel == null) ? true : viewModel.IsReadOnly;
            }
        }


        //
        // Gets or sets the size step.
        //

        public int Size
        {
            get
            {
                return this.zoomStep;
            }
            set
            {
                SetSize(value);
            }
        }


        //
        // Gets a value indicating whether there is a selection in this area.
        //

        public bool HasSelection
        {
            get
            {
                // Requires an attached view-model; ViewModel is dereferenced without a check.
                return ViewModel.SelectedStatements.Count() != 0 ||
                       ViewModel.SelectedConnections.Count() != 0;
            }
        }


        //
        // Selects everything in this area.
        //

        public void SelectAll()
        {
            //
            // Do nothing if the user is involved in potentially changing selection.
            //

            if (this.isPointerDown) return;

            //
            // Deselect all Statements and Connections.
            //

            DeselectStatements();
            DeselectConnections();

            //
            // Select all Statements visually.
            //

            foreach (StatementNode statement in viewModel.AllStatements)
            {
                // Additive, non-toggling selection, so every statement ends up selected regardless
                // of its previous state.
                SelectStatement(statement, true, false);
            }

            //
            // Select all Connections visually.
            //

            foreach (Connection connection in viewModel.Connections)
            {
                // SelectConnection toggles an already selected connection off. This is safe here
                // only because DeselectConnections ran just above and the list starts empty.
                SelectConnection(connection, true);
            }

            InvalidateVisual();
        }


        //
        // Defines delegate types for events.
        //

        public delegate void RequestScrollToHandler(object sender,
                                                    SequenceAreaRequestViewEventArgs eventArgs);


        //
        // Defines events.
        //

        public event RequestScrollToHandler RequestScrollTo;


        //
        // Automatically called to perform drawing related tasks.
        //

        protected override void OnRender(DrawingContext context)
        {
            // Drawing order below matters. The drag copy is drawn first, so grid lines,
            // connections, the active marker and the rubber band all paint over it.
            base.OnRender(context);

            //
            // Skip rendering if no model is attached instead of doing unnecessary work
            // or dealing with invalid state.
            //
            if (this.viewModel == null) return;

            //
            // Render drag copy if one is set.
            //

            if (this.dragCopy != null)
            {
                context.DrawImage(this.dragCopy, this.dragCopyArea);
            }

            //
            // Render grid.
            //

            RenderGrid(context);

            //
            // Render Connections in this Canvas.
            //

            RenderConnections(context);

            //
            // Render selected Cell.
            //

            RenderActiveStatementMarker(context);

            //
            // Render drag selection if any.
            //

            if (isSelecting)
            {
                RenderSelectionRegion(context);
            }
        }


        //
        // Gets custom instance data from Connection that only this visual class understands.
        //

        private static ConnectionData GetConnectionData(Connection connection)
        {
            // Every connection of the bound model gets a ConnectionData under this key, in
            // BindToModel and OnElementsAdded. The assert catches a connection that reached
            // rendering or hit-testing without one.
            ConnectionData connectionData =
                                     connection.GetAssociatedData(DATAKEY_CONNECTIONDATA) as ConnectionData;
            Trace.Assert(connectionData != null);

            return connectionData;
        }


        //
        // Gets the position of a Statement.
        //
        // When reading this code, keep in mind that a statement's margin can be positive and
        // negative values.
        //

        private static Point GetStatementPosition(StatementNode statement)
        {
            // RepositionStatement sets Canvas.Left and Canvas.Top to the cell's visual centre. The
            // margin, which can be negative, is added to give the point the connection regions are
            // measured from.
            Point centerPosition = GetStatementCenterPosition(statement);

            double x = centerPosition.X + statement.Visual.Margin.Left;
            double y = centerPosition.Y + statement.Visual.Margin.Top;

            return new Point(x, y);
        }


        //
        // Gets the center position of a Statement.
        //

        private static Point GetStatementCenterPosition(StatementNode statement)
        {
            double x = Canvas.GetLeft(statement.Visual);
            double y = Canvas.GetTop(statement.Visual);

            return new Point(x, y);
        }


        //
        // Tests whether a given position is within the "visual" region of the Cell at that
        // position.
        //

        private bool IsInVisualRegion(Point position)
        {
            // A position can fall inside a cell but in the padding around the visual. Only the
            // inner VisualWidth x VisualHeight rectangle counts as hitting the statement. For
            // example, at step 0 in cell (0,0) the visual spans x 10..160 and y 10..60, out of the
            // 170x70 cell.
            Cell cell = GetCellByPosition(position);
            Point visualPosition = GetVisualPositionByCell(cell);
            Rect visualRegion = new Rect(visualPosition, new Size(VisualWidth, VisualHeight));

            return visualRegion.Contains(position);
        }


        //
        // Gets the area of a Cell.
        //

        private Rect GetCellRegion(Cell cell)
        {
            return new Rect(GetPositionByCell(cell), new Size(CellWidth, CellHeight));
        }


        //
        // Gets the area of a Cell's visual area.
        //

        private Rect GetCellVisualRegion(Cell cell)
        {
            return new Rect(GetVisualPositionByCell(cell), new Size(VisualWidth, VisualHeight));
        }


        //
        // Repositions a Statement.
        //

        private void RepositionStatement(StatementNode statement)
        {
            // The statement's cell decides the on-screen centre: column 2, row 1 at step 0 gives
            // (425, 105). Any temporary drag offset is overwritten.
            Point position = GetVisualCenterPositionByCell(statement.Cell);
            Canvas.SetLeft(statement.Visual, position.X);
            Canvas.SetTop(statement.Visual, position.Y);
        }


        //
        // Rescales all Statements.
        //

        private void RescaleStatements()
        {
            foreach (StatementNode statement in viewModel.AllStatements)
            {
                RescaleStatement(statement);
            }
        }


        //
        // Rescales a Statement.
        //

        private void RescaleStatement(StatementNode statement)
        {
            // Both sizes are read after the zoom step has already changed, so the old and new
            // sizes passed on are the same.
            double oldWidth = VisualWidth;
            double oldHeight = VisualHeight;
            statement.Visual.SetDimensions(new Size(VisualWidth, VisualHeight),
                                           new Size(oldWidth, oldHeight));

            //
            // Reposition statement.
            //

            RepositionStatement(statement);
        }


        //
        // Gets a top-level menu item by its name.
        //

        private static MenuItem GetMenuItemByName(ItemCollection items, string name)
        {
            // Returns the first top-level item whose Name matches, or null if none matches. Nested
            // submenus are not searched.
            MenuItem foundMenuItem = null;

            foreach (Object obj in items)
            {
                if (obj is MenuItem)
                {
                    MenuItem menuItem = obj as MenuItem;
                    if (menuItem.Name.Equals(name))
                    {
                        foundMenuItem = menuItem;
                        break;
                    }
                }
            }

            return foundMenuItem;
        }


        //
        // Binds to a view-model.
        //

        private void BindToModel(SequenceViewModel viewModel)
        {
            // Rebinding to the same model is a no-op, so existing associations and event
            // subscriptions are never doubled.
            if (viewModel != this.viewModel)
            {
                //
                // NOTE: DO NOT USE SET SEMANTICS TO ASSOCIATE CONNECTIONS WITH ADDITIONAL
                // NOTE: DATA OWNED BY THE VIEW BECAUSE THIS GUARANTEES NO LOST ASSOCIATIONS
                // NOTE: BECAUSE SET'S EXISTING MECHANISMS ARE NOT CATCHING ALL ASSOCIATION
                // NOTE: CHANGES BY BUGS/UNKOWN REASONS.
                //

                //
                // Associate connections with view-specific data.
                //

                if (viewModel != null)
                {
                    // Connection data is attached to the new model before any UI is touched. If
                    // one SetAssociatedData call throws, every association on the new model is
                    // cleared and the exception is rethrown. The canvas then stays bound to the
                    // old model with its children intact.
                    try
                    {
                        foreach (Connection connection in viewModel.Connections)
                        {
                            connection.SetAssociatedData(DATAKEY_CONNECTIONDATA,
                                                         new ConnectionData(connection));
                        }
                    }
                    catch (Exception)
                    {
                        foreach (Connection connection in viewModel.Connections)
                        {
                            connection.SetAssociatedData(DATAKEY_CONNECTIONDATA,
                                                         null);
                        }

                        throw;
                    }
                }

                //
                // Clear all UI content.
                //

                Children.Clear();

                //
                // Attach to new view-model.
                //

                if (viewModel != null)
                {
                    foreach (StatementNode statement in viewModel.AllStatements)
                    {
                        // Visuals are added before repositioning, so each one gets its cell's
                        // centre as Canvas.Left and Canvas.Top.
                        Children.Add(statement.Visual);
                        RepositionStatement(statement);
                    }
                }

                //
                // Deattach from old view-model.
                //

                if (this.viewModel != null)
                {
                    foreach (Connection connection in this.viewModel.Connections)
                    {
                        //
                        // NOTE: DO NOT USE SET SEMANTICS TO ASSOCIATE CONNECTIONS WITH ADDITIONAL
                        // NOTE: DATA OWNED BY THE VIEW BECAUSE THIS GUARANTEES NO LOST ASSOCIATIONS
                        // NOTE: BECAUSE SET'S EXISTING MECHANISMS ARE NOT CATCHING ALL ASSOCIATION
                        // NOTE: CHANGES BY BUGS/UNKOWN REASONS.
                        //

                        connection.SetAssociatedData(DATAKEY_CONNECTIONDATA, null);
                    }

                    //
                    // Unregister events.
                    //

                    this.viewModel.ActivityChanged -= OnSequenceActivityChanged;
                    // The same stored delegate instance is removed that was added. A fresh lambda
                    // would not match and would stay subscribed.
                    this.viewModel.IsReadOnlyChanged -= isReadOnlyChangedHandler;
                    this.viewModel.CellAssignmentChanged -= OnCellAssignmentChanged;
                    this.viewModel.ElementsAdded -= OnElementsAdded;
                    this.viewModel.ElementsRemoved -= OnElementsRemoved;
                    this.viewModel.ActiveStatementChanged -=
                                                 new SequenceViewModel.ActiveStatementChangedHandler(OnActiveStatementChanged);
                    this.viewModel.SelectRequested -= OnSelectRequested;

                    DeselectStatements();
                    DeselectConnections();

                    //
                    // Remove visual annotations for Connections.
                    //

                    this.viewModel.UnmarkAll();
                }

                //
                // Update view-model.
                //

                this.viewModel = viewModel;

                //
                // Ready-up new view-model and finalize wireup.
                //

                if (viewModel != null)
                {
                    // Dimensions and connection regions are computed before event handlers are
                    // attached. Events raised during the rebind cannot run against
                    // half-initialised connection data.
                    RecalculateDimensions();
                    RecalculateConnectionRegions();

                    RescaleStatements();

                    viewModel.ActivityChanged += OnSequenceActivityChanged;
                    viewModel.IsReadOnlyChanged += isReadOnlyChangedHandler;
                    viewModel.CellAssignmentChanged += OnCellAssignmentChanged;
                    viewModel.ElementsAdded += OnElementsAdded;
                    viewModel.ElementsRemoved += OnElementsRemoved;
                    viewModel.ActiveStatementChanged +=
                                                 new SequenceViewModel.ActiveStatementChangedHandler(OnActiveStatementChanged);
                    viewModel.SelectRequested += OnSelectRequested;
                }

                //
                // Force read-only aspects update.
                //

                OnIsReadOnlyChanged();
            }
        }



        //
        // Adds a Statement at its current UI position in the model.
        //
        // Returns true if added.
        //

        private bool AddStatement(StatementNode statement)
        {
            bool added = false;

            // The model may refuse the statement, for example for an occupied cell. The caller
            // then has to remove the visual it added itself.
            if (viewModel.AddStatement(statement))
            {
                added = true;
            }

            return added;
        }


        //
        // Returns a value indicating if a Statement is selected.
        //

        private bool IsSelectedStatement(StatementNode statement)
        {
            return ViewModel.SelectedStatements.Contains(statement);
        }


        //
        // Selects a Statement.
        //

        private void SelectStatement(StatementNode statement, bool additiveSelect, bool toggle)
        {
            // A non-additive select clears all statement selections first and resets every child's
            // Z-index to 0.
            if (!additiveSelect) DeselectStatements();

            if (!ViewModel.SelectedStatements.Contains(statement))
            {
                ViewModel.SelectStatement(statement); //< Select
                statement.ViewModel.IsSelected = true; //< Update binding

                //
                // Move the statement over all other statements.
                //
                // NOTE: BINDINGS REALLY NEED TWO WAY THIS IS AN EXAMPLE OF TWO-WAY DATA MANDATORY NEED
                //

                Panel.SetZIndex(statement.Visual, ViewModel.SelectedStatements.Count());
            }
            else
            {
                //
                // Toggle Statement's selection status.
                //

                if (additiveSelect && toggle)
                {
                    ViewModel.DeselectStatement(statement);
                    statement.ViewModel.IsSelected = false;
                }
            }
        }


        //
        // Deselects all Statements.
        //

        private void DeselectStatements()
        {
            //
            // Deselect all statements in view-model.
            //
            // NOTE: WITH TWO WAY THEN THIS CODE IS NOT NEEDED
            // NOTE: WITH BINDINGS THIS CODE IS NOT NEEDED, KEEPING IT IN FOR NOW UNTIL DO TOTAL VERIFICATION
            //

            foreach (StatementNode statement in ViewModel.SelectedStatements)
            {
                statement.ViewModel.IsSelected = false;
            }

            //
            // Clear selections of statements.
            //

            ViewModel.DeselectStatements();

            //
            // Send all statements to the bottom.
            //
            // NOTE: BINDINGS REALLY NEED TWO WAY THIS IS AN EXAMPLE OF TWO-WAY DATA MANDATORY NEED
            //

            for (int index = 0; index < Children.Count; index++)
            {
                //
                // NOTE :FRAGILE AND UGLY
                // NOTE: ASSUMING THAT WE KNOW THERE ARE NO OTHER THINGS ON THE BOTTOM CAN BE
                // NOTE: RISKY
                //
                Panel.SetZIndex(Children[index], 0);
            }
        }


        //
        // Selects a Connection.
        //

        private void SelectConnection(Connection connection, bool additiveSelect)
        {
            // SelectConnection toggles: clicking a selected connection deselects it. A
            // non-additive click clears the others first, so clicking the only selected connection
            // leaves nothing selected.
            if (!additiveSelect) ViewModel.DeselectConnections();

            if (!ViewModel.SelectedConnections.Contains(connection))
            {
                ViewModel.SelectConnection(connection);
            }
            else
            {
                ViewModel.DeselectConnection(connection);
            }
        }


        //
        // Deselects all Connections.
        //

        private void DeselectConnections()
        {
            //
            // NOTE: WITH TWO WAY THEN THIS CODE IS NOT NEEDED
            //
            ViewModel.DeselectConnections();
        }


        //
        // Gets the Statement at a given position if any.
        //

        private StatementNode GetStatementByPosition(Point position)
        {
            // The hit test uses only the cell grid. Callers also check IsInVisualRegion so that
            // clicks in the padding are ignored.
            Cell cell = GetCellByPosition(position);

            return viewModel.GetStatementByCell(cell);
        }


        //
        // Advances the Canvas's dimension based on its content.
        //

        private void RecalculateDimensions()
        {
            // With no statements the minimum size drops to 0, so the surrounding scroll area can
            // shrink to its viewport.
            if (!viewModel.AllStatements.Any())
            {
                this.MinWidth = 0;
                this.MinHeight = 0;

                return;
            }

            int maxColumn = 0;
            int maxRow = 0;

            foreach (StatementNode statement in viewModel.AllStatements)
            {
                // The cell is derived from the visual's current Canvas position, not from
                // statement.Cell. During a move both must agree, which RepositionStatement ensures
                // before this runs.
                Point cell = GetCell(statement.Visual);
                int column = (int)cell.X;
                int row = (int)cell.Y;
                maxColumn = Math.Max(maxColumn, column);
                maxRow = Math.Max(maxRow, row);
            }

            //
            // NOTE: EXTRA COLUMNS RESERVE SIMPLE SPACE FOR THE ACTION MENU HOTSPOT
            // NOTE: EXTRA ROWS RESERVE SIMPLE SPACE FOR THE INPIN TEXT ON BOTH SIDES OF CONNECTIONS
            // NOTE: missing side space for pin in pin text.
            //

            int columnsVisualized = maxColumn + 2;
            int rowsVisualized = maxRow + 4;

            //
            // NOTE: WE WANT THIS TO BE THE TRUE VACUUM DIMENSION OF THE CANVAS IF THERE ARE STATEMENTS
            // NOTE: IF THERE ARE NO STATEMENTS WE WANT THIS SET TO 0 TO ALLOW THE AREA TO SHRINK
            // NOTE: THIS ONLY CALCULATES THE LARGEST STATEMENT CORNER EXISTING AS THE MINIMUM CANVAS SIZE
            // NOTE: AS IT IS CALCULATED ABOVE: 0,0 ORIGIN == 0 CELL
            // NOTE: THIS CALCULATION DOES NOT ACCOUNT FOR STATEMENT WIDTH AND HEIGHT BEYOND THE LAST VALUE
            // NOTE: OF PINPADDING THAT WAS ADDED ABOVE TO COMPENSATE FOR THIS
            //

            this.MinWidth = columnsVisualized * CellWidth;
            this.MinHeight = rowsVisualized * CellHeight;
        }


        //
        // Recalculates connections' regions.
        //

        private void RecalculateConnectionRegions()
        {
            // Regions are computed from the live visual positions. During a drag those positions
            // hold unsnapped previews, so this must not run then.
            Trace.Assert(isDragging == false);

            //
            // NOTE: MAKE SURE THIS LOGIC IS SAME AS RendererConnections.
            //

            //
            // Get visual center of cell.
            //

            Point visualCenter = new Point(VisualWidth / 2, VisualHeight / 2);

            //
            // For all connections: Calculate regions.
            //

            foreach (Connection connection in viewModel.Connections)
            {
                //
                // Visit connection subtypes.
                //

                if (connection is StatementToStatementConnection)
                {
                    //
                    // Get connection properties.
                    //

                    StatementToStatementConnection statementToStatementConnection =
                        connection as StatementToStatementConnection;
                    Point outStatementPosition = GetStatementPosition(connection.OutNode);
                    Point inStatementPosition = GetStatementPosition(statementToStatementConnection.InNode);

                    //
                    // Decide connectors' exact shapes.
                    //

                    Point outConnectorShapeEnd = new Point(Math.Round(outStatementPosition.X + visualCenter.X),
                                                           Math.Round(outStatementPosition.Y + visualCenter.Y));

                    Point inConnectorShapeEnd = new Point(inStatementPosition.X + visualCenter.X,
                                                          inStatementPosition.Y + visualCenter.Y);

                    //
                    // Decide connectors' visual borders.
                    //

                    double middleX = inConnectorShapeEnd.X;
                    Point middleConnectorShapeEnd = new Point(middleX, outConnectorShapeEnd.Y);

                    //
                    // Decide selection regions.
                    //

                    Rect horizontalSelectionRegion = new Rect();
                    Rect verticalSelectionRegion = new Rect();

                    // Horizontal hit band: spans between the two X values and is 20 high, centred
                    // on the out statement's row. Example: out at x 100, in at x 440, y 200 gives
                    // a band of (100, 190, 340, 20).
                    horizontalSelectionRegion.Width = Math.Max(Math.Abs(middleX - outConnectorShapeEnd.X), 0);
                    horizontalSelectionRegion.Height = CONNECTION_REGION_WIDTH;

                    if (middleConnectorShapeEnd.X > outConnectorShapeEnd.X)
                        horizontalSelectionRegion.X = outConnectorShapeEnd.X;
                    else
                        horizontalSelectionRegion.X = middleConnectorShapeEnd.X;

                    horizontalSelectionRegion.Y = outConnectorShapeEnd.Y - CONNECTION_REGION_WIDTH / 2;

                    // Vertical hit band: 20 wide, centred on the in statement's column, spanning
                    // from the corner to the in statement. Same-row connections get a zero-height
                    // band.
                    verticalSelectionRegion.Width = CONNECTION_REGION_WIDTH;
                    verticalSelectionRegion.Height =
                        Math.Max(Math.Abs(middleConnectorShapeEnd.Y - inConnectorShapeEnd.Y), 0);

                    if (inConnectorShapeEnd.Y > outConnectorShapeEnd.Y)
                        verticalSelectionRegion.Y = middleConnectorShapeEnd.Y;
                    else
                        verticalSelectionRegion.Y = inConnectorShapeEnd.Y;

                    verticalSelectionRegion.X = middleConnectorShapeEnd.X - CONNECTION_REGION_WIDTH / 2;

                    //
                    // Get connection info structure.
                    //

                    ConnectionData connectionData = GetConnectionData(connection);

                    // Index 0 is always the horizontal leg and index 1 the vertical leg. Drag
                    // selection requires both to lie inside the rubber band.
                    connectionData.SelectionRegions[0] = horizontalSelectionRegion;
                    connectionData.SelectionRegions[1] = verticalSelectionRegion;
                }
            }
        }


        //
        // Event raised when the drag enters the Canvas during a drop operation
        // with an item from the ToolBox.
        //

        private void OnCanvasDragEnter(object sender, DragEventArgs e)
        {
            // Only toolbox factories are accepted. sender == e.Source limits this to drags
            // entering the canvas itself rather than bubbling from a child.
            if (!IsReadOnly &&
                e.Data.GetDataPresent("ToolBoxItemFactory") &&
                sender == e.Source)
            {
                //
                // Fetch Statement to be added based on information from the drop data.
                //

                IToolBoxStatementFactory factory =
                    (IToolBoxStatementFactory)e.Data.GetData("ToolBoxItemFactory");
                // A new statement is created on every DragEnter. It is discarded again on
                // DragLeave, so leaving and re-entering builds a fresh one.
                this.statement = factory.CreateStatement();

                // The visual must be in the tree to be measured and rendered into the bitmap
                // below.
                this.Children.Add(this.statement.Visual);

                //
                // Add a dimmed screenshot of the Statement's UI.
                //

                this.statement.Visual.Opacity = 0.5;
                this.statement.Visual.Width = VisualWidth;
                this.statement.Visual.Height = VisualHeight;
                // Width, height and opacity must be applied by a layout pass before the snapshot.
                // Otherwise the brush captures the old size.
                this.statement.Visual.UpdateLayout();
                // The bitmap is VisualWidth x VisualHeight pixels at 96 DPI, so one pixel equals
                // one device-independent unit. At step 0 it is 150x50.
                RenderTargetBitmap rtb = new RenderTargetBitmap(VisualWidth,
                                                                VisualHeight,
                                                                96.0, 96.0,
                                                                PixelFormats.Pbgra32);
                DrawingVisual drawingVisual = new DrawingVisual();
                DrawingContext drawingContext = drawingVisual.RenderOpen();
                Rect bounds = VisualTreeHelper.GetDescendantBounds(this.statement.Visual);

                using (drawingContext)
                {
                    VisualBrush visualBrush = new VisualBrush(this.statement.Visual);
                    drawingContext.DrawRectangle(visualBrush, null,
                                                 new Rect(new Point(), bounds.Size));
                }

                // The snapshot comes from a VisualBrush of the live visual. The visual must still
                // be visible and at 0.5 opacity at this point, which is why hiding happens only
                // afterwards.
                rtb.Render(drawingVisual);
                this.dragCopy = rtb;
                this.dragCopyArea.Width = this.dragCopy.Width;
                this.dragCopyArea.Height = this.dragCopy.Height;

                // The real visual stays in Children but hidden until drop, and only the bitmap
                // follows the pointer. Opacity is restored so the visual appears solid once
                // dropped.
                this.statement.Visual.Visibility = Visibility.Hidden;
                this.statement.Visual.Opacity = 1;

                //
                // Clear all selections, because dragging of Statements will not be possible
                // after this.
                //

                DeselectStatements();
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
        }


        //
        // Event raised when the drag leaves the Canvas during a drop operation
        // with an item from the ToolBox.
        //

        private void OnCanvasDragLeave(object sender, DragEventArgs e)
        {
            // statement is non-null only between an accepted DragEnter and the matching drop or
            // leave.
            if (statement != null)
            {
                //
                // Undo what's been done in response to the DragEnter-event.
                //

                this.dragCopy = null;
                Children.Remove(statement.Visual);
                this.statement = null;
                InvalidateVisual();
            }
        }


        //
        // Event raised when the mouse is released over the Canvas
        // during a drop operation with an item from the ToolBox.
        //

        private void OnCanvasDrop(object sender, DragEventArgs e)
        {
            if (this.statement != null)
            {
                //
                // Prepare Statement for being added.
                //

                this.statement.Visual.Visibility = Visibility.Visible;
                // dragPosition comes from the last DragOver. The statement snaps to the cell under
                // the pointer, not under the bitmap's corner.
                this.statement.Cell = SnapToNearestCell(this.statement.Visual, this.dragPosition);

                //
                // Add Statement to the Canvas.
                //

                if (!AddStatement(this.statement))
                {
                    //
                    // NO BINDING WE NEED TWO WAY?
                    //
                    Children.Remove(this.statement.Visual);
                }

                //
                // Clean up.
                //

                this.dragCopy = null;
                this.statement = null;
                InvalidateVisual();
            }
        }


        //
        // Event raised when the mouse is dragged over the Canvas
        // during a drop operation with an item from the ToolBox.
        //

        private void OnCanvasDragOver(object sender, DragEventArgs e)
        {
            // DragOver is ignored when DragEnter rejected the data. In that case dragCopy was
            // never created.
            if (this.statement != null && this.dragCopy != null)
            {
                UpdateDragPosition(e.GetPosition(this));
            }
        }


        //
        // Event raised when the mouse left button is pressed down
        // over the Canvas.
        //

        private void OnCanvasMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //
            // Do nothing if the user is involved in a drag operation.
            //

            if (this.isDragging) return;

            //
            // Get mouse position.
            //

            Point position = e.GetPosition(this);

            //
            // Handle Statement click.
            //

            StatementNode clickedStatement = GetStatementByPosition(position);

            // A statement counts as clicked only inside its visual rectangle. Clicks in the
            // surrounding padding fall through to connection hit-testing and rubber-band
            // selection.
            if ((clickedStatement != null) && (IsInVisualRegion(position)))
            {
                // Only the left Shift key makes the selection additive.
                bool additiveSelect = Keyboard.IsKeyDown(Key.LeftShift);

                //
                // Handle click with control pressed and a single selected statement.
                //

                if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) &&
                    this.ViewModel.SelectedStatements.Count() == 1)
                {
                    //
                    // Try to connect the Statements.
                    //

                    StatementNode fromStatement = this.ViewModel.SelectedStatements.First();

                    if (!IsReadOnly)
                    {
                        Connect(fromStatement, clickedStatement);
                    }
                }
                else
                {
                    //
                    // Handle clicking with or without shift pressed.
                    //

                    if (!additiveSelect)
                    {
                        //
                        // Handle Statement selection when user is not adding statements to a selection..
                        //

                        if (!IsSelectedStatement(clickedStatement))
                        {
                            SelectStatement(clickedStatement, false, false);
                        }

                        //
                        // Don't allow dragging in read-only mode, but always allow selections.
                        //

                        if (!IsReadOnly)
                        {
                            // canDrag only arms a drag. The move starts in OnCanvasMouseMove once
                            // the pointer passes the system drag distance.
                            this.canDrag = true;
                        }

                        //
                        // Mark statement if the user didn't drag.
                        //

                        if (this.ViewModel.SelectedStatements.Count() == 1)
                        {
                            this.canMarkStatementPath = true;
                        }
                    }
                    else
                    {
                        //
                        // Handle Statement selection when user is adding statements to a selection.
                        //

                        SelectStatement(clickedStatement, true, true);
                    }
                }

                //
                // Clear connections when mixed-selection initialization is not used.
                //

                if (!additiveSelect)
                {
                    DeselectConnections();
                }
            }
            else
            {
                //
                // Handle Connection click.
                //
                bool additiveSelect = Keyboard.IsKeyDown(Key.LeftShift);

                //
                // Only wipe out outher selections if the Shift key isn't down.
                //
                if (!additiveSelect)
                {
                    DeselectStatements();
                }

                // Connections are hit-tested only after no statement visual matched, so statements
                // win where they overlap a connection band.
                Connection connection = GetConnectorByPosition(position);

                if (connection != null)
                {
                    SelectConnection(connection, additiveSelect);
                }
                else
                {
                    //
                    // Do nothing if user is trying to do additive select mode.
                    //

                    if (!additiveSelect)
                    {
                        //
                        // Prepare for drag selection.
                        //

                        canSelect = true;

                        //
                        // Clear all connection selections.
                        //

                        DeselectConnections();
                    }
                }
            }

            //
            // Capture pointer.
            //
            pointerDownPosition = e.GetPosition(this);
            isPointerDown = true;
            InvalidateVisual();
            // Capturing the mouse makes the matching button-up arrive here even when the pointer
            // is released outside the canvas.
            CaptureMouse();
            // Handling the preview event stops child statement visuals from receiving the left
            // press.
            e.Handled = true;
            // The timer fires 200 ms after the press. If the button is released first, mouse-up
            // stops it and nothing is marked.
            this.tapTimer.Start();
        }

        private void OnTapTimerTick(object sender, EventArgs e)
        {
            //
            // Mark the statement path if the pointer is still down on a single statement.
            //
            if (this.canMarkStatementPath)
            {
                // canMarkStatementPath is set only when exactly one statement is selected, so
                // First() has an element.
                this.ViewModel.MarkStatementPath(ViewModel.SelectedStatements.First());
            }

            // A one-shot: each press triggers at most one marking. The marks last until mouse-up
            // calls UnmarkAll.
            tapTimer.Stop();

            InvalidateVisual();
        }

        private void OnActiveStatementMarkerTimerTick(object sender, EventArgs e)
        {
            // Toggled every 300 ms, and only while the timer runs, which is only in
            // FollowingPausing. This makes the marker blink.
            this.isActiveStatementMarkerVisible = ! this.isActiveStatementMarkerVisible;

            InvalidateVisual();
        }


        //
        // Event raised when the mouse right button is pressed down
        // over the Canvas.
        //

        private void OnCanvasPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            //
            // Do nothing if the user is involved in a drag operation.
            //

            if (isDragging) return;

            //
            // Get mouse position.
            //

            Point position = e.GetPosition(this);

            //
            // Handle right-click on a Statement.
            //

            StatementNode clickedStatement = GetStatementByPosition(position);

            if (clickedStatement != null && IsInVisualRegion(position))
            {
                // The right-clicked statement is remembered for the context-menu handlers. Right
                // button-up clears it.
                this.rightSelectedStatement = clickedStatement;

                //
                // Select statement.
                //

                this.SelectStatement(this.rightSelectedStatement, true, false);

                //
                // Show context menu.
                //

                if (IsReadOnly) return; //< Rules aren't clear for context menus in read-only as of now.

                ContextMenu statementContextMenu = this.Resources["statementContextMenu"] as ContextMenu;
                statementContextMenu.PlacementTarget = this;
                statementContextMenu.IsOpen = true;
            }
        }


        //
        // Event raised when the mouse left button is released over the Canvas.
        //

        private void OnCanvasMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A drag and a rubber band are never active at the same time.
            Trace.Assert(this.isDragging == false || this.isSelecting == false);

            //
            // Handle drag operation.
            //
            if (isDragging)
            {
                //
                // Calculate the origin of the current drag operation.
                //NOTE: BINDING, NO 2 WAY DATA BINDING
                Point origin = GetVisualPositionByCell(viewModel.SelectedStatements.First().Cell);

                //
                // Calculate movement.
                //

                Vector delta = e.GetPosition(this) - pointerDownPosition;

                //
                // Convert to cell movement.
                //

                int deltaColumn;
                int deltaRow;

                // Rounding is half away from zero, since the int cast truncates toward zero. With
                // 170-wide cells: +100 gives +1, +80 gives 0, -100 gives -1.
                if (delta.X > 0.0)
                {
                    deltaColumn = (int)(delta.X / CellWidth + 0.5);
                }
                else
                {
                    deltaColumn = (int)(delta.X / CellWidth - 0.5);
                }

                if (delta.Y > 0.0)
                {
                    deltaRow = (int)(delta.Y / CellHeight + 0.5);
                }
                else
                {
                    deltaRow = (int)(delta.Y / CellHeight - 0.5);
                }

                //
                // Move the model's statements by the drag.
                //

                if (deltaColumn != 0 || deltaRow != 0)
                {
                    int column = viewModel.SelectedStatements.First().Cell.column;
                    int row = viewModel.SelectedStatements.First().Cell.row;

                    // Finds the smallest column and row any selected statement would reach after
                    // the move.
                    foreach (StatementNode statement in viewModel.SelectedStatements)
                    {
                        column = Math.Min(column, statement.Cell.column + deltaColumn);
                        row = Math.Min(row, statement.Cell.row + deltaRow);
                    }

                    // If the group would cross column or row 0, the whole move is shifted back by
                    // the overshoot. Example: leftmost at column 1 with deltaColumn -3 gives -2,
                    // so deltaColumn becomes -1 and the group keeps its shape at column 0.
                    if (column < 0)
                    {
                        deltaColumn += -column;
                    }

                    if (row < 0)
                    {
                        deltaRow += -row;
                    }

                    //NOTE: BINDING, NO 2 WAY DATA BINDING
                    this.viewModel.MoveStatements(deltaColumn, deltaRow,
                                                        this.viewModel.SelectedStatements);
                }

                //
                // Reposition driven statements.
                //

                foreach (StatementNode statement in viewModel.SelectedStatements)
                {
                    RepositionStatement(statement);
                }

                //
                // Clear up.
                //
                this.isDragging = false;

                // Recalculated only after isDragging is cleared, because
                // RecalculateConnectionRegions asserts no drag is active.
                RecalculateDimensions();
                RecalculateConnectionRegions();
            }
            else if (this.isSelecting) //<  Handle drag selection if any.
            {
                //
                // Clean up.
                //

                this.isSelecting = false;

                //
                // Apply drag selection.
                //

                foreach (StatementNode statement in viewModel.AllStatements)
                {
                    //
                    // NOTE :BINDS WITH SELECTED STATEMENTS LIST NEEDS TWO WAY
                    //
                    if (statement.ViewModel.IsSelected)
                    {
                        SelectStatement(statement, true, false);
                    }
                }

                foreach (Connection connection in viewModel.Connections)
                {
                    ConnectionData connectionData =
                        (ConnectionData)connection.GetAssociatedData(DATAKEY_CONNECTIONDATA);

                    if (connectionData.IsDragSelected)
                    {
                        SelectConnection(connection, true);
                    }

                    // The provisional flag is cleared for every connection, selected or not, so
                    // the next rubber band starts clean.
                    connectionData.IsDragSelected = false;
                }
            }

            // Clears any marks set by the tap timer on every release, so marks show only while the
            // button is held.
            this.ViewModel.UnmarkAll();

            InvalidateVisual();
            // All gesture flags are reset on every left release, whatever gesture took place.
            this.canDrag = false;
            this.canSelect = false;
            this.canMarkStatementPath = false;
            this.isPointerDown = false;
            this.tapTimer.Stop();

            Trace.Assert(this.isDragging == false);
            Trace.Assert(this.isSelecting == false);

            ReleaseMouseCapture();
        }

        private void OnCanvasPreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Cleared on button-up unless the context menu is open. The menu's handlers still need
            // the statement while it is shown.
            ContextMenu statementContextMenu = this.Resources["statementContextMenu"] as ContextMenu;
            if (!statementContextMenu.IsOpen)
            {
                this.rightSelectedStatement = null;
            }
        }


        //
        // Event raised when the mouse is moved while over the Canvas.
        //

        private void OnCanvasMouseMove(object sender, MouseEventArgs e)
        {
            //
            // Handle drag movement.
            //
            if (this.isDragging)
            {
                //
                // Remember pointer position.
                //
                this.currentPointerPosition = e.GetPosition(this);

                //
                // Move all Statements to a pre-drop position.
                //
                foreach (StatementNode statement in this.ViewModel.SelectedStatements)
                {
                    // Selected visuals follow the pointer freely from their cell centres. They
                    // snap only on release.
                    Vector delta = this.currentPointerPosition - this.pointerDownPosition;
                    Point center = GetVisualCenterPositionByCell(statement.Cell);
                    // Clamped at 0 so a preview cannot be dragged past the canvas's top or left
                    // edge.
                    Canvas.SetLeft(statement.Visual, Math.Max(0, center.X + delta.X));
                    Canvas.SetTop(statement.Visual, Math.Max(0, center.Y + delta.Y));
                }

                InvalidateVisual();
            }
            else if (this.isSelecting) //<  Handle drag movement.
            {
                //
                // Remember pointer position.
                //
                this.currentPointerPosition = e.GetPosition(this);

                //
                // Create selection region.
                //

                Point topLeft = new Point(Math.Min(this.currentPointerPosition.X,
                                                   this.pointerDownPosition.X),
                                          Math.Min(this.currentPointerPosition.Y,
                                                   this.pointerDownPosition.Y));
                Point bottomRight = new Point(Math.Max(this.currentPointerPosition.X,
                                                       this.pointerDownPosition.X),
                                              Math.Max(this.currentPointerPosition.Y,
                                                       this.pointerDownPosition.Y));

                // The band is normalised from any drag direction into a rectangle with
                // non-negative size.
                this.selectionRegion = new Rect(topLeft, bottomRight);

                //
                // Process selection region.
                //

                foreach (StatementNode statement in viewModel.AllStatements)
                {
                    Rect cellVisualRegion = GetCellVisualRegion(statement.Cell);
                    // A statement counts only when its whole visual rectangle lies inside the
                    // band. Statements selected before the band started stay flagged.
                    statement.ViewModel.IsSelected =
                        selectionRegion.Contains(cellVisualRegion) ||
                        ViewModel.SelectedStatements.Contains(statement);
                }

                foreach (Connection connection in viewModel.Connections)
                {
                    ConnectionData connectionData =
                        (ConnectionData)connection.GetAssociatedData(DATAKEY_CONNECTIONDATA);

                    // A connection is drag-selected only if both its legs lie fully inside the
                    // band. A connection without regions would count as inside.
                    bool inRegion = true;

                    foreach (Rect connectionRegion in connectionData.SelectionRegions)
                    {
                        if (!selectionRegion.Contains(connectionRegion))
                        {
                            inRegion = false;
                            break;
                        }
                    }

                    connectionData.IsDragSelected = inRegion;
                }

                InvalidateVisual();
            }
            else if (e.LeftButton == MouseButtonState.Pressed &&
                     this.ViewModel.SelectedStatements.Count() != 0 &&
                     this.canDrag)
            {
                //
                // Start drag operation if mouse moves far enough.
                //

                Vector delta = e.GetPosition(null) - this.pointerDownPosition;

                // A drag begins only beyond the system drag threshold in either axis, so small
                // jitter during a click does not move statements.
                if (e.LeftButton == MouseButtonState.Pressed &&
                    (Math.Abs(delta.X) > SystemParameters.MinimumHorizontalDragDistance ||
                     Math.Abs(delta.Y) > SystemParameters.MinimumVerticalDragDistance))
                {
                    this.isDragging = true;
                }
            }
            else if (e.LeftButton == MouseButtonState.Pressed &&
                     this.canSelect)
            {
                //
                // Start drag selection if mouse moves far enough.
                //

                Vector delta = e.GetPosition(null) - this.pointerDownPosition;

                if (e.LeftButton == MouseButtonState.Pressed &&
                    (Math.Abs(delta.X) > SystemParameters.MinimumHorizontalDragDistance ||
                     Math.Abs(delta.Y) > SystemParameters.MinimumVerticalDragDistance))
                {
                    // The rubber band begins beyond the same threshold. Until then a click on
                    // empty space only clears selections.
                    this.isSelecting = true;
                }
            }
        }

        //
        // Event raised when the mouse wheel is turned while over the Canvas.
        //

        private void OnCanvasMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                // Zoom needs Ctrl to be held. A wheel delta above 1 zooms in and anything else
                // zooms out. The ±5 checks here keep SetSize from throwing on wheel input.
                if (e.Delta > 1)
                {
                    if (this.zoomStep < 5)
                    {
                        SetSize(this.zoomStep + 1);
                    }
                }
                else
                {
                    if (this.zoomStep > -5)
                    {
                        SetSize(this.zoomStep - 1);
                    }
                }
            }
        }


        //
        // Works out the best cell to drop a Statement at and adjusts the Statement
        // to fit into that cell.
        //

        private Cell SnapToNearestCell(UIElement visual, Point position)
        {
            //
            // Work out cell at drop position.
            //

            int column = (int)position.X / CellWidth;
            int row = (int)position.Y / CellHeight;

            //
            // Move Statement to cell.
            //

            Canvas.SetLeft(visual, (column + 0.5) * CellWidth);
            Canvas.SetTop(visual, (row + 0.5) * CellHeight);

            //
            // Return cell.
            //

            return new Cell(column, row);
        }


        //
        // Gets the Cell where a given position is.
        //

        private Cell GetCellByPosition(Point position)
        {
            // Coordinates truncate toward zero, so small negative positions map to cell 0.
            int x = (int)position.X;
            int y = (int)position.Y;

            int column = x / CellWidth;
            int row = y / CellHeight;

            return new Cell(column, row);
        }


        //
        // Gets the position of a Cell.
        //

        private Point GetPositionByCell(Cell cell)
        {
            return new Point(cell.column * CellWidth, cell.row * CellHeight);
        }


        //
        // Gets the position of a Cell's visual area.
        //

        private Point GetVisualPositionByCell(Cell cell)
        {
            Point visualCenterPosition = GetVisualCenterPositionByCell(cell);
            // The visual is centred in its cell, leaving CELLPADDING on each side. At step 0, cell
            // (0,0) has its visual at (10, 10).
            return new Point(visualCenterPosition.X - VisualWidth * 0.5,
                             visualCenterPosition.Y - VisualHeight * 0.5);
        }


        //
        // Gets the center position of a Cell's visual area.
        //

        private Point GetVisualCenterPositionByCell(Cell cell)
        {
            // Cell (2,1) at step 0 gives (2.5 x 170, 1.5 x 70) = (425, 105).
            return new Point((cell.column + 0.5) * CellWidth, (cell.row + 0.5) * CellHeight);
        }


        //
        // Gets the Connection at a given position if any.
        //

        private Connection GetConnectorByPosition(Point position)
        {
            // Returns the first connection in model order whose band contains the point.
            // Overlapping bands resolve to the earliest one.
            foreach (Connection connection in viewModel.Connections)
            {
                if (GetConnectionData(connection).SelectionRegionContains(position))
                {
                    return connection;
                }
            }

            return null;
        }


        //
        // Sets the UI area's size.
        //

        private void SetSize(int newSize)
        {
            if (newSize < -5 || newSize > 5)
            {
                throw new System.ArgumentException("Invalid size");
            }

            Trace.Assert(newSize >= -5 && newSize <= 5);

            // CellWidth and CellHeight are derived from these two values. Every position computed
            // after this line already uses the new zoom step.
            VisualWidth = DEFAULT_VISUAL_WIDTH + WIDTH_PER_STEP * newSize;
            VisualHeight = DEFAULT_VISUAL_HEIGHT + HEIGHT_PER_STEP * newSize;

            // Visuals are rescaled and repositioned before connection regions and canvas
            // dimensions are recalculated. Those calculations read the statement positions this
            // step writes.
            RescaleStatements();
            InvalidateVisual();
            RecalculateConnectionRegions();
            RecalculateDimensions();

            // The step is stored last. Size therefore reports the new step only after the rescale
            // has finished without throwing.
            this.zoomStep = newSize;
        }

        
        //
        // Renders the grid.
        //

        private void RenderGrid(DrawingContext context)
        {
            //
            // Render vertical lines.
            //
            // NOTE: NO HARE CODED STUFF
            //
            int columns = (int)(ActualWidth / CellWidth);
            // Lines start at index 1, so no line is drawn at the top or left edge. Each line spans
            // the full ActualWidth or ActualHeight, not just the populated cells.
            int rows = (int)(ActualHeight / CellHeight);

            for (int column = 1; column <= columns; column++)
            {
                context.DrawLine(gridPen,
                                 new Point(column * CellWidth, 0),
                                 new Point(column * CellWidth, ActualHeight));
            }

            //
            // Render horizontal lines.
            //

            for (int row = 1; row <= rows; row++)
            {
                context.DrawLine(gridPen,
                                 new Point(0, row * CellHeight),
                                 new Point(ActualWidth, row * CellHeight));
            }
        }


        //
        // Renders a marker for the currently active statement.
        //

        public void RenderActiveStatementMarker(DrawingContext context)
        {
            // The marker is drawn only while a statement is active and the blink phase is visible.
            if (ViewModel.ActiveStatement != null && this.isActiveStatementMarkerVisible)
            {
                Trace.Assert(viewModel.Activity != SequenceActivity.Editing);

                //
                // Choose visuals depending on activity.
                //

                Brush brush;
                Pen pen;

                switch (viewModel.Activity)
                {
                    case SequenceActivity.FollowingRunning:
                        {
                            brush = this.activeRunningCellBrush;
                            pen = this.activeRunningCellPen;
                        }

                        break;

                    case SequenceActivity.FollowingPausing:
                        {
                            brush = this.activePausingCellBrush;
                            pen = this.activePausingCellPen;
                        }

                        break;

                    case SequenceActivity.FollowingPaused:
                        {
                            brush = this.activePausedCellBrush;
                            pen = this.activePausedCellPen;
                        }

                        break;

                    // Any activity without a case here throws during rendering, so a new activity
                    // needs an entry in this switch.
                    default:
                        throw new Exception("Unexpected enum value");
                }

                //
                // Render marker.
                //

                Rect bounds = GetCellRegion(ViewModel.ActiveStatement.Cell);
                context.DrawRoundedRectangle(brush, pen, bounds, 8, 8);
            }
        }


        //
        // Renders Connections.
        //

        private void RenderConnections(DrawingContext context)
        {
            //
            // Render all connections that are not in a selection or a mark.
            //

            foreach (Connection connection in viewModel.Connections)
            {
                if (!ViewModel.SelectedConnections.Contains(connection) &&
                    !ViewModel.MarkedConnections.Contains(connection))
                {
                    //
                    // Choose visualizer function for more derived connection.
                    //

                    if (connection is StatementToStatementConnection)
                    {
                        RenderConnection(context, connection as StatementToStatementConnection);
                    }
                }
            }

            //
            // Render all marked connections.
            //

            foreach (Connection connection in ViewModel.MarkedConnections)
            {
                //
                // Choose visualizer function for more derived connection.
                //

                if (connection is StatementToStatementConnection)
                {
                    RenderConnection(context, connection as StatementToStatementConnection);
                }
            }

            //
            // Render all selected connections last.
            //

            foreach (Connection connection in ViewModel.SelectedConnections)
            {
                //
                // Choose visualizer function for more derived connection.
                //

                if (connection is StatementToStatementConnection)
                {
                    RenderConnection(context, connection as StatementToStatementConnection);
                }
            }
        }

        //
        // Renders a StatementToStatementConnection.
        //
        // NOTE: MAKE SURE THIS LOGIC IS SAME AS RecalculateConnectionRegions.
        //

        private void RenderConnection(DrawingContext context,
                                      StatementToStatementConnection connection)
        {
            //
            // Get connection data.
            //

            ConnectionData connectionData = GetConnectionData(connection);

            //
            // Get visual center of cell.
            //

            Point visualCenter = new Point(CellWidth / 2, CellHeight / 2);

            //
            // Get connection properties.
            //
            Point outStatementPosition = GetStatementCenterPosition(connection.OutNode);
            // Lines run between the Canvas.Left and Canvas.Top of the two visuals, which are the
            // cell centres once repositioned. While dragging they follow the previews.
            Point inStatementPosition = GetStatementCenterPosition(connection.InNode);

            //
            // Calculate the extents of this connection.
            //
            Vector magnitude = inStatementPosition - outStatementPosition;
            magnitude.X = Math.Abs(magnitude.X);
            magnitude.Y = Math.Abs(magnitude.Y);

            double extentsX = magnitude.X;
            double extentsY = magnitude.Y;

            //
            // Calculate the corners of the right angle this connection makes.
            //

            double middleX = inStatementPosition.X;
            // The corner point is shared with RecalculateConnectionRegions: horizontal at the out
            // row, then vertical in the in column.
            Point middle = new Point(middleX, outStatementPosition.Y);

            //
            // Figure out if we need to mark this connection as visually selected, so that it will be rendered
            // in that selection color.
            //

            bool isSelectedConnection = ViewModel.SelectedConnections.Contains(connection)
                                        || connectionData.IsDragSelected;

            //
            // Render.
            // This includes changing the connection's color depending on whether the connection is marked.
            //

            Pen gridPen = this.connectionPen;

            // Selection colour wins over the mark colour, and either replaces the default black.
            if (isSelectedConnection)
            {
                gridPen = this.selectedConnectionPen;
            }
            else if (ViewModel.MarkedConnections.Contains(connection))
            {
                gridPen = this.markedConnectionPen;
            }

            context.DrawLine(gridPen, outStatementPosition, middle);
            context.DrawLine(gridPen, middle, inStatementPosition);

            //
            // Choose recursive versus step-only mode.
            //
            // NOTE: NOT A GOOD SOLUTION
            //

            int xSign = inStatementPosition.X > outStatementPosition.X ? 1 : -1;
            int ySign = inStatementPosition.Y > outStatementPosition.Y ? 1 : -1;

            //
            // Define middle shape.
            //
            // NOTE: NOT SURE ABOUT THIS, LOOK INTO THIS...
            //

            double middleEndShape = inStatementPosition.Y - ySign * CellHeight/2;
            
            //
            // Render up-down connector and text , recursive.
            //

            if (ySign * middleEndShape > ySign * outStatementPosition.Y)
            {
                //
                // Render connector.
                //

                double arrowAngle = inStatementPosition.Y > outStatementPosition.Y ? 0 : 180;
                // The tip stops 5 units (CELLPADDING/2) past the cell edge, inside the padding. In
                // the example it lands at y = 145.
                Point arrowEndPosition =
                    new Point(inStatementPosition.X,
                              middleEndShape + ySign * CELLPADDING / 2);

                //
                // NOTE: SELECTION 
                //
                bool arrowSelected = ViewModel.SelectedConnections.Contains(connection) ||
                                     connectionData.IsDragSelected;
                
                RenderConnectorArrow(context, connection, arrowAngle, arrowEndPosition, arrowSelected,
                                     (this.ViewModel.ActiveStatement == connection.InNode));

                //
                // Render text.
                //

                if (connectionData.PinText != null)
                {
                    //
                    // NOTE: SELECTION JUST POSSIBLY SHOULD NOT ACTUALLY CHANGE THE COLOR OF THE
                    // NOTE: TEXT, BUT HELP BE MORE VISIBLE IN DETERMINING WHAT LINE IS BEING
                    // NOTE: EMBODIED WHEN MORE THAN ONE CONNECTION EXITS A STATEMENT'S OUTPUTS,
                    // NOTE:NOW WE KNOW, SELECTION COLOR IS CONNECTION'S COLOR.
                    //
                    TransformGroup textTransform = connectionData.PinTextTransform;

                    ((RotateTransform)(textTransform.Children[0])).Angle = -(ySign * 90);
                    ((TranslateTransform)(textTransform.Children[1])).X = Math.Round(arrowEndPosition.X - ySign * 15);
                    ((TranslateTransform)(textTransform.Children[1])).Y = Math.Round(arrowEndPosition.Y - ySign * 7);
                }
            }
            else if (ySign * middleEndShape < ySign * (outStatementPosition.Y - ySign * CELLPADDING))
            {
                //
                // Render left-right connector against own body recursively.
                //

                //
                // Render connector.
                //

                double arrowAngle = inStatementPosition.X > outStatementPosition.X ? -90 : 90;
                // This is the in cell's near side edge in X. The name says Y but the value is an X
                // coordinate.
                double middleEndShapeY = inStatementPosition.X - xSign * CellWidth / 2;
                Point arrowEndPosition = new Point(middleEndShapeY + xSign * CELLPADDING / 2,
                                                   outStatementPosition.Y);

                //
                // NOTE: SELECTION
                //
                bool arrowSelected = ViewModel.SelectedConnections.Contains(connection) ||
                                     connectionData.IsDragSelected;

                RenderConnectorArrow(context, connection, arrowAngle, arrowEndPosition, arrowSelected,
                                     (this.ViewModel.ActiveStatement == connection.InNode));

                //
                // Render text.
                //

                TransformGroup textTransform = connectionData.PinTextTransform;

                ((RotateTransform)(textTransform.Children[0])).Angle = 0;

                // The pin text sits on the far side of the arrow from the target: 20 units clear,
                // and shifted by its own width when the text lies to the left.
                if (connectionData.PinText != null)
                {
                    if (xSign > 0)
                    {
                        ((TranslateTransform)(textTransform.Children[1])).X = Math.Round(arrowEndPosition.X - 20 - connectionData.PinText.Width);
                    }
                    else
                    {
                        ((TranslateTransform)(textTransform.Children[1])).X = Math.Round(arrowEndPosition.X + 20);
                    }

                    ((TranslateTransform)(textTransform.Children[1])).Y = Math.Round(arrowEndPosition.Y - 15);
                }
            }

            //
            // Render text.
            //

            if (connectionData.PinText != null)
            {
                // Pin text is drawn in every case, but only the two arrow branches update its
                // transform. Otherwise the transform from an earlier render is reused.
                context.PushTransform(connectionData.PinTextTransform);
                context.DrawText(connectionData.PinText, new Point());
                context.Pop();
            }
        }


        //
        // Renders the selection region.
        //

        private void RenderSelectionRegion(DrawingContext context)
        {
            Trace.Assert(this.isSelecting == true);
            context.DrawRectangle(Brushes.Transparent, this.selectionRegionPen, this.selectionRegion);
        }


        //
        // Renders a Connector's arrow.
        //
        // NOTE: SELECTION
        //

        private void RenderConnectorArrow(DrawingContext context,
                                          Connection connection,
                                          double angle,
                                          Point connectorEndPosition,
                                          bool isSelected, bool isToCellActive)
        {
            ConnectionData connectionData = GetConnectionData(connection);

            //
            // Get arrow resource.
            //

            Path arrow = (Path)this.Resources["ConnectorTriangle"];

            //
            // Orient arrow.
            //

            TransformGroup arrowTransform = connectionData.ArrowTransform;
            ((RotateTransform)(arrowTransform.Children[0])).Angle = angle;
            ((TranslateTransform)(arrowTransform.Children[1])).X = connectorEndPosition.X;
            ((TranslateTransform)(arrowTransform.Children[1])).Y = connectorEndPosition.Y;

            //
            // Modify arrow's visuals depending on connection selection status.
            //
            // NOTE: MARKING TOO SHOULD PERHAPS BE LIMITED TO TEXT?
            //

            Brush brush = (isToCellActive) ? this.connectionActiveArrowBrush : this.connectionArrowBrush;

            // Selection colour wins over the mark colour, which wins over the active or normal
            // brush.
            if (isSelected)
            {
                brush = this.selectedConnectionArrowBrush;
            }
            else if (ViewModel.MarkedConnections.Contains(connection))
            {
                brush = this.markedConnectionArrowBrush;
            }

            Pen pen = (isToCellActive) ? this.connectionActiveArrowPen : this.connectionArrowPen;

            //
            // Render the arrow.
            //

            context.PushTransform(arrowTransform);
            context.DrawGeometry(brush, pen, arrow.Data);
            context.Pop();
        }


        //
        // Updates the drag position.
        //

        private void UpdateDragPosition(Point position)
        {
            //
            // Update drag copy area.
            //

            this.dragCopyArea.X = position.X - dragCopy.Width / 2.0;
            this.dragCopyArea.Y = position.Y - dragCopy.Height / 2.0;

            //
            // Update rest.
            //

            this.dragPosition = position;
            InvalidateVisual();
        }


        //
        // Gets the cell associated with a visual.
        //

        private Point GetCell(FrameworkElement visual)
        {
            // Includes the margin, matching GetStatementPosition. The result is (column, row)
            // packed into a Point, not a canvas position.
            int x = (int)(Canvas.GetLeft(visual) + visual.Margin.Left);
            int y = (int)(Canvas.GetTop(visual) + visual.Margin.Top);

            int column = x / CellWidth;
            int row = y / CellHeight;

            return new Point(column, row);
        }


        //
        // Creates a Connection between two Statements.
        //

        private void Connect(StatementNode fromStatement, StatementNode toStatement)
        {
            //
            // Prevent self connections.
            //

            if (fromStatement == toStatement) return;

            //
            // Find in pin to use.
            //

            InPin inPin = FindAvailableInPin(toStatement);

            //
            // Handle case when enough in pins are available.
            //

            if (inPin != null)
            {
                //
                // Find out pin to use.
                //

                int outPinCount;
                // outPinCount counts every out pin before pruning. An error is shown only when the
                // statement has no out pins at all. If all of them are already in use, the set is
                // empty and nothing happens.
                ISet<OutPin> outPins = FindAvailableOutPins(fromStatement, out outPinCount);
                OutPin selectedOutPin = null;

                if (outPinCount == 0)
                {
                    CommonDialogs.ShowLocalizedError("Control_SequenceArea_ErrorNoOutpins",
                                                     fromStatement.ViewModel.FriendlyName);
                    Trace.Assert(outPins.Count == 0);
                }

                if (outPins.Count != 0)
                {
                    // With several free pins the user picks one in a modal dialog. Cancelling
                    // leaves selectedOutPin null, so no connection is made.
                    if (outPins.Count > 1)
                    {
                        //
                        // Multiple pin selections; use dialog.
                        //

                        PinSelectionWindow selectionWindow = new PinSelectionWindow();
                        selectionWindow.DataContext = outPins;
                        bool? result = selectionWindow.ShowDialog();

                        if (result.HasValue && result.Value)
                        {
                            selectedOutPin = selectionWindow.SelectedPin;
                        }
                    }
                    else
                    {
                        //
                        // Single pin selected; pick quick.
                        //

                        selectedOutPin = outPins.First();
                    }

                    //
                    // Create connection if a pin was selected.
                    //

                    if (selectedOutPin != null)
                    {
                        Connection result =
                            new StatementToStatementConnection(fromStatement, selectedOutPin, toStatement, inPin);
                        viewModel.AddConnection(result);
                        // The selection moves to the target. A further Ctrl-click can then chain
                        // the next connection from it.
                        SelectStatement(toStatement, false, false);
                    }
                }
            }

            InvalidateVisual();
        }


        //
        // Finds an available in pin on a Statement.
        //

        private InPin FindAvailableInPin(StatementNode statement)
        {
            //
            // Find first in pin.
            //

            InPin inPin = null;

            //
            // Search through all defined pins and see find something.
            //
            // NOTE: DESIGN A BETTER MECHANISM FOR THIS THAN OO, STORE FIRST P1.0
            //
            InPin firstInPin = null;
            // Only the first InPin in pin order is ever considered.
            foreach (Pin pin in statement.ViewModel.Pins)
            {
                if (pin is InPin)
                {
                    firstInPin = pin as InPin;
                    break;
                }
            }

            //
            // Handle support for in pin with existing connection.
            //

            if (firstInPin != null)
            {
                bool firstInPinAvailable = true;
                // Any existing incoming connection makes the target unavailable, whatever pin it
                // uses. Through this path a statement receives at most one connection.
                foreach (Connection connection in viewModel.Connections)
                {
                    if (connection is StatementToStatementConnection &&
                        (connection as StatementToStatementConnection).InNode == statement)
                    {
                        firstInPinAvailable = false;
                        break;
                    }
                }

                if (firstInPinAvailable)
                {
                    inPin = firstInPin;
                }
            }

            return inPin;
        }


        //
        // Finds available out pins on a Statement.
        //

        private ISet<OutPin> FindAvailableOutPins(StatementNode statement, out int outPinCount)
        {
            //
            // Collect all defined out pins.
            //

            outPinCount = 0;
            // A set, so a pin listed twice is offered once. The count still counts it each time.
            ISet<OutPin> availablePins = new HashSet<OutPin>();

            foreach (Pin pin in statement.ViewModel.Pins)
            {
                if (pin is OutPin)
                {
                    availablePins.Add(pin as OutPin);
                    outPinCount++;
                }
            }

            //
            // Prune out all used pins.
            //
            foreach (Connection connection in viewModel.Connections)
            {
                if (availablePins.Contains(connection.OutPin))
                {
                    availablePins.Remove(connection.OutPin);
                }
            }

            return availablePins;
        }


        //
        // Event raised when the Statement context menu opens.
        //

        private void OnStatementContextMenuOpened(object sender, RoutedEventArgs e)
        {
            // The menu opens only from a right-click on a statement, which sets this field first.
            Trace.Assert(rightSelectedStatement != null);

            //
            // Get menu.
            //

            ContextMenu menu = this.Resources["statementContextMenu"] as ContextMenu;

            //
            // Update menu status depending on situation.
            //

            if (rightSelectedStatement != null && ViewModel.SelectedStatements.Count() >= 1)
            {
                MenuItem connectMenuItem = GetMenuItemByName(menu.Items, "connectMenuItem");

                // Connect is enabled only for exactly two selected statements and only when the
                // right-clicked one can still accept an incoming connection.
                connectMenuItem.IsEnabled = ViewModel.SelectedStatements.Count() == 2 &&
                                            FindAvailableInPin(rightSelectedStatement) != null;
            }
            else //< No statement right-selected
            {
                MenuItem connectMenuItem = GetMenuItemByName(menu.Items, "connectMenuItem");
                connectMenuItem.IsEnabled = false;

                MenuItem configureMenuItem = GetMenuItemByName(menu.Items, "configureMenuItem");
                configureMenuItem.IsEnabled = false;
            }
        }


        //
        // Event raised when connect menu item is clicked.
        //

        private void OnConnectMenuItemClick(object sender, RoutedEventArgs e)
        {
            // The right-clicked statement is always the target and the other selected statement is
            // the source. Clicking does nothing unless exactly two are selected.
            if (ViewModel.SelectedStatements.Count() == 2)
            {
                StatementNode toStatement = rightSelectedStatement;
                StatementNode fromStatement;

                if (ViewModel.SelectedStatements.First() == rightSelectedStatement)
                {
                    // The other statement is the second entry in the selection's enumeration
                    // order.
                    IEnumerator<StatementNode> statements = ViewModel.SelectedStatements.GetEnumerator();
                    statements.MoveNext();
                    statements.MoveNext();
                    fromStatement = statements.Current;
                }
                else
                {
                    fromStatement = ViewModel.SelectedStatements.First();
                }

                Connect(fromStatement, toStatement);
            }
        }

        
        //
        // Event raised when the view-model's activity changed.
        //

        private void OnSequenceActivityChanged(object sender, EventArgs e)
        {
            // Only the pausing state blinks. Every other state stops the timer with the marker
            // visible.
            switch (viewModel.Activity)
            {
                case SequenceActivity.Editing:
                    {
                        StopActiveStatementMarkerTimer();
                    }
                    break;

                case SequenceActivity.FollowingRunning:
                    {
                        StopActiveStatementMarkerTimer();
                    }
                    break;

                case SequenceActivity.FollowingPausing:
                    {
                        StartActiveStatementMarkerTimer();
                    }
                    break;

                case SequenceActivity.FollowingPaused:
                    {
                        StopActiveStatementMarkerTimer();
                    }
                    break;

                default:
                    {
                        // An activity without a case throws, as in RenderActiveStatementMarker.
                        throw new Exception("Unexpected enum value");
                    }
            }

            InvalidateVisual();
        }


        //
        // Called when read-only flag changed on view-model.
        //

        private void OnIsReadOnlyChanged()
        {
            //
            // Update background decorations.
            //

            if (!this.IsReadOnly) //< In normal mode
            {
                this.Background = Brushes.White;
            }
            else //< In read-only mode
            {
                this.Background = this.readOnlyBgBrush;
            }

            InvalidateVisual();
        }


        //
        // Called when a cell assignment has changed.
        //
        // The reason for a cell change can be, but is not limited to, automatic organization
        // or external script commands.
        //

        private void OnCellAssignmentChanged()
        {
            //
            // Reposition all statements.
            //
            foreach (StatementNode statement in viewModel.AllStatements)
            {
                // Every statement is repositioned, since the model does not say which cells
                // changed.
                RepositionStatement(statement);
            }

            RecalculateDimensions();

            // During a drag the release handler recalculates the regions once the drag ends.
            if (!this.isDragging)
            {
                RecalculateConnectionRegions();
            }

            //
            // Rerender Canvas.
            //

            InvalidateVisual();
        }


        //
        // Called when elements are added to the view-model.
        //
        // Reposition any new Statement visuals and recalculate connectivity regions.
        //
        // NOTE: EVERYTHING IN THIS IMPLEMENTATION WILL BE HANDLED IN A BETTER AND MORE GENERAL WAY BY DesingModel
        // NOTE: EVERYTHING THAT IS A VIEW CLASS WILL NEED TO BE OWNED BY THE VIEW, NEED FOR VIEW type OBJECT MANAGER
        //
        // NOTE: PROBABLY NEED A STATEMENT VIEW MANAGER CLASS, THIS NEED WILL EXIST FOR OTHER THINGS ALSO
        // NOTE: I.E. THE COMPILER. THIS THING WILL PRIVATELY OWN ALL THE VIEW MANAGERS
        // NOTE: ALSO THERE WILL BE TIME WHERE YOU WILL HAVE UNCOMPILABLE VIEWMODELS OR LARGE NUMBERS OF STATEMENT ERRORS
        // NOTE: SUBTASK: SET LIMIT FOR ERROR LIST
        // NOTE: SUBTASK: CREATE MANAGER CLASSES FOR OBJECTS THAT ARE OWNED BY VIEWS
        //
        // NOTE: THIS SHOULD BE IN CONJECTION WITH SCRIPTS AND EVENTS
        //
        // NOTE: LARGE MIGRATION OF EVENTS INTO THE STATEMENTS IN THEIR MEMBER FUNCTIONS SO THE VIEWS
        // NOTE: CAN USE PROPER BINDING INSTEAD OF DEPENDING ON THE VIEW MEMBERS FUNCTIONS DIRECTLY
        // NOTE: STATEMENTVIEW -> VIEWMODEL THAT PROVIDES ALL WAYS OF WORK FOR STATEMENTVIEWS
        // NOTE: TO MANAGE DATA
        //
        // NOTE: A LOT OF THESE MEMBER FUNCTIONS WILL PROBABLY NOT BE USED DUE TO THE CHANGE TO FULLY USE BINDING
        // NOTE: BOTH MODEL AND UI SIDE, IF THIS HOLDS UP STRONG FIND THE DEAD FUNCTIONS AND CLEAN THEM UP.
        //
        // NOTE: THIS IS A COMMON POINT WHERE YOU EXPECT TO BE ABLE TO PUT STUFF UNDER A COMMON SOLUTION
        // NOTE: WE NEED TO REVIEW THIS CLASS LATEST AFTER BOTH SCRIPTING MECHANISMS AND BINDING MODEL IS COMPLETE
        //

        private void OnElementsAdded(ISet<StatementNode> statements,
                                     ISet<Connection> connections)
        {
            int maxColumn = 0;
            int maxRow = 0;
            int minColumn;
            int minRow;

            // The minimum is seeded from a real element rather than 0, so it can exceed 0. With no
            // statements, at least one connection is required.
            if (statements.Count > 0)
            {
                StatementNode first = statements.First();
                minColumn = first.Cell.column;
                minRow = first.Cell.row;
            }
            else
            {
                Trace.Assert(connections.Count > 0);
                Connection first = connections.First();
                minColumn = first.OutNode.Cell.column;
                minRow = first.OutNode.Cell.row;
            }

            foreach (StatementNode statement in statements)
            {
                //
                // Add statements to UI and rescale & reposition the statements.
                //

                if (!Children.Contains(statement.Visual))
                {
                    Children.Add(statement.Visual);
                }

                RescaleStatement(statement);

                //
                // Recalculate purge end boundaries.
                //

                maxColumn = Math.Max(statement.Cell.column, maxColumn);
                maxRow = Math.Max(statement.Cell.row, maxRow);
                minColumn = Math.Min(statement.Cell.column, minColumn);
                minRow = Math.Min(statement.Cell.row, minRow);
            }

            foreach (Connection connection in connections)
            {
                //
                // Add Connection Data.
                //
                // NOTE: PUT USER DATA STUFF IN STATEMENT DATA CLASS
                //

                connection.SetAssociatedData(DATAKEY_CONNECTIONDATA,
                                             new ConnectionData(connection));

                //
                // Recalculate purge end boundaries.
                //
                // NOTE: MOVE TO STATEMENTS COMMON MEMBER
                // NOTE: ONLY PRIMITIVE TYPES ARE VALID AS BINDING OWN SOURCE! NO INTERFACE TYPES
                // NOTE: USE BINDING PATH NOT ACTUAL OBJECT REFERENCE.
                //

                StatementNode outNode = connection.OutNode;
                maxColumn = Math.Max(outNode.Cell.column, maxColumn);
                maxRow = Math.Max(outNode.Cell.row, maxRow);
                minColumn = Math.Min(outNode.Cell.column, minColumn);
                minRow = Math.Min(outNode.Cell.row, minRow);

                if (connection is StatementToStatementConnection)
                {
                    StatementNode inNode = (connection as StatementToStatementConnection).InNode;
                    maxColumn = Math.Max(inNode.Cell.column, maxColumn);
                    maxRow = Math.Max(inNode.Cell.row, maxRow);
                    minColumn = Math.Min(inNode.Cell.column, minColumn);
                    minRow = Math.Min(inNode.Cell.row, minRow);
                }
            }

            InvalidateVisual();

            // Connection regions are recalculated after the new data is attached and the visuals
            // are repositioned.
            RecalculateConnectionRegions();
            RecalculateDimensions();

            //
            // Ask for scrolling.
            //

            Point upperLeft = new Point((minColumn - 0.5) * CellWidth,
                                        (minRow - 0.5) * CellHeight);

            Point lowerRight = new Point((maxColumn + 1.5) * CellWidth,
                                         (maxRow + 1.5) * CellHeight);

            NotifyRequestScrollTo(upperLeft, lowerRight);
        }


        //
        // Called when elements are removed from the view-model.
        //
        // Removes the UI visuals for the Statements and removes selection and marks
        // on the Statements and Connections.
        //

        private void OnElementsRemoved(ISet<StatementNode> statements,
                                       ISet<Connection> connections)
        {
            //
            // Unregister statements from UI.
            //

            foreach (StatementNode statement in statements)
            {
                // Selection and mark state are cleared along with the visual, so removed
                // statements are not left in the model's lists.
                this.Children.Remove(statement.Visual);
                this.ViewModel.DeselectStatement(statement);
                this.ViewModel.UnmarkStatement(statement);

                //
                // NOTE: ARCHAIC REMOVE ONCE EVERYTHING RUNNING WITH BINDING NO MANUAL CLEANING NEEDED
                // NOTE: THIS CAN BE REPLACED BY A BOUND DATA OBJECT THAT IS MAINTAINED CORRECTLY
                //

                //
                // Reset drag selection status.
                //

                statement.ViewModel.IsSelected = false;
            }

            //
            // Clean up Connection Data.
            //

            foreach (Connection connection in connections)
            {
                //
                // NOTE: FIGURE OUT IF NEXT IS STILL NEEDED ONCE BINDING IN USE
                //

                this.ViewModel.DeselectConnection(connection);
                // The view's data is removed from each deleted connection.
                connection.ClearAssociatedData(DATAKEY_CONNECTIONDATA);
                ViewModel.UnmarkConnection(connection);
            }

            //
            // Rerender Canvas.
            //

            InvalidateVisual();

            // Regions and dimensions are recalculated from the remaining elements. The canvas can
            // shrink to 0 when none remain.
            RecalculateConnectionRegions();
            RecalculateDimensions();
        }


        //
        // Called when the active Statement changed.
        //
        // Initiates visual updates and scrolls to the active Statement
        // if it is not within the Canvas' current visual region.
        //

        private void OnActiveStatementChanged()
        {
            InvalidateVisual();

            //
            // Reset active statement flash visibility.
            //
            this.isActiveStatementMarkerVisible = true;

            //
            // Scroll to statement if one active statement.
            //

            if (this.viewModel.ActiveStatement != null)
            {
                // Requests a view one cell wider on every side than the cell itself. Cell (2,1) at
                // step 0 gives (255, 35) to (595, 175).
                NotifyRequestScrollTo(viewModel.ActiveStatement.Cell);
            }
        }


        //
        // Called when statements in the view-model need to be selected.
        //

        private void OnSelectRequested(ISet<StatementNode> statements,
                                      ISet<Connection> connections)
        {
            // The request replaces the current selection instead of adding to it.
            DeselectConnections();
            DeselectStatements();

            foreach (StatementNode statement in statements)
            {
                SelectStatement(statement, true, false);
            }
        }


        //
        // NOTE: THIS IS A VIEW TASK THAT REFLECTS BACK TO VIEWMODELS
        //
        // Notifies that the Canvas should scroll its view to show the region
        // defined by a pair of points.
        //
        // NOTE: BINDINGS ARE PROBABLY GOOD FOR THIS KIND OF NEED?
        //

        private void NotifyRequestScrollTo(Point upperLeft, Point lowerRight)
        {
            // Nothing happens if no listener is attached.
            if (this.RequestScrollTo != null)
            {
                this.RequestScrollTo(this,
                                     new SequenceAreaRequestViewEventArgs(upperLeft,
                                                                          lowerRight));
            }
        }


        //
        // NOTE: THIS IS A VIEW TASK THAT REFLECTS BACK TO VIEWMODELS
        //
        // Notifies that the Canvas should scroll its view to show the region
        // defined by the cell.
        //
        // NOTE: BINDINGS ARE PROBABLY GOOD FOR THIS KIND OF NEED?
        //

        private void NotifyRequestScrollTo(Cell cell)
        {
            if (this.RequestScrollTo != null)
            {
                Point upperLeft = new Point((cell.column - 0.5) * CellWidth,
                                            (cell.row - 0.5) * CellHeight);

                Point lowerRight = new Point((cell.column + 1.5) * CellWidth,
                                             (cell.row + 1.5) * CellHeight);

                this.RequestScrollTo(this,
                                     new SequenceAreaRequestViewEventArgs(upperLeft,
                                                                          lowerRight));
            }
        }


        //
        // Starts the timer used to flash the marker for the active statement.
        //

        private void StartActiveStatementMarkerTimer()
        {
            this.activeStatementMarkerTimer.Start();
        }


        //
        // Stops the timer used to flash the marker for the active statement.
        //

        private void StopActiveStatementMarkerTimer()
        {
            this.activeStatementMarkerTimer.Stop();
            // Forces the marker back to visible, so a stop never leaves it hidden.
            this.isActiveStatementMarkerVisible = true;
        }


        //
        // Gets the total visual width of a Cell.
        //

        private int VisualWidth
        {
            get;
            set;
        }


        //
        // Gets the total visual height of a Cell.
        //

        private int VisualHeight
        {
            get;
            set;
        }


        //
        // Gets the total width of a Cell.
        //

        private int CellWidth
        {
            get
            {
                // Padding is added on both sides: 150 + 2 x 10 = 170 at step 0.
                return VisualWidth + CELLPADDING * 2;
            }
        }


        //
        // Gets the total height of a Cell.
        //

        private int CellHeight
        {
            get
            {
                return VisualHeight + CELLPADDING * 2;
            }
        }


        //
        // Private member data.
        //

        private static readonly string DATAKEY_CONNECTIONDATA = "SACD";

        /// <summary>
        /// Per-step growth: 18 wide and 6 high. These, together with the ±5 limit in SetSize, bound
        /// the visual to 60..240 by 20..80.
        /// </summary>
        private static readonly int DEFAULT_VISUAL_WIDTH = 150;
        private static readonly int DEFAULT_VISUAL_HEIGHT = 50;
        private static readonly int WIDTH_PER_STEP = 18;
        private static readonly int HEIGHT_PER_STEP = 6;
        private static readonly int CELLPADDING = 10;
        private static readonly int CONNECTION_REGION_WIDTH = 20;

        private DispatcherTimer tapTimer;
        private DispatcherTimer activeStatementMarkerTimer;
        private bool isActiveStatementMarkerVisible;
        private SequenceViewModel viewModel;
        private EventHandler isReadOnlyChangedHandler;
        private StatementNode rightSelectedStatement;
        private ImageSource dragCopy;
        private Rect dragCopyArea;
        private Point dragPosition;
        private StatementNode statement;
        private bool canDrag;
        private bool canSelect;
        private bool canMarkStatementPath;
        private bool isDragging;
        private bool isSelecting;
        private Point pointerDownPosition;
        private Point currentPointerPosition;
        private Rect selectionRegion;
        private bool isPointerDown;
        private Pen gridPen;
        private Pen connectionPen;
        private Pen connectionArrowPen;
        private Pen connectionActiveArrowPen;
        private Pen selectedConnectionPen;
        private Pen markedConnectionPen;
        private Brush connectionArrowBrush;
        private Brush connectionActiveArrowBrush;
        private Brush selectedConnectionArrowBrush;
        private Brush markedConnectionArrowBrush;
        private Brush readOnlyBgBrush;
        private Pen activeRunningCellPen;
        private Brush activeRunningCellBrush;
        private Pen activePausingCellPen;
        private Brush activePausingCellBrush;
        private Pen activePausedCellPen;
        private Brush activePausedCellBrush;
        private Pen selectionRegionPen;
        private int zoomStep;
    }

}
