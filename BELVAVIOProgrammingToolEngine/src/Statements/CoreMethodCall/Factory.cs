using System.Windows.Media;
using MivetixNET;
using SequenceTool.Models;
using SequenceTool.Models.Persistence;

namespace SequenceTool.Statements.CoreMethodCall
{
   /// <summary>
   /// Makes calls of one method of the interpreter's core tool (its name is FriendlyName); saved
   /// calls of any core method load through any of these factories, since the method name is
   /// saved with the call. Calls have no icon among the assets.
   /// </summary>
   internal class Factory : StatementFactory
   {
      public static readonly string NAME = "CoreMethodCall";

      public Factory(string methodName) : base(NAME, methodName)
      {
      }

      public override StatementNode CreateStatement(IProjectModel projectModel)
      {
         return InternalCreateStatement(new Model(projectModel, FriendlyName));
      }

      public override StatementNode CreateStatement(ISection section, IProjectModel projectModel)
      {
         return InternalCreateStatement(new Model(projectModel, section));
      }

      public override ImageSource Icon
      {
         get { return null; }
      }

      private StatementNode InternalCreateStatement(Model model)
      {
         return CreateNode(model, new ViewModel(model, Name, model.MethodName, Icon), new Control());
      }
   }
}
