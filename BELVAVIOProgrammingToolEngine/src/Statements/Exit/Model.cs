/*
 * Models an Exit statement whose statement object is built once in the constructor and never
 * replaced, with no fields to save or load and no checks to run.
 */
using MivetixNET;
using SequenceTool.Models;
using SequenceTool.Models.Persistence;
using System;

namespace SequenceTool.Statements.Exit
{
  internal class Model : StatementModel
  {
    public Model(IProjectModel projectData)
      : base(projectData)
    {
      Statement = Builder.CreateExitStatement();
    }

    // --------------------------------------------------------------------------
    // IPersistance Members Implementation
    public override void LoadState(ISection parentSection)
    {
    }

    public override void SaveState(ISection parentSection)
    {
    }

    // --------------------------------------------------------------------------
    // StatementModel members
    protected override void DoCheckStatement(Boolean isConnected)
    {
    }
  }
}
