/*
 * Presents a core method call: one ExpressionProperty per argument, a DONE out pin and an in pin,
 * and the method name as its summary. Edits to a property are written back to the model by
 * argument name. OnModelChanged copies the model's values back into the properties.
 */
using System;
using System.Linq;
using System.Diagnostics;
using System.Collections.Generic;
using System.Windows.Media;

using MivetixNET;
using SequenceTool.Models;
using SequenceTool.ViewModels;
using IProperty = SequenceTool.ViewModels.IProperty;

namespace SequenceTool.Statements.CoreMethodCall
{
   internal class ViewModel : StatementViewModel
   {
      private Model model;
      private IList<Property> properties;
      public ViewModel(Model model, string name, string friendlyName, ImageSource icon) : 
                            base(model, name, friendlyName, icon)
      {
         Done = new OutPin("DONE");
         InPin = new InPin();
         Pins = new Pin[] { Done, InPin };
         properties = new List<Property>();
         // Properties are built in the model's argument order, and each starts from the argument's
         // current value.
         foreach (var arg in model.ArgumentValues)
         {
            var prop = new ExpressionProperty(arg.Argument.Type, arg.Argument.Name, arg.Value, 
                              arg.Argument.Description);
            prop.ExpressionChanged += OnArgumentValueChanged;
            properties.Add(prop);
         }
         this.model = model;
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
         // Every core method call reports the fixed instance name Core.
         get { return "Core"; }
      }

      public override string QualifiedInstanceName
      {
         get { return model.MethodName; }
      }

      public override string Summary
      {
         get { return model.MethodName; }
      }

      public override string Description
      {
         get { return model.MethodDescription; }
      }

      public override IStatementBranch GetBranchByOutPin(OutPin pin)
      {
         return null;
      }

      protected override void OnModelChanged()
      {
         foreach (var property in properties)
         {
            // Looks each value up by the property's name, which is the argument name it was
            // created with.
            var value = model.GetArgumentValue(property.Name);
            property.SetValueSilently(value);
         }
      }

      private void OnArgumentValueChanged(object sender, ExpressionPropertyExpressionChangedEventArgs eventArgs)
      {
         var property = properties.First(s => s == sender);
         Trace.Assert(property != null);
         // SetArgumentValue rebuilds the statement only if the expression differs. A change to
         // ExtendedSummary is then announced.
         model.SetArgumentValue(property.Name, eventArgs.Expression);
         OnPropertyChanged("ExtendedSummary");
      }
   }
}
