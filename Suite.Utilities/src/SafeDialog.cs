/*
 * Shows Telerik alert and confirm dialogs after closing any active splash screen, choosing an
 * owner window when the caller gave none. Confirm and both Alert overloads all go through Show,
 * which reactivates a Window owner afterwards.
 */
using System;
using System.Linq;
using System.Windows;

using log4net;

using Telerik.Windows.Controls;


namespace Suite.Utilities {
   public static class SafeDialog {

      private static readonly ILog _log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

      public static void EnsureSplashClosed() {
         // Close failures are logged and swallowed, so the dialog still appears.
         try {
            if (RadSplashScreenManager.IsSplashScreenActive)
               RadSplashScreenManager.Close();
         } catch (Exception exc) {
            _log.Warn("SafeDialog could not close the splash screen", exc);
         }
         return;
      }


      public static Window PickOwner() {
         // With no current Application, the list is empty and the fallback decides.
         var visible = Application.Current?.Windows.OfType<Window>().ToList() ?? new System.Collections.Generic.List<Window>();
         // Both flag lists follow the order of visible, so a non-negative result indexes straight
         // into it.
         var pickedIndex = SuiteUpdater.SelectOwnerIndex(visible.Select(w => w.IsVisible).ToList(),
            visible.Select(w => w.IsActive).ToList());
         if (pickedIndex >= 0)
            return visible[pickedIndex];
         var fallback = MainWindowHolder.Value;
         // Null when the fallback is missing or hidden.
         return (fallback != null && fallback.IsVisible) ? fallback : null;
      }


      public static void Confirm(DialogParameters dlgParams) {
         Show(dlgParams, true);
         return;
      }


      public static void Alert(DialogParameters dlgParams) {
         Show(dlgParams, false);
         return;
      }


      public static void Alert(string content, string header = null) {
         var dlgParams = new DialogParameters {Content = content};
         // A null or empty header leaves Header unset.
         if (!string.IsNullOrEmpty(header))
            dlgParams.Header = header;
         Alert(dlgParams);
         return;
      }


      private static void Show(DialogParameters dlgParams, bool confirm) {
         if (dlgParams == null)
            throw new ArgumentNullException(nameof(dlgParams));
         EnsureSplashClosed();
         // An owner set by the caller is kept.
         if (dlgParams.Owner == null)
            dlgParams.Owner = PickOwner();
         if (confirm)
            RadWindow.Confirm(dlgParams);
         else
            RadWindow.Alert(dlgParams);
         (dlgParams.Owner as Window)?.Activate();
         return;
      }
   }
}
