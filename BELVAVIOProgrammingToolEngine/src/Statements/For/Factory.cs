/*
 * Builds For steps, stored and shown under the name "For". Each For model gets a StatementControl
 * view and a ViewModel set as that view's DataContext, and all three are wrapped in a
 * StatementNode. The static constructor fills NAME, FRIENDLYNAME and ICON before any instance
 * constructor passes them to the base.
 */
using SequenceTool.Controls;
using SequenceTool.Models;
using SequenceTool.Models.Persistence;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System;

namespace SequenceTool.Statements.For
{
  /// <summary>
  /// Builds For steps. It reuses the Loop icon.
  /// </summary>
  internal class Factory : StatementFactory
  {
    static Factory()
    {
      NAME = "For";
      FRIENDLYNAME = NAME;
      // The static constructor runs once, so every factory instance shares this single image,
      // which loads from the assembly through a pack URI.
      ICON = new BitmapImage(new Uri("pack://application:,,,/BELVAVIOProgrammingToolEngine;component/Assets/Statements/Loop.png"));
    }

    public Factory()
      : base(NAME, FRIENDLYNAME)
    {

    }

    public override StatementNode CreateStatement(IProjectModel projectModel)
    {
      return InternalCreateStatement(new Model(projectModel));
    }

    /// <summary>
    /// Loading a saved step can throw DataException when the symbol or either bound fails
    /// validation.
    /// </summary>
    public override StatementNode CreateStatement(ISection section, IProjectModel projectData)
    {
      return InternalCreateStatement(new Model(projectData, section));
    }

    public StatementNode InternalCreateStatement(Model model)
    {
      var view = new StatementControl();
      var viewModel = new ViewModel(model, Name, FriendlyName, Icon);
      // The view is bound to its view model here, before the node is returned.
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
