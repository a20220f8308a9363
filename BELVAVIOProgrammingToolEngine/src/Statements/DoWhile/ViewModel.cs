using System.Windows.Media;
using SequenceTool.Utils;

using SequenceTool.Models;
using SequenceTool.ViewModels;

namespace SequenceTool.Statements.DoWhile
{
   /// <summary>
   /// Unlike the other statements, this view follows the the model implementation. The ViewModel does not implement it's
   /// own model, because the model is intrinsic to the idea of a Loop, and is therefore abstract in the Loop package
   /// </summary>
   internal class ViewModel : Loop.ViewModel
   {
      /// <summary>
      /// Adds nothing to the Loop view model; the do-while behaviour comes entirely from the Model
      /// it is handed.
      /// </summary>
      public ViewModel(Model model, string name, string friendlyName, ImageSource icon)
         : base(model, name, friendlyName, icon)
      {
      }
   }
}
