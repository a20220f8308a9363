using System.Windows.Media;
using SequenceTool.Controls;
using SequenceTool.Models;
using SequenceTool.Models.Persistence;

namespace SequenceTool.Statements.ToolCall
{
   /// <summary>
   /// Makes calls of one method of a project tool (FriendlyName is "Tool.Method"); saved calls of
   /// any tool method load through any of these factories, since the names are saved with the
   /// call. Calls have no icon among the assets.
   /// </summary>
   internal class Factory : StatementFactory
   {
      public static readonly string NAME = "ToolCall";

      private readonly string toolName;
      private readonly string methodName;

      public Factory(string toolName, string methodName) : base(NAME, toolName + "." + methodName)
      {
         this.toolName = toolName;
         this.methodName = methodName;
      }

      public override StatementNode CreateStatement(IProjectModel projectModel)
      {
         return InternalCreateStatement(new Model(projectModel, toolName, methodName));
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
         return CreateNode(model, new ViewModel(model, Name, model.ToolName + "." + model.MethodName, Icon), new CoreMethodCall.Control());
      }
   }
}
