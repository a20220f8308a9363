/*
 * Presents a For statement as three editable properties, Symbol, From and To, and three pins:
 * DONE, LOOP and an input. Edits flow from each property's handler into the matching model setter.
 * When the model changes, OnModelChanged writes the values back into the properties and rebuilds
 * the cached summary text. Only the LOOP pin maps to a branch, the model's loop branch.
 */
using SequenceTool.Controls;
using SequenceTool.Models;
using SequenceTool.ViewModels;
using System.Windows.Media;
using System;
using System.Collections.Generic;
using System.Linq;
using MivetixNET;

namespace SequenceTool.Statements.For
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

      // Initial values come from the model parameter, because the model field is not assigned
      // until after the properties are built.
      Property symbolProperty = new IdentifierProperty("Symbol", model.Symbol);
      symbolProperty.ValueCommitted += OnSymbolChanged;
      this.symbolProperty = symbolProperty;
      properties.Add(symbolProperty);

      // From and To are edited as Number expressions, and their handlers take the expression text
      // from the event, not a committed value.
      ExpressionProperty fromProperty = new ExpressionProperty(MivetixNET.ValueType.Number, "From", model.From);
      fromProperty.ExpressionChanged += OnFromChanged;
      this.fromProperty = fromProperty;
      properties.Add(fromProperty);

      ExpressionProperty toProperty = new ExpressionProperty(MivetixNET.ValueType.Number, "To", model.To);
      toProperty.ExpressionChanged += OnToChanged;
      this.toProperty = toProperty;
      properties.Add(toProperty);

      this.model = model;

      // Must follow the assignment of model above, because UpdateSummary reads it.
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
      // Pins are compared by reference; DONE and the input pin give null.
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
      // Values are pushed back with SetValueSilently rather than through the commit events, whose
      // handlers write into the model.
      symbolProperty.SetValueSilently(model.Symbol);
      fromProperty.SetValueSilently(model.From);
      toProperty.SetValueSilently(model.To);

      UpdateSummary();
    }

    // --------------------------------------------------------------------------
    // Event Handler
    void OnSymbolChanged(object sender, PropertyValueCommittedEventArgs eventArgs)
    {
      model.Symbol = eventArgs.Value;
    }

    void OnFromChanged(object sender, ExpressionPropertyExpressionChangedEventArgs eventArgs)
    {
      model.From = eventArgs.Expression;
    }

    void OnToChanged(object sender, ExpressionPropertyExpressionChangedEventArgs eventArgs)
    {
      model.To = eventArgs.Expression;
    }

    // --------------------------------------------------------------------------
    // Utils
    private void UpdateSummary()
    {
      // Example: Symbol "i", From "1" and To "10" give "i = 1 To 10". The change for Summary is
      // raised only after the field holds the new text.
      System.Text.StringBuilder builder = new System.Text.StringBuilder();
      builder.Append(model.Symbol);
      builder.Append(" = ");
      builder.Append(model.From);
      builder.Append(" To ");
      builder.Append(model.To);
      summary = builder.ToString();
      OnPropertyChanged("Summary");
    }

    // --------------------------------------------------------------------------
    // Data members
    private Model model;

    private IList<Property> properties;
    private Property symbolProperty;
    private Property fromProperty;
    private Property toProperty;

    String summary;
  }
}
