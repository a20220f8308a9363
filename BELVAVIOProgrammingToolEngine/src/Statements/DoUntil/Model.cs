using MivetixNET;
using SequenceTool.Models;
using SequenceTool.Models.Persistence;

namespace SequenceTool.Statements.DoUntil
{
   /// <summary>
   /// A loop that runs its body first, then again until the condition holds.
   /// </summary>
   internal class Model : Loop.Model
   {
      public Model(IProjectModel projectModel) : base(projectModel)
      {
      }

      public Model(IProjectModel projectModel, ISection section) : base(projectModel, section)
      {
      }

      protected override IStatement CreateStatement(string condition, IStatementBranch loopBranch)
      {
         return Builder.CreateDoUntilStatement(condition, loopBranch);
      }
   }
}
