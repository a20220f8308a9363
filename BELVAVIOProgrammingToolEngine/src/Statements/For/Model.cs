/*
 * Holds a For statement's loop variable and its start and end expressions as strings, plus the
 * branch run on each pass. Each setter, and LoadState, rebuilds Statement through
 * Builder.CreateForStatement from the current fields. Every rebuild reuses the same loop branch
 * object, which is created once and kept for the model's lifetime.
 */
using MivetixNET;
using SequenceTool.Models;
using SequenceTool.Models.Persistence;
using System;
using System.Linq;

namespace SequenceTool.Statements.For
{
  public class Model : StatementModel
  {
    public Model(IProjectModel projectModel)
      : base(projectModel)
    {
      // A new statement defaults to symbol "i" from "1" to "10". loopBranch must exist before
      // UpdateStatement, which passes it to the builder.
      symbol = "i";
      from = "1";
      to = "10";

      loopBranch = Builder.CreateStamentBranch();

      UpdateStatement();
    }

    public Model(IProjectModel projectModel, ISection section)
      : this(projectModel)
    {
      LoadState(section);
    }

    public String Symbol
    {
      get
      {
        return symbol;
      }
      set
      {
        symbol = value;
        UpdateStatement();
      }
    }

    public String From
    {
      get
      {
        return from;
      }
      set
      {
        from = value;
        UpdateStatement();
      }
    }

    public String To
    {
      get
      {
        return to;
      }
      set
      {
        to = value;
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
      // All three values are checked before any field is written, so a failing load throws
      // DataException and leaves symbol, from and to as they were.
      String symbol = section.GetSingleDataSection("Symbol").Value;
      if (!IsValidIdentifier(symbol))
      {
        throw new DataException("Invalid symbol");
      }

      String from = section.GetSingleDataSection("From").Value;
      if (!IsValidExpression(from))
      {
        throw new DataException("Invalid from expression");
      }

      String to = section.GetSingleDataSection("To").Value;
      if (!IsValidExpression(to))
      {
        throw new DataException("Invalid to expression");
      }

      // The fields are set directly and the statement is rebuilt once, instead of three times
      // through the setters.
      this.symbol = symbol;
      this.from = from;
      this.to = to;

      UpdateStatement();
    }

    public override void SaveState(ISection section)
    {
      section.AddSection("Symbol", symbol);
      section.AddSection("From", from);
      section.AddSection("To", to);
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
      Statement = Builder.CreateForStatement(symbol, from, to, loopBranch);
    }

    // --------------------------------------------------------------------------
    // data members
    private String symbol;

    private String from;
    private String to;

    private IStatementBranch loopBranch;
  }
}
