/*
 * Builds EmbedSequence statement nodes, either new or loaded from a persisted section, each as a
 * Model, a StatementControl view and a ViewModel set as the view's DataContext. The name, friendly
 * name and icon are static, set once and shared by every node this factory makes.
 */
using SequenceTool.Controls;
using SequenceTool.Models;
using SequenceTool.Models.Persistence;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System;

namespace SequenceTool.Statements.EmbedSequence
{
  internal class Factory : StatementFactory
  {
    /// <summary>
    /// Runs before the first instance is built, so NAME and FRIENDLYNAME are already set when the
    /// instance constructor passes them to the base class.
    /// </summary>
    static Factory()
    {
      NAME = "EmbedSequence";
      FRIENDLYNAME = "Sequence";
      ICON = new BitmapImage(new Uri("pack://application:,,,/BELVAVIOProgrammingToolEngine;component/Assets/Statements/EmbedSequence.png"));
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
      var viewModel = new ViewModel(model, Name, FriendlyName, Icon);
      view.DataContext = viewModel;
      return new StatementNode(model, view, viewModel);
    }

    public static readonly String NAME;
    public static readonly String FRIENDLYNAME;

    private static ImageSource ICON;
  }
}
