/*
 * Creates Continue statement nodes. Each node pairs a fresh Model with a StatementControl whose
 * DataContext is a matching ViewModel carrying the shared icon.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SequenceTool.Controls;
using SequenceTool.Models;
using SequenceTool.Models.Persistence;
using SequenceTool.Utils;
using SequenceTool.ViewModels;

namespace SequenceTool.Statements.Continue
{
   internal class Factory : StatementFactory
   {
      public static readonly string NAME = "Continue";
      public static readonly string FRIENDLYNAME = NAME;
      private static ImageSource ICON;

      /// <summary>
      /// Loads the icon once, from a pack URI in this assembly, so every factory instance returns
      /// the same image.
      /// </summary>
      static Factory()
      {
         var url = @"pack://application:,,,/BELVAVIOProgrammingToolEngine;component/Assets/Statements/Continue.png";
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
      /// The section is not read, so a loaded Continue comes out the same as a new one.
      /// </summary>
      public override StatementNode CreateStatement(ISection section, IProjectModel projectModel)
      {
         // A ContinueStatement has zero data, but may have a comment
         return InternalCreateStatement(new Model(projectModel));
      }

      public override ImageSource Icon
      {
         get { return ICON; }
      }

      /// <summary>
      /// The view model gets the factory's name, friendly name and icon, and the node ties the
      /// model, control and view model together.
      /// </summary>
      private StatementNode InternalCreateStatement(Model model)
      {
         var control = new StatementControl();
         var vm = new ViewModel(model, Name, FriendlyName, Icon);
         control.DataContext = vm;
         return new StatementNode(model, control, vm);
      }
   }
}
