/*
 * Models a Continue statement, whose only content is the statement that Builder makes at
 * construction.
 */
using MivetixNET;
using SequenceTool.Models;
using SequenceTool.Models.Persistence;

namespace SequenceTool.Statements.Continue
{
   internal class Model : StatementModel
   {
      public Model(IProjectModel projectData) : base(projectData)
      {
         // Continue builds a continue statement and never changes it.
         Statement = Builder.CreateContinueStatement();
      }

      /// <summary>
      /// There is nothing to load or save, because the statement carries no data.
      /// </summary>
      public override void LoadState(ISection parentSection)
      {
      }

      public override void SaveState(ISection parentSection)
      {
      }

      protected override void DoCheckStatement(bool isConnected)
      {
      }
   }
}
