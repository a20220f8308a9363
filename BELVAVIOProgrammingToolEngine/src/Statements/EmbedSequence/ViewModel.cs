using MivetixNET;
using SequenceTool.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace SequenceTool.Statements.EmbedSequence
{
  /// <summary>
  /// Editor view model for an embedded-sequence step: DONE and an input pin, plus a list field for
  /// picking the sequence.
  /// </summary>
  public class ViewModel : StatementViewModel
  {
    public ViewModel(Model model, string name, string friendlyName, ImageSource icon)
      : base(model, name, friendlyName, icon)
    {
      Done = new OutPin("DONE");

      InPin = new InPin();

      Pins = new Pin[] { Done, InPin };

      this.model = model;

      properties = new List<Property>();

      ListProperty sequenceProperty = new ListProperty("Sequence");
      // The value is set before the handler is attached, so the initial value is not written back
      // to the model.
      sequenceProperty.Value = model.SequenceName;
      sequenceProperty.ValueCommitted += OnSequenceChanged;
      this.sequenceProperty = sequenceProperty;
      properties.Add(sequenceProperty);

      // The list of choices is filled at construction and again whenever the model reports a change.
      // At construction only a list that holds the chosen sequence is set: a project being loaded
      // has no sequences yet, and a list without the choice would clear it.
      model.SequenceListInvalidated += OnSequenceListInvalidated;
      if (model.SequenceName.Length == 0 || model.SequenceNames.Contains(model.SequenceName))
      {
        UpdateSequenceList();
      }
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
        return model.SequenceName;
      }
    }

    public String SequenceName
    {
      get
      {
        return model.SequenceName;
      }
    }

    // --------------------------------------------------------------------------
    // StatementViewModel Members Implementation
    public override IStatementBranch GetBranchByOutPin(OutPin pin)
    {
      // The embedded sequence is chosen by name, not through a branch, so no pin has a branch.
      return null;
    }

    // --------------------------------------------------------------------------
    // StatementViewModel Members Implementation
    protected override void OnModelChanged()
    {
      // Set silently so a rename or removal pushed from the model does not come back as a
      // committed edit.
      sequenceProperty.SetValueSilently(model.SequenceName);

      OnPropertyChanged("Summary");
    }

    // --------------------------------------------------------------------------
    // Event Handlers
    private void OnSequenceChanged(Object sender, PropertyValueCommittedEventArgs eventArgs)
    {
      model.SequenceName = eventArgs.Value;
    }

    private void OnSequenceListInvalidated()
    {
      UpdateSequenceList();
    }

    // Utils
    private void UpdateSequenceList()
    {
      // A read-only copy of the current names replaces the list each time it is rebuilt.
      sequenceProperty.List = new ReadOnlyCollection<String>(model.SequenceNames);
    }

    // --------------------------------------------------------------------------
    // Data members
    private Model model;

    private IList<Property> properties;
    private ListProperty sequenceProperty;
  }
}
