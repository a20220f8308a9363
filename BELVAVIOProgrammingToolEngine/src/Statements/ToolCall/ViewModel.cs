/*
 * Shows a tool method call in the editor with one expression field per model argument, built once
 * in the model's argument order. Edits go to the model by argument name, and the model's Changed
 * event pushes the values back into the fields and refreshes the summary.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using MivetixNET;
using SequenceTool.ViewModels;

namespace SequenceTool.Statements.ToolCall
{
   /// <summary>
   /// Editor view model of a tool method call: one expression property per argument.
   /// </summary>
   internal class ViewModel : StatementViewModel
   {
      private readonly Model model;
      private readonly IList<ExpressionProperty> properties;

      public ViewModel(Model model, string name, string friendlyName, ImageSource icon) :
                            base(model, name, friendlyName, icon)
      {
         Done = new OutPin("DONE");
         InPin = new InPin();
         Pins = new Pin[] { Done, InPin };
         this.model = model;
         properties = new List<ExpressionProperty>();
         foreach (var arg in model.ArgumentValues)
         {
            var prop = new ExpressionProperty(arg.Argument.Type, arg.Argument.Name, arg.Value, arg.Argument.Description);
            // prop is declared inside the loop, so each handler captures its own field and writes
            // the argument of that name.
            prop.ExpressionChanged += (sender, e) => model.SetArgumentValue(prop.Name, e.Expression);
            properties.Add(prop);
         }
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
         get { return model.ToolName; }
      }

      public override string QualifiedInstanceName
      {
         get { return model.ToolName + "." + model.MethodName; }
      }

      public override string Summary
      {
         get { return CallCommon.Utils.CreateArgumentSummary(model.ArgumentValues); }
      }

      public override string Description
      {
         get { return model.MethodDescription; }
      }

      public override IStatementBranch GetBranchByOutPin(OutPin pin)
      {
         // A call has no branches; its only out pin is DONE.
         return null;
      }

      protected override void OnModelChanged()
      {
         // The base constructor subscribes to model.Changed before this constructor creates the
         // list, so a change arriving in between finds properties still null.
         if (properties == null)
            return;
         foreach (var property in properties)
         {
            property.SetValueSilently(model.GetArgumentValue(property.Name));
         }
         OnPropertyChanged("Summary");
      }
   }
}
