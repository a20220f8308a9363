/*
 * Drives the export dialog. It builds a calibrated sensor list, ordered by DaqId with the initial
 * selection marked, and a raw list of all sensors, and it switches between them through ExportRaw.
 * Both list setters drop sensors whose name contains "aaopt" in any case, then apply Distinct.
 * Export hands the selected models to the model's Export or ExportRaw inside the progress dialog's
 * callback. It then reports completion or failure through the dispatcher captured at construction,
 * so the view model has to be created on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Ports;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Suite.Utilities.ViewModel;
using Suite.ServiceAgent;

namespace Suite.Device.FieldMultimeter.Plugins.Export
{
  using Interfaces;

  internal class ViewModel : INotifyPropertyChanged
  {
    /// <summary>
    /// Holds the filtered calibrated list so that turning ExportRaw off restores it with its
    /// selections intact.
    /// </summary>
    private IEnumerable<ExportableSensor> mySensors;
    private IEnumerable<ExportableSensor> _sensors;
    private bool exportRaw;
    private IEnumerable<ExportableSensor> _sensorsRaw;

    internal ViewModel(IModel model, IDialogService dialogService, IEnumerable<ISensor> initialSelection)
    {
      // Captured here so export results can later be reported back on this dispatcher's thread.
      this.mainDispatcher_ = Dispatcher.CurrentDispatcher;

      // The output folder defaults to the user's Personal folder.
      this.OutputFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
      this.ExportCommand = new RelayCommand(param => this.Export());
      this.CancelCommand = new RelayCommand(param => this.Cancel());
      this.BrowseForOutputFolderCommand = new RelayCommand(param => this.BrowseForOutputFolder());

      // Selection is matched by sensor Id, so a preselected ISensor marks the calibrated entry
      // that has the same Id.
      this.Sensors = model.QueryExportableSensors(exportRawData: false).OrderBy(sensor => sensor.DaqId)
                          .Select(sensor => new ExportableSensor(sensor)
                                            {
                                              IsSelected = initialSelection.Any(selectedSensor => selectedSensor.Id == sensor.Id)
                                            })
                          .ToList();
      this.mySensors = this.Sensors;
      this.SensorsRaw = model.QuerySensors().Select(sensor => new ExportableSensor(sensor)).ToList();
      
      this.model_ = model;
      this.dialogService_ = dialogService;
    }

    public bool? DialogResult { get; private set; }
    #region public output folder path
    public string OutputFolderPath { get; set; }
    #endregion
    #region public export raw
    public bool ExportRaw
    {
      get 
      { 
        return exportRaw; 
      }
      set
      {
        // ExportRawDisabled is true while calibrated data is shown and false while raw data is
        // shown.
        if (value == false)
        {
          this.Sensors = mySensors;
          ExportRawDisabled = true;
        }
        else
        {
          this.Sensors = SensorsRaw;
          ExportRawDisabled = false;
        }

        exportRaw = value;
        this.NotifyPropertyChanged("ExportRawDisabled");
        this.NotifyPropertyChanged("Sensors");
      }
    }
    #endregion
    #region public export raw
    private bool exportRawDisabled = true;
    public bool ExportRawDisabled
    {
      get
      {
        return exportRawDisabled;
      }
      set
      {
        exportRawDisabled = value;
        this.NotifyPropertyChanged("ExportRawDisabled");
      }
    }
    #endregion
    #region public sensors
    /// <summary>
    /// removes analogue optode
    /// </summary>
    public IEnumerable<ExportableSensor> Sensors
    {
      get
      {
        return _sensors;
      }
      private set
      {
        // Where is lazy, but it runs over lists built in the constructor, so each enumeration
        // yields the same ExportableSensor objects and their IsSelected flags survive. Distinct
        // uses reference equality here, since ExportableSensor defines no equality of its own.
        _sensors = value.Where(sensor => !sensor.Name.ToLower().Contains("aaopt")).Distinct();
        this.NotifyPropertyChanged("Sensors");
      }
    }

    public IEnumerable<ExportableSensor> SensorsRaw
    {
      get
      {
        return _sensorsRaw;
      }
      private set
      {
        _sensorsRaw = value.Where(sensor => !sensor.Name.ToLower().Contains("aaopt")).Distinct();
      }
    }
    #endregion
    #region export command
    public ICommand ExportCommand { get; private set; }
    #endregion
    #region Cancel command
    public ICommand CancelCommand { get; private set; }
    #endregion
    #region Browse for output folder command
        public ICommand BrowseForOutputFolderCommand { get; private set; }
        #endregion

    #region implements INotifyPropertyChanged
    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
    {
      var handler = this.PropertyChanged;
      if (handler != null)
      {
        handler(this, new PropertyChangedEventArgs(propertyName));
      }
    }
    #endregion
    #region Event Handlers
    private void Export()
    {
      // In raw mode every raw sensor is marked selected, so all of them are exported. The
      // no-sensors message appears only when the raw list is empty.
      if (exportRaw)
      {
        foreach (ExportableSensor sensor in SensorsRaw)
        {
          sensor.IsSelected = true;
        }
        this.Sensors = SensorsRaw;

        if (this.Sensors.Any(sensor => sensor.IsSelected))
        {
          // Gather the selected sensors
          var selectedSensors = this.Sensors.Where(sensor => sensor.IsSelected)
                                            .Select(sensor => sensor.Model)
                                            .ToList();

          // Show the progress dialog
          string outputFolderPath = this.OutputFolderPath;
          this.dialogService_.ReporterExportProgress(data =>
          {
            var result = this.model_.ExportRaw(outputFolderPath, selectedSensors,
                                                data.IsCancelledFlag, data.ProgressReporter);
            // BeginInvoke posts the completion or failure report to the captured dispatcher
            // instead of running it in the callback's context.
            mainDispatcher_.BeginInvoke((Action)(() =>
            {
              if (result.IsSuccess)
              {
                this.dialogService_.ReportCompleted();
              }
              else
              {
                this.dialogService_.ReportFailed();
              }
            }));
          });
        }
        else
        {
          this.dialogService_.ReportNoSensorsSelected();
        }
      }
      else
      {
        if (this.Sensors.Any(sensor => sensor.IsSelected))
        {
        // Gather the selected sensors
        var selectedSensors = this.Sensors.Where(sensor => sensor.IsSelected)
                                          .Select(sensor => sensor.Model)
                                          .ToList();

        // Show the progress dialog
        string outputFolderPath = this.OutputFolderPath;
        // This branch mirrors the raw one, but it keeps the user's own selection and calls the
        // model's Export.
        this.dialogService_.ReporterExportProgress(data =>
        {
          var result = this.model_.Export(outputFolderPath, selectedSensors,
                                               data.IsCancelledFlag, data.ProgressReporter);
          mainDispatcher_.BeginInvoke((Action)(() =>
          {
            if (result.IsSuccess)
            {
              this.dialogService_.ReportCompleted();
            }
            else
            {
              this.dialogService_.ReportFailed();
            }
          }));
        });
        }
        else
        {
          this.dialogService_.ReportNoSensorsSelected();
        }
      }
    }

    private void Cancel()
    {
      // Close the window
      // HACK: relies on RadWindow to implement this
      this.DialogResult = false;
      this.NotifyPropertyChanged("DialogResult");
    }

    private void BrowseForOutputFolder()
    {
      string path = this.dialogService_.PromptForOutputFolderPath();
      // A null path leaves the current folder unchanged; otherwise the new path is announced so
      // the bound view refreshes.
      if (path != null)
      {
        this.OutputFolderPath = path;
        this.NotifyPropertyChanged("OutputFolderPath");
      }
    }
    #endregion

    private readonly Dispatcher mainDispatcher_;
    private IModel model_;
    private readonly IDialogService dialogService_;
  }
}
