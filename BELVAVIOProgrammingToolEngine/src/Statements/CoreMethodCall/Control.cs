/*
 * Statement control for core method calls, styled with the callStatementControlBorderStyle
 * resource from GlobalsHost's shared resources.
 */
using SequenceTool.Controls;
using SequenceTool.Utils;

namespace SequenceTool.Statements.CoreMethodCall
{
   internal class Control : StatementControl
   {
      public Control()
         : base((System.Windows.Style) GlobalsHost.Instance.Resources["callStatementControlBorderStyle"])
      {
      }
   }
}
