/*
 * Creates Assign statements, either new with default values or restored from a saved section, and
 * wraps each model with its view model and control in a StatementNode. Both paths go through
 * InternalCreateStatement, so new and loaded statements get the same view.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using SequenceTool.Controls;
using SequenceTool.Models;
using SequenceTool.Models.Persistence;
using SequenceTool.Utils;
using SequenceTool.ViewModels;

using IProperty = SequenceTool.ViewModels.IProperty;

namespace SequenceTool.Statements.Assignment
{
   public class Factory : StatementFactory
   {
      public static readonly string NAME = "Assign";
      public static readonly string FRIENDLYNAME = NAME;
      /// <summary>
      /// Built once in the static constructor and shared by every statement this factory makes.
      /// </summary>
      private static ImageSource ICON;

      static Factory()
      {
         var url = @"pack://application:,,,/BELVAVIOProgrammingToolEngine;component/Assets/Statements/Assignment.png";
         ICON = new BitmapImage(new Uri(url));
      }

      public Factory() : base(NAME, FRIENDLYNAME)
      {
      }

      public override StatementNode CreateStatement(IProjectModel projectModel)
      {
         return InternalCreateStatement(new Model(projectModel));
      }

      /// <summary>
      /// A bad saved symbol or expression throws DataException from the Model constructor.
      /// </summary>
      public override StatementNode CreateStatement(ISection section, IProjectModel projectModel)
      {
         return InternalCreateStatement(new Model(projectModel, section));
      }

      public override ImageSource Icon
      {
         get { return ICON;  }
      }

      private StatementNode InternalCreateStatement(Model model)
      {
         var control = new StatementControl();
         // The view model gets the factory's name, friendly name and icon, and the control shows
         // it through its DataContext.
         var vm = new ViewModel(model, Name, FriendlyName, Icon);
         control.DataContext = vm;
         return new StatementNode(model, control, vm);
      }
   }
}
