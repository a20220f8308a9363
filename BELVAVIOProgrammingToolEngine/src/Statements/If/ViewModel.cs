/*
 * Presents an If statement with one Boolean expression property, Condition, and four pins: DONE,
 * TRUE, FALSE and an input. Editing the condition sets the model and raises a change for Summary,
 * which reads the condition text straight from the model. Model changes flow back into the
 * property through OnModelChanged.
 */
using MivetixNET;
using SequenceTool.ViewModels;
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace SequenceTool.Statements.If
{
  internal class ViewModel : StatementViewModel
  {
    public ViewModel(Model model, string name, string friendlyName, ImageSource icon)
      : base(model, name, friendlyName, icon)
    {
      Done = new OutPin("DONE");
      True = new OutPin("TRUE");
      False = new OutPin("FALSE");

      InPin = new InPin();

      Pins = new Pin[] { Done, True, False, InPin };

      properties = new List<Property>();

      // Starts from the model parameter, because the model field is assigned only at the end of
      // the constructor.
      conditionProperty = new ExpressionProperty(MivetixNET.ValueType.Boolean, "Condition", model.Condition);
      conditionProperty.ExpressionChanged += OnConditionChanged;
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

    public OutPin True { get; private set; }
    public OutPin False { get; private set; }

    public override String Summary
    {
      get
      {
        return model.Condition;
      }
    }

    // --------------------------------------------------------------------------
    // SequenceTool.ViewModels.StatementViewModel Members Implementation
    public override IStatementBranch GetBranchByOutPin(OutPin pin)
    {
      IStatementBranch branch = null;
      // Pins are matched by reference: TRUE gives the true branch and FALSE the false branch,
      // while DONE or the input pin give null.
      if (pin == True)
      {
        branch = model.TrueBranch;
      }
      else if (pin == False)
      {
        branch = model.FalseBranch;
      }

      return branch;
    }

    // --------------------------------------------------------------------------
    // StatementViewModel Members Implementation

    protected override void OnModelChanged()
    {
      // Only the property is refreshed here; the change for Summary is raised from
      // OnConditionChanged.
      conditionProperty.SetValueSilently(model.Condition);
    }


    // --------------------------------------------------------------------------
    // Event Handler
    void OnConditionChanged(object sender, ExpressionPropertyExpressionChangedEventArgs eventArgs)
    {
      // The model is set first, so the Summary notification that follows reads the new condition.
      model.Condition = eventArgs.Expression;

      OnPropertyChanged("Summary");
    }

    // --------------------------------------------------------------------------
    // Data members
    private Model model;

    private IList<Property> properties;
    private ExpressionProperty conditionProperty;
  }
}
