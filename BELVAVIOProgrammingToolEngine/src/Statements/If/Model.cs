/*
 * Holds an If statement's condition text and its two branches, and rebuilds Statement through
 * Builder.CreateIfStatement whenever the condition is set or loaded. The branch objects are
 * created once and reused by every rebuild.
 */
using MivetixNET;
using SequenceTool.Models;
using SequenceTool.Models.Persistence;
using System;

namespace SequenceTool.Statements.If
{
  internal class Model : StatementModel
  {
    public Model(IProjectModel projectModel)
      : base(projectModel)
    {
      // Both branches must exist before Condition is set, because its setter builds the statement
      // from them. A new If starts with the Boolean true constant as its condition.
      trueBranch = Builder.CreateStamentBranch();
      falseBranch = Builder.CreateStamentBranch();

      Condition = TypeSystem.BooleanTrue;
    }

    public Model(IProjectModel projectModel, ISection section)
      : this(projectModel)
    {
      LoadState(section);
    }

    // --------------------------------------------------------------------------
    // Attributes
    public String Condition
    {
      get
      {
        return condition;
      }
      set
      {
        condition = value;
        UpdateStatement();
      }
    }

    public IStatementBranch TrueBranch
    {
      get
      {
        return trueBranch;
      }
    }

    public IStatementBranch FalseBranch
    {
      get
      {
        return falseBranch;
      }
    }

    // --------------------------------------------------------------------------
    // IPersistance Members Implementation
    public override void LoadState(ISection section)
    {
      string condition = section.GetSingleDataSection("Condition").Value;
      // An invalid condition throws DataException before anything is written, leaving the previous
      // condition and statement in place.
      if (!IsValidExpression(condition))
      {
        throw new DataException("Invalid condition");
      }

      Condition = condition;
      UpdateStatement();
    }

    public override void SaveState(ISection section)
    {
      // Written under the key that LoadState reads back.
      section.AddSection("Condition", condition);
    }

    // --------------------------------------------------------------------------
    // StatementModel members
    protected override void DoCheckStatement(Boolean isConnected)
    {
    }

    // --------------------------------------------------------------------------
    // utils
    private void UpdateStatement()
    {
      Statement = Builder.CreateIfStatement(condition, trueBranch, falseBranch);
    }

    // --------------------------------------------------------------------------
    // data members
    private String condition;

    private IStatementBranch trueBranch;
    private IStatementBranch falseBranch;
  }
}
