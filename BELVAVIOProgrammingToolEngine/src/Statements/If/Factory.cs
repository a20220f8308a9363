/*
 * Builds If statement nodes, either new or loaded from a section, each as a Model, a
 * StatementControl view and a ViewModel set as the view's DataContext. "If" serves as both the
 * name and the friendly name, and the icon is created once for all nodes.
 */
using SequenceTool.Controls;
using SequenceTool.Models;
using SequenceTool.Models.Persistence;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System;

namespace SequenceTool.Statements.If
{
  internal class Factory : StatementFactory
  {
    /// <summary>
    /// Runs before any instance is built, so NAME is already set when the instance constructor
    /// passes it to the base class.
    /// </summary>
    static Factory()
    {
      NAME = "If";
      FRIENDLYNAME = NAME;
      ICON = new BitmapImage(new Uri("pack://application:,,,/BELVAVIOProgrammingToolEngine;component/Assets/Statements/If.png"));
    }

    public Factory()
      : base(NAME, FRIENDLYNAME)
    {

    }

    public override StatementNode CreateStatement(IProjectModel projectModel)
    {
      return InternalCreateStatement(new Model(projectModel));
    }

    public override StatementNode CreateStatement(ISection section, IProjectModel projectModel)
    {
      return InternalCreateStatement(new Model(projectModel, section));
    }

    private StatementNode InternalCreateStatement(Model model)
    {
      var view = new StatementControl();
      var viewModel = new ViewModel(model, Name, FriendlyName, Icon);
      view.DataContext = viewModel;
      return new StatementNode(model, view, viewModel);
    }

    public static readonly String NAME;
    public static readonly String FRIENDLYNAME;

    public override ImageSource Icon
    {
      get
      {
        return ICON;
      }
    }

    private static ImageSource ICON;
  }
}
