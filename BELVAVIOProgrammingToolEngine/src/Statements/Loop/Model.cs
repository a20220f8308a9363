/*
 * Base model for condition-driven loops. It keeps a condition string and one loop branch, and each
 * time the condition is set or loaded it asks the subclass's CreateStatement for a new Statement
 * built from those two. A new model starts with the Boolean true constant as its condition.
 */
using MivetixNET;
using SequenceTool.Models;
using SequenceTool.Models.Persistence;
using System;

namespace SequenceTool.Statements.Loop
{
  public abstract class Model : StatementModel
  {
    /// <summary>
    /// Called from the base constructor through the Condition setter, before the subclass
    /// constructor body runs, so an override should rely only on its arguments.
    /// </summary>
    protected abstract IStatement CreateStatement(string condition, IStatementBranch loopBranch);

    public Model(IProjectModel projectModel)
      : base(projectModel)
    {
      // Created before Condition is set, because the setter passes it to CreateStatement.
      loopBranch = Builder.CreateStamentBranch();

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

    public IStatementBranch LoopBranch
    {
      get
      {
        return loopBranch;
      }
    }

    // --------------------------------------------------------------------------
    // IPersistance Members Implementation
    public override void LoadState(ISection section)
    {
      string condition = Models.Persistence.Utils.GetSingleDataSection(section, "Condition").Value;
      // An invalid condition throws DataException and leaves the current condition and statement
      // unchanged.
      if (!IsValidExpression(condition))
      {
        throw new DataException("Invalid condition");
      }

      Condition = condition;
      UpdateStatement();
    }

    public override void SaveState(ISection section)
    {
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
      Statement = CreateStatement(condition, loopBranch);
    }

    // --------------------------------------------------------------------------
    // data members
    private String condition;

    private IStatementBranch loopBranch;
  }
}
