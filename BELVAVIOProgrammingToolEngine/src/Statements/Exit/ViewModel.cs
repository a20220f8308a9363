/*
 * Presents an Exit statement with a single input pin and no branch for any pin.
 */
using SequenceTool.ViewModels;
using MivetixNET;
using System.Windows.Media;

namespace SequenceTool.Statements.Exit
{
  internal class ViewModel : StatementViewModel
  {
    public ViewModel(Model model, string name, string friendlyName, ImageSource icon)
      : base(model, name, friendlyName, icon)
    {
      this.Done = new OutPin("DONE");

      this.InPin = new InPin();

      // Only the input pin is listed: Done is assigned but left out of Pins, and GetBranchByOutPin
      // returns null for every pin.
      Pins = new Pin[] { InPin };
    }

    public InPin InPin { get; private set; }

    public override Pin[] Pins { get; protected set; }

    public override OutPin Done { get; protected set; }

    // --------------------------------------------------------------------------
    // StatementViewModel members
    public override IStatementBranch GetBranchByOutPin(OutPin pin)
    {
      return null;
    }
  }
}
