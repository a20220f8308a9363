/*
 * Keeps, by name, which project sequence an EmbedSequence statement refers to, and keeps that name
 * in step with the project. The constructor subscribes to four project events through weak-event
 * managers. ReceiveWeakEvent clears the name when its sequence is removed and follows a rename. In
 * every handled case it raises SequenceListInvalidated so listeners can rebuild their choices from
 * SequenceNames. An empty name means no sequence is chosen: LoadState accepts it and
 * DoCheckStatement skips the existence check for it.
 */
using MivetixNET;
using SequenceTool.Models;
using SequenceTool.Models.Persistence;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;

namespace SequenceTool.Statements.EmbedSequence
{
  public class Model : StatementModel, IWeakEventListener
  {
    public delegate void SequenceListInvalidatedHandler();

    public Model(IProjectModel projectModel)
      : base(projectModel)
    {
      ProjectEventManager<SequencesChangedEventManager>.AddListener(projectModel, this);
      ProjectEventManager<SequenceAddedEventManager>.AddListener(projectModel, this);
      ProjectEventManager<SequenceRemovedEventManager>.AddListener(projectModel, this);
      ProjectEventManager<SequenceRenamedEventManager>.AddListener(projectModel, this);

      this.projectModel = projectModel;
    }

    /// <summary>
    /// Chains to the first constructor, so the listeners are registered and projectModel is stored
    /// before LoadState runs.
    /// </summary>
    public Model(IProjectModel projectData, ISection section)
      : this(projectData)
    {
      LoadState(section);
    }

    // --------------------------------------------------------------------------
    // Attributes
    public String SequenceName
    {
      get
      {
        return sequenceName;
      }
      set
      {
        sequenceName = value;

        NotifyChanged();
      }
    }

    // --------------------------------------------------------------------------
    // IPersistance Members Implementation
    public override void LoadState(ISection section)
    {
      string sequenceName = Models.Persistence.Utils.GetSingleDataSection(section, "SequenceName").Value;
      // The stored name must be empty (no sequence chosen) or a valid identifier; anything else
      // fails to load and throws DataException.
      if (sequenceName.Length != 0 && !IsValidIdentifier(sequenceName))
      {
        throw new DataException("Invalid sequence name");
      }

      // Assigned through the property rather than the field, so NotifyChanged fires after a load.
      SequenceName = sequenceName;
    }

    public override void SaveState(ISection section)
    {
      section.AddSection("SequenceName", SequenceName);
    }

    // --------------------------------------------------------------------------
    // Propertied
    public IList<String> SequenceNames
    {
      get
      {
        // Builds a new list on every read, in the project's sequence order, so a caller holds a
        // snapshot that later project changes do not alter.
        return projectModel.Sequences.Select(s => s.Name).ToList();
      }
    }

    // --------------------------------------------------------------------------
    // Events
    public event SequenceListInvalidatedHandler SequenceListInvalidated;

    // --------------------------------------------------------------------------
    // IWeakEventListener Members Implementation
    public Boolean ReceiveWeakEvent(Type managerType, Object sender, EventArgs e)
    {
      Boolean handled = true;

      // This check heads the chain below, so the final else is reached only for other managers.
      if (managerType == typeof(SequencesChangedEventManager))
      {
        NotifySequenceListInvalidated();
      }
      else if (managerType == typeof(SequenceAddedEventManager))
      {
        Debug.Assert(sender is IProjectModel);

        NotifySequenceListInvalidated();
      }
      else if (managerType == typeof(SequenceRemovedEventManager))
      {
        Debug.Assert(sender is IProjectModel);
        Trace.Assert(e is SequenceRemovedEventArgs);

        // Example: with "Init" chosen and "Init" removed, SequenceName becomes empty before the
        // list event fires, so handlers that rebuild the choices already see no selection.
        if ((e as SequenceRemovedEventArgs).Sequence.Name.Equals(SequenceName))
        {
          SequenceName = String.Empty;
        }

        NotifySequenceListInvalidated();
      }
      else if (managerType == typeof(SequenceRenamedEventManager))
      {
        Debug.Assert(sender is IProjectModel);
        Debug.Assert(e is SequenceRenamedEventArgs);

        SequenceRenamedEventArgs eventArgs = e as SequenceRenamedEventArgs;
        // The match is on OldName and the new name comes from Sequence.Name, so with "Init" chosen
        // and renamed to "Setup", SequenceName becomes "Setup" before the list is invalidated.
        if (eventArgs.OldName.Equals(SequenceName))
        {
          SequenceName = eventArgs.Sequence.Name;
        }

        NotifySequenceListInvalidated();
      }
      else
      {
        handled = false;
      }

      return handled;
    }

    // --------------------------------------------------------------------------
    // StatementModel memebers
    protected override void DoCheckStatement(Boolean isConnected)
    {
      NotifySequenceListInvalidated();

      if (!SequenceName.Equals(String.Empty))
      {
        // Trace.Assert stays active in builds that define TRACE without DEBUG, unlike the
        // Debug.Assert calls in ReceiveWeakEvent.
        Trace.Assert(projectModel.Sequences.FirstOrDefault(s => s.Name.Equals(SequenceName)) != null);
      }
    }

    private void NotifySequenceListInvalidated()
    {
      if (SequenceListInvalidated != null)
      {
        SequenceListInvalidated();
      }
    }

    // --------------------------------------------------------------------------
    // data members
    private IProjectModel projectModel;

    /// <summary>
    /// Starts empty, not null, so the Equals calls on SequenceName work before anything is loaded
    /// or chosen.
    /// </summary>
    private String sequenceName = String.Empty;
  }
}
