/*
 * Models an assignment statement as a symbol and an expression, both kept as strings and checked
 * before they are stored. Every successful change, whether it comes from a setter or from
 * LoadState, rebuilds the underlying statement through Builder. SaveState writes the same Symbol
 * and Expression sections that LoadState reads back.
 */
using System;

using MivetixNET;

using SequenceTool;
using SequenceTool.Models;
using SequenceTool.Models.Persistence;

namespace SequenceTool.Statements.Assignment
{
   internal class Model : StatementModel
   {
      private string symbol = string.Empty;
      private string expression;

      public Model(IProjectModel projectData) : base(projectData)
      {
         // A new assignment starts as symbol i, set to the default Number value rendered as text.
         symbol = "i";
         Value v = TypeSystem.DefaultValueOf(MivetixNET.ValueType.Number);
         expression = TypeSystem.ValueToString(v);
         UpdateStatement();
      }

      /// <summary>
      /// Builds the default state first, then replaces it with the saved one.
      /// </summary>
      public Model(IProjectModel projectData, ISection section) : this(projectData)
      {
         LoadState(section);
      }

      public string Symbol
      {
         get { return symbol; }
         set {
                 if (!IsValidIdentifier(value))
                 {
                    throw new ArgumentException("Invalid symbol");
                 }
                 symbol = value;
                 UpdateStatement();
              }
      }

      public string Expression
      {
         get { return expression; }
         set {
                 if (!IsValidExpression(value))
                 {
                    throw new DataException("Invalid expression: " + value);
                 }
                 expression = value;
                 UpdateStatement();
              }
      }

      public override void LoadState(ISection section)
      {
         string vs = section.GetSingleDataSection("Symbol").Value;
         // Both values are validated before either is stored, so a bad section throws
         // DataException and leaves the current state unchanged.
         if (!IsValidIdentifier(vs))
         {
            throw new DataException("Invalid symbol: " + vs);
         }
         string es = section.GetSingleDataSection("Expression").Value;
         if (!IsValidExpression(es))
         {
            throw new DataException("Invalid expression: " + es);
         }
         symbol = vs;
         expression = es;
         UpdateStatement();
      }

      public override void SaveState(ISection section)
      {
         section.AddSection("Symbol", Symbol);
         section.AddSection("Expression", Expression);
      }

      protected override void DoCheckStatement(bool isConnected)
      {
      }

      private void UpdateStatement()
      {
         Statement = Builder.CreateAssignment(symbol, expression);
      }
   }
}
