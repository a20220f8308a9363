/*
 * Entry point of the export plugin. Activate opens the export dialog modally on the application's
 * UI thread, with the activating sensor, if any, preselected. It wires a Model built from the
 * current experiment path and connection string to a ViewModel and a DialogService. Title comes
 * from Constants.DESCRIPTION, and IconUri is a pack URI to an icon resource.
 */
namespace Suite.Device.FieldMultimeter.Plugins.Export
{
  using System;
  using System.Collections.Generic;

  using Suite.ApplicationContext;
  using Suite.Device.Interfaces;
  using IPlugin = Suite.Device.Plugins.IPlugin;

  internal class Plugin : IPlugin
  {
    public void HandleDisconnect()
    {
      // No need to handle
    }

    public bool Activate(Suite.Device.Plugins.ActivationContext context)
    {
      var initialSelection = new List<ISensor>();
      if (context.Sensor != null)
      {
        initialSelection.Add(context.Sensor);
      }

      // Dispatcher.Invoke is synchronous, so Activate does not return until the dialog is closed.
      System.Windows.Application.Current.Dispatcher.Invoke(() =>
      {
        var appContext = Holder.Get();
        var model = new Model(appContext.ExperimentPath, appContext.ExperimentConnectionString);
        var dialogService = new DialogService();
        var viewModel = new ViewModel(model, dialogService, initialSelection);

        var exportWindow = new MainWindow
                           {
                             DataContext = viewModel,
                             Owner = System.Windows.Application.Current.MainWindow
                           };

        exportWindow.ShowDialog();
      });
      // True is returned however the dialog was closed.
      return true;
    }

    public string Title
    {
      get { return Constants.DESCRIPTION; }
    }

    public Uri IconUri
    {
       get { return new Uri("pack://application:,,,/Suite.Device.MiniDataLogger;component/Plugins/Clock/Assets/Icon.png", UriKind.Absolute); }
    }

    /// <summary>
    /// Outcome of an export: the parameterless constructor means success with an empty message, and
    /// the other constructor means failure with the given message.
    /// </summary>
    private class ExportResult
    {
      public ExportResult()
      {
        this.IsSuccess = true;
        this.ErrorMessage = string.Empty;
      }

      public ExportResult(string errorMessage)
      {
        this.IsSuccess = false;
        this.ErrorMessage = errorMessage;
      }

      public bool IsSuccess { get; private set; }
      public string ErrorMessage { get; private set; }
    }
  }
}
