/*
 * Holds a repeat step's count expression and its loop branch. Builder rebuilds the script
 * statement every time Count is set, which also raises Changed for the view model.
 */
using MivetixNET;
using SequenceTool.Models;
using SequenceTool.Models.Persistence;

namespace SequenceTool.Statements.Repeat
{
   /// <summary>
   /// A loop that runs its body a number of times, given by the Count expression.
   /// </summary>
   internal class Model : StatementModel
   {
      private string count;
      private readonly IStatementBranch loopBranch;

      public Model(IProjectModel projectModel) : base(projectModel)
      {
         // The branch is created once and handed to every rebuild, so its contents outlive count
         // edits.
         loopBranch = Builder.CreateStamentBranch();
         // This goes through the property, so a new step gets a built statement with a count of
         // "1" at once.
         Count = "1";
      }

      public Model(IProjectModel projectModel, ISection section) : this(projectModel)
      {
         // LoadState replaces the "1" set by the chained constructor; a DataException it throws
         // escapes the constructor.
         LoadState(section);
      }

      public string Count
      {
         get { return count; }
         set
         {
            count = value;
            Statement = Builder.CreateRepeatStatement(count, loopBranch);
         }
      }

      public IStatementBranch LoopBranch
      {
         get { return loopBranch; }
      }

      public override void LoadState(ISection section)
      {
         string count = section.GetSingleDataSection("Count").Value;
         if (!IsValidExpression(count))
         {
            throw new DataException("Invalid count");
         }
         Count = count;
      }

      public override void SaveState(ISection section)
      {
         section.AddSection("Count", count);
      }

      protected override void DoCheckStatement(bool isConnected)
      {
      }
   }
}
