/*
 * Builds Exit statement nodes as a Model, a StatementControl view and a ViewModel set as the
 * view's DataContext, bundled in a StatementNode. The name, friendly name and icon are static and
 * shared by all nodes.
 */
using SequenceTool.Controls;
using SequenceTool.Models;
using SequenceTool.Models.Persistence;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System;

namespace SequenceTool.Statements.Exit
{
  internal class Factory : StatementFactory
  {
    static Factory()
    {
      // Both names are "Exit", and the icon is loaded from the Continue asset.
      NAME = "Exit";
      FRIENDLYNAME = NAME;
      ICON = new BitmapImage(new Uri("pack://application:,,,/BELVAVIOProgrammingToolEngine;component/Assets/Statements/Continue.png"));
    }

    public Factory()
      : base(NAME, FRIENDLYNAME)
    {

    }

    public override StatementNode CreateStatement(IProjectModel projectModel)
    {
      return InternalCreateStatement(new Model(projectModel));
    }

    public override StatementNode CreateStatement(ISection section, IProjectModel projectData)
    {
      // The section is not passed on, because the Exit model saves and loads nothing, so a loaded
      // node matches a new one.
      return InternalCreateStatement(new Model(projectData));
    }

    public override ImageSource Icon
    {
      get
      {
        return ICON;
      }
    }

    private StatementNode InternalCreateStatement(Model model)
    {
      var view = new StatementControl();
      ViewModel viewModel = new ViewModel(model, Name, FriendlyName, Icon);
      view.DataContext = viewModel;
      return new StatementNode(model, view, viewModel);
    }

    public static readonly String NAME;
    public static readonly String FRIENDLYNAME;

    private static ImageSource ICON;
  }
}
