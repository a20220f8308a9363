/*
 * Presents a loop statement with a Boolean Condition property and DONE, LOOP and input pins; only
 * LOOP maps to a branch, the model's loop branch. Edits to the condition go to the model's setter.
 * OnModelChanged copies the model's condition back into the property and raises a change for
 * Summary, which reads the condition from the model.
 */
using MivetixNET;
using SequenceTool.ViewModels;
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace SequenceTool.Statements.Loop
{
  public class ViewModel : StatementViewModel
  {
    public ViewModel(Model model, string name, string friendlyName, ImageSource icon)
      : base(model, name, friendlyName, icon)
    {
      Done = new OutPin("DONE");
      Loop = new OutPin("LOOP");

      InPin = new InPin();

      Pins = new Pin[] { Done, Loop, InPin };

      properties = new List<Property>();

      // Reads the model parameter, because the model field is set only at the end of the
      // constructor.
      ExpressionProperty conditionProperty = new ExpressionProperty(MivetixNET.ValueType.Boolean, "Condition", model.Condition);
      conditionProperty.ExpressionChanged += OnConditionChanged;
      this.conditionProperty = conditionProperty;
      properties.Add(conditionProperty);

      this.model = model;
    }

    public override IEnumerable<IProperty> Properties
    {
      get
      {
        return properties;
      }
    }

    public InPin InPin { get; private set; }

    public override Pin[] Pins { get; protected set; }

    public override OutPin Done { get; protected set; }

    public override String Summary
    {
      get
      {
        return model.Condition;
      }
    }

    public OutPin Loop { get; private set; }

    // --------------------------------------------------------------------------
    // SequenceTool.ViewModels.StatementViewModel Members Implementation
    public override IStatementBranch GetBranchByOutPin(OutPin pin)
    {
      IStatementBranch branch = null;
      // Compared by reference; DONE and the input pin give null.
      if (pin == Loop)
      {
        branch = model.LoopBranch;
      }

      return branch;
    }

    // --------------------------------------------------------------------------
    // StatementViewModel Members Implementation
    protected override void OnModelChanged()
    {
      conditionProperty.SetValueSilently(model.Condition);

      // Summary keeps no stored copy, so this notification is what tells listeners to read the new
      // condition.
      OnPropertyChanged("Summary");
    }

    // --------------------------------------------------------------------------
    // Event Handler
    void OnConditionChanged(object sender, ExpressionPropertyExpressionChangedEventArgs eventArgs)
    {
      model.Condition = eventArgs.Expression;
    }

    // --------------------------------------------------------------------------
    // Data members
    private Model model;

    private IList<Property> properties;
    private ExpressionProperty conditionProperty;
  }
}
