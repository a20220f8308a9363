/*
 * Presents a Repeat statement with a Number expression property, Count, and DONE, LOOP and input
 * pins. Edits to Count go to the model's setter. OnModelChanged writes the model's count back into
 * the property and rebuilds the cached summary, which is just the count text. Only the LOOP pin
 * maps to a branch, the model's loop branch.
 */
using MivetixNET;
using SequenceTool.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace SequenceTool.Statements.Repeat
{
  internal class ViewModel : StatementViewModel
  {
    public ViewModel(Model model, string name, string friendlyName, ImageSource icon)
      : base(model, name, friendlyName, icon)
    {
      Done = new OutPin("DONE");
      Loop = new OutPin("LOOP");

      InPin = new InPin();

      Pins = new Pin[] { Done, Loop, InPin };

      properties = new List<Property>();

      // Takes its starting value from the model parameter, because the model field is assigned
      // after the property is built.
      ExpressionProperty countProperty = new ExpressionProperty(MivetixNET.ValueType.Number, "Count", model.Count);
      countProperty.ExpressionChanged += OnCountChanged;
      this.countProperty = countProperty;
      properties.Add(countProperty);

      this.model = model;

      // Must come after the model field is assigned, because UpdateSummary reads it.
      UpdateSummary();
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
        return summary;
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
      countProperty.SetValueSilently(model.Count);

      UpdateSummary();
    }

    // --------------------------------------------------------------------------
    // Event Handler
    void OnCountChanged(object sender, ExpressionPropertyExpressionChangedEventArgs eventArgs)
    {
      model.Count = eventArgs.Expression;
    }

    // --------------------------------------------------------------------------
    // Utils
    private void UpdateSummary()
    {
      // The summary is the count expression alone, so a Count of "3" gives "3". Summary is raised
      // after the field is set so listeners read the new text.
      System.Text.StringBuilder builder = new System.Text.StringBuilder();
      builder.Append(model.Count);
      summary = builder.ToString();
      OnPropertyChanged("Summary");
    }

    // --------------------------------------------------------------------------
    // Data members
    private Model model;

    private IList<Property> properties;
    private Property countProperty;

    String summary;
  }
}
