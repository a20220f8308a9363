/*
 * Presents an assignment statement for editing: a Symbol and a Value property, one in pin, one
 * DONE out pin, and a summary line. Edits flow from the properties through the handlers into the
 * model and then into the summary. Model changes flow back only to the expression property.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Media;
using SequenceTool.Utils;
using SequenceTool.ViewModels;
using SequenceTool.Models;
using Task = System.Threading.Tasks.Task;
using MivetixNET;

namespace SequenceTool.Statements.Assignment
{
   internal class ViewModel : StatementViewModel
   {
      private Model model;
      private IList<Property> properties;
      private Property expressionProperty;
      private string summary;

      public ViewModel(Model model, string name, string friendlyName, ImageSource icon) : 
                           base(model, name, friendlyName, icon)
      {
         // DONE is the single out pin, and GetBranchByOutPin returns null, so the statement has no
         // branches.
         Done = new OutPin("DONE");
         InPin = new InPin();
         Pins = new Pin[] { Done, InPin };

         properties = new List<Property>();
         // The symbol updates only on commit, while the expression updates on every
         // ExpressionChanged.
         var symbol = new IdentifierProperty("Symbol", model.Symbol);
         symbol.ValueCommitted += OnSymbolChanged;
         properties.Add(symbol);
         var expression = new ExpressionProperty("Value", model.Expression, true);
         expression.ExpressionChanged += OnExpressionChanged;
         properties.Add(expression);
         expressionProperty = expression;
         // Must be set before UpdateSummary, which reads the symbol and expression through this
         // field.
         this.model = model;
         UpdateSummary();
      }

      public override IEnumerable<IProperty> Properties
      {
         get { return properties; }
      }

      public InPin InPin { get; private set; }
      public override Pin[] Pins { get; protected set; }
      public override OutPin Done { get; protected set; }

      public override string InstanceName 
      { 
         // Shows the friendly name, which the factory passes as "Assign", not a per-instance name.
         get { return FriendlyName; }
      }

      public override string Summary
      {
         get { return summary; }
      }

      public override IStatementBranch GetBranchByOutPin(OutPin pin)
      {
         return null;
      }

      /// <summary>
      /// Only the expression is refreshed here; the symbol property is not updated from model
      /// changes.
      /// </summary>
      protected override void OnModelChanged()
      {
         expressionProperty.SetValueSilently(model.Expression);
      }

      private void OnSymbolChanged(object sender, PropertyValueCommittedEventArgs eventArgs)
      {
         // Throws on an invalid identifier before the summary is rebuilt.
         model.Symbol = eventArgs.Value;
         UpdateSummary();
      }

      private void OnExpressionChanged(object sender, ExpressionPropertyExpressionChangedEventArgs eventArgs)
      {
         // The setter throws DataException on an invalid expression, so the model and summary stay
         // unchanged.
         model.Expression = eventArgs.Expression;
         UpdateSummary();
      }

      /// <summary>
      /// E.g. symbol "i" with expression "0" gives "i = 0".
      /// </summary>
      private void UpdateSummary()
      {
         var s = new StringBuilder();
         s.Append(model.Symbol);
         s.Append(" = ");
         s.Append(model.Expression);
         summary = s.ToString();
         // Raised on every accepted edit so bound views redraw the summary text.
         OnPropertyChanged("Summary");
      }
   }
}
