/*
 * Gives a Continue statement a DONE out pin and an in pin, lists only the in pin in Pins, and
 * reports no branch for any out pin.
 */
using System.Windows.Media;
using SequenceTool.ViewModels;
using SequenceTool.Utils;
using SequenceTool.Models;
using MivetixNET;

namespace SequenceTool.Statements.Continue
{
   internal class ViewModel : StatementViewModel
   {
      public ViewModel(Model model, string name, string friendlyName, ImageSource icon) : 
                            base(model, name, friendlyName, icon)
      {
         Done = new OutPin("DONE");
         InPin = new InPin();
         Pins = new Pin[] { InPin };
      }

      public InPin InPin { get; private set; }
      public override Pin[] Pins { get; protected set; }
      public override OutPin Done { get; protected set; }

      public override IStatementBranch GetBranchByOutPin(OutPin pin)
      {
         return null;
      }
   }
}
