/*
 * Gives loop-style statement factories one shared icon, loaded once in the static constructor,
 * while each subclass passes its own name and friendly name to the constructor.
 */
using SequenceTool.Models;
using SequenceTool.Models.Persistence;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System;
using MivetixNET;

namespace SequenceTool.Statements.Loop
{
  public abstract class Factory : StatementFactory
  {
    public Factory(String name, String friendlyName) : base(name, friendlyName)
    {

    }

    public override ImageSource Icon
    {
      get
      {
        return ICON;
      }
    }

    private static ImageSource ICON;
    
    static Factory()
    {
      ICON = new BitmapImage(new Uri("pack://application:,,,/BELVAVIOProgrammingToolEngine;component/Assets/Statements/Loop.png"));
    }
  }
}
