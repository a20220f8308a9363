using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SequenceTool.ViewModels;

namespace SequenceTool.Controls
{
    /// <summary>
    /// The toolbox: the statements that can be added to a sequence. An entry dragged onto a
    /// sequence area is handed over as "ToolBoxItemFactory" data, which the area asks for a new
    /// statement.
    /// </summary>
    public partial class StatementTreeControl : UserControl
    {
        public StatementTreeControl()
        {
            InitializeComponent();
        }

        private void OnFactoryListMouseMove(object sender, MouseEventArgs e)
        {
            IToolBoxStatementFactory factory = factoryList.SelectedItem as IToolBoxStatementFactory;
            if (e.LeftButton == MouseButtonState.Pressed && factory != null)
                DragDrop.DoDragDrop(factoryList, new DataObject("ToolBoxItemFactory", factory), DragDropEffects.Copy);
        }
    }
}
