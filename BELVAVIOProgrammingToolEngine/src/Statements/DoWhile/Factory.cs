/*
 * Builds Do While steps, stored under "DoWhile" and shown as "Do While". Both CreateStatement
 * overloads make a DoWhile model and pass it to one helper, which has CreateNode join it to a view
 * model and a StatementControl.
 */
using SequenceTool.Controls;
using SequenceTool.Models;
using SequenceTool.Models.Persistence;

namespace SequenceTool.Statements.DoWhile
{
   internal class Factory : Loop.Factory
   {
      public static readonly string NAME = "DoWhile";
      public static readonly string FRIENDLYNAME = "Do While";

      public Factory() : base(NAME, FRIENDLYNAME)
      {
      }

      public override StatementNode CreateStatement(IProjectModel projectModel)
      {
         return InternalCreateStatement(new Model(projectModel));
      }

      public override StatementNode CreateStatement(ISection section, IProjectModel projectModel)
      {
         // The model's section constructor hands the section to its Loop base, which reads it.
         return InternalCreateStatement(new Model(projectModel, section));
      }

      private StatementNode InternalCreateStatement(Model model)
      {
         // Icon is inherited from the Loop base factory, since this class does not override it.
         return CreateNode(model, new ViewModel(model, Name, FriendlyName, Icon), new StatementControl());
      }
   }
}
