/*
 * Keeps a bounded list of sequence actions with a cursor that splits it into applied and undone
 * entries, so edits can be stepped backwards and forwards. currentIdx is -1 when every stored
 * action is applied; otherwise it indexes the first undone action, and everything before it is
 * applied. Add appends a new action and discards any undone ones, while Undo and Redo call the
 * action's Undo or Do and move the cursor; each of these raises Changed. isActive is set while
 * Undo or Redo runs, so an action that tries to add to the history from inside its Undo or Do is
 * rejected.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace SequenceTool.Models
{
    /// <summary>
    /// Provides undo/redo functionality for sequence editing actions.
    /// </summary>
    class SequenceActionHistory : ISequenceActionHistory
    {
        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="maxDepth">Maximum allowed number of entries.</param>
        public SequenceActionHistory(int maxDepth)
        {
            
            this.maxDepth = maxDepth;
            // maxDepth is also used as the list's initial capacity, so a negative value makes the
            // constructor throw ArgumentOutOfRangeException.
            this.actions = new List<ISequenceAction>(maxDepth);
        }

        #endregion


        #region Public Methods

        /// <see cref="ISequenceActionHistory.Add"/>
        public void Add(ISequenceAction action)
        {
            if (IsActive)
                throw new InvalidOperationException("Unable to add history entry while undoing or redoing");

            // With nothing undone the list can be full, so the oldest entry is dropped to keep at
            // most maxDepth entries.
            if (currentIdx == -1)
            {
                if (actions.Count == maxDepth)
                {
                    // remove oldest action on overflow
                    actions.RemoveAt(0);
                }
            }
            else
            {
                Trace.Assert(currentIdx >= 0 && currentIdx < actions.Count);

                // Discards the undone tail, which can no longer be redone once a new action
                // branches off. Example: actions [A, B, C] with currentIdx 1 removes 2 entries,
                // leaving [A]; adding D gives [A, D]. The list is then shorter than before, so no
                // overflow check is needed.
                int numActionsToRemove = actions.Count - currentIdx;
                actions.RemoveRange(currentIdx, numActionsToRemove);
            }
            
            actions.Add(action);

            // can't redo since we've just added a new action
            currentIdx = -1;
                
            NotifyChanged();
        }
        #endregion

        #region Public Properties

        /// <see cref="ISequenceActionHistory.IsActive"/>
        public bool IsActive
        {
            get { return isActive; }
        }

        /// <see cref="ISequenceActionHistory.CanUndo"/>
        public bool CanUndo
        {
            // currentIdx 0 means every action has been undone; -1 with an empty list means there
            // is nothing to undo.
            get { return currentIdx > 0 || (currentIdx == -1 && actions.Count > 0); }
        }

        /// <see cref="ISequenceActionHistory.CanRedo"/>
        public bool CanRedo
        {
            get { return currentIdx != -1; }
        }

        /// <see cref="ISequenceActionHistory.UndoStringId"/>
        public int UndoStringId
        {
            get
            {
                int undoStringId = -1;
                if (CanUndo)
                {
                    int actionToUndoIdx;
                    if (currentIdx == -1)
                    {
                        actionToUndoIdx = actions.Count - 1;
                    }
                    else
                    {
                        Trace.Assert(currentIdx < actions.Count);
                        // The action to undo is the one just before the cursor.
                        actionToUndoIdx = currentIdx - 1;
                    }

                    undoStringId = actions[actionToUndoIdx].TitleStringID;
                }

                return undoStringId;
            }
        }

        /// <see cref="ISequenceActionHistory.RedoStringId"/>
        public int RedoStringId
        {
            get
            {
                int redoStringId = -1;
                if (CanRedo)
                {
                    // The cursor itself points at the next action to redo.
                    redoStringId = actions[currentIdx].TitleStringID;
                }

                return redoStringId;
            }
        }

        /// <see cref="ISequenceActionHistory.Undo"/>
        public void Undo()
        {
            try
            {
                // Set before the check so the finally block always clears it, even when the call
                // throws.
                isActive = true;

                if (!CanUndo)
                    throw new InvalidOperationException("Undo() called although CanUndo yields false");

                Trace.Assert(currentIdx != 0);

                if (currentIdx == -1)
                {
                    int lastIdx = actions.Count - 1;
                    actions[lastIdx].Undo();
                    currentIdx = lastIdx;
                }
                else
                {
                    Trace.Assert(currentIdx < actions.Count);
                    actions[currentIdx - 1].Undo();

                    --currentIdx;

                }

                NotifyChanged();
            }
            finally
            {
                isActive = false;
            }
        }

        /// <see cref="ISequenceActionHistory.Redo"/>
        public void Redo()
        {
            try
            {
                isActive = true;

                if (!CanRedo)
                    throw new InvalidOperationException("Redo() called although CanRedo yields false");

                actions[currentIdx].Do();

                // Moving past the last entry returns the cursor to -1, meaning everything is
                // applied again. Example: [A, B] with currentIdx 1 redoes B, currentIdx becomes 2
                // and is reset to -1.
                ++currentIdx;

                if (currentIdx == actions.Count)
                {
                    currentIdx = -1;
                }

                NotifyChanged();
            }
            finally
            {
                isActive = false;
            }
        }
        #endregion

        #region Events

        /// <see cref="ISequenceActionHistory.Changed"/>
        public event EventHandler Changed;
     
        #endregion

        #region Private Methods

        private void NotifyChanged()
        {
            if (Changed != null)
                Changed(true, new EventArgs());
        }

        #endregion

        #region Fields

        private int currentIdx = -1;
        private bool isActive;

        private int maxDepth;
        private List<ISequenceAction> actions;

        #endregion Fields
    }
}
