using Suite.Application.Service;
using Suite.Application.ViewModels;
using Suite.Application.Views;
using Suite.Foundation;
using Suite.Infrastructure;
using Suite.Infrastructure.Enums;
using Suite.Utilities;
using Suite.Utilities.Progressdialog;
using log4net;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Threading;

namespace Suite.Application.Models
{
    public class DatabaseSplitter
    {
        //NB! Initialize logger
        static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private long _experimentNumber = 1;

        private readonly Dispatcher _dispatcher;
        private readonly ApplicationService _service;
        
        private IList<SplitterExperiment> _experiments;
        private IList<SplitterMasterExperiment> _masterExperiments;

        private long _masterExperimentNumber = 0;
        private readonly Stopwatch _stopwatch;

        public DatabaseSplitter()
        {
            _service = new ApplicationService();
            _stopwatch = new Stopwatch();
            _dispatcher = Dispatcher.CurrentDispatcher;
        }

        public bool IsOldDatabasePresent()
        {
            return File.Exists(ApplicationConstants.OldDatabasePath);
        }

        public void Split()
        {
            //NB! Needed, so the database file can be replaced, since SQLite is not releasing the file in time.
            GC.Collect();
            GC.WaitForPendingFinalizers();


            //Backup the database
            var originalFileCheckSum = CalculateFileCheckSum(ApplicationConstants.OldDatabasePath);
            var backupPath = ApplicationConstants.BackupFilePath;

            File.Copy(ApplicationConstants.OldDatabasePath, backupPath, true);

            if (File.Exists(backupPath))
            {
                var backupFileCheckSum = CalculateFileCheckSum(backupPath);

                if (!originalFileCheckSum.SequenceEqual(backupFileCheckSum))
                {
                    SafeDialog.Alert(
                        "Something went wrong during the database backup.\nDatabase split is aborted.");
                    return;
                }
            }
            else
            {
                SafeDialog.Alert("The backup file could not be created.\nDatabase split is aborted.");
                return;
            }

            //Backup succeeded -> continue with the split
            _experiments = _service.LoadAllExperimentsFromOldDb();
            _masterExperiments = _service.LoadAllMasterExperimentsFromOldDb();

            DatabaseSplitInfoView databaseSplitWindow = (DatabaseSplitInfoView)DependencyResolver.Instance.Get<DatabaseSplitInfoView>(DependencyResolver.Instance.AppContext);
            DatabaseSplitInfoViewModel viewModel = (DatabaseSplitInfoViewModel)databaseSplitWindow.DataContext;

            databaseSplitWindow.Owner = SafeDialog.PickOwner();
            databaseSplitWindow.Closed += (c, d) =>
            {
                if (viewModel.CloseApplication)
                    Environment.Exit(0);
            };
            

            viewModel.OnCloseWindow += (c, d) =>
            {
                databaseSplitWindow.Close();
                Environment.Exit(0);
            };
            viewModel.OnOk += (c, d) =>
            {
                ExecuteSplit(viewModel.PathToSaveFolder);
                databaseSplitWindow.Close();
            };

            SafeDialog.EnsureSplashClosed();
            databaseSplitWindow.ShowDialog();
        }

        private void ExecuteSplit(string pathToSaveFolder)
        {
            _stopwatch.Start();

            Suite.Utilities.Progressdialog.ProgressDialog.Execute(null, "Splitting up the database...", bw =>
            {
                try
                {
                    Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;

                    for (int i = 0; i < _masterExperiments.Count; i++)
                    {
                        _masterExperimentNumber++;
                        _experimentNumber = 2;
                        var exps = _experiments.Where(exp => exp.MasterExperimentId == _masterExperiments[i].Id).ToList();

                        for (int j = 0; j < exps.Count; j++)
                        {
                            Suite.Utilities.Progressdialog.ProgressDialog.Report(bw, $"Master experiment {i + 1} of {_masterExperiments.Count}\n\nExperiment {j + 1} of {exps.Count}");
                            var newDbPath = Path.Combine(pathToSaveFolder, _masterExperimentNumber.ToString() + " - " + Helper.RemoveIllegalCharacters(_masterExperiments[i].Name));

                            //Set filename
                            var experimentFileName = GetExperimentFilename(exps[j]);

                            var filepathAndName = Path.Combine(newDbPath, experimentFileName);

                            if (File.Exists(filepathAndName))
                            {
                                string replacementFullName = _experimentNumber.ToString() + " - " +
                                                             Helper.RemoveIllegalCharacters(GetExperimentFilename(exps[j]));
                                newDbPath = Path.Combine(newDbPath, replacementFullName);
                                _experimentNumber++;
                            }
                            else
                            {
                                newDbPath = Path.Combine(newDbPath, experimentFileName);
                            }

                            //If directory not exist, create
                            var directory = Path.GetDirectoryName(newDbPath);
                            if (directory != null && !Directory.Exists(directory))
                            {
                                Directory.CreateDirectory(directory);
                            }

                            //Create db file and add tables
                            File.Copy(ApplicationConstants.DefaultDbV4, newDbPath,
                                      true); //NB! This is database version 4

                            //Store specified experiment in new database
                            using (var dbCon = new SQLiteConnection("Data Source=" + newDbPath + ";Version=3;"))
                            {
                                dbCon.Open();
                                using (var cmd = new SQLiteCommand(dbCon))
                                {
                                    var stream = Assembly.GetAssembly(typeof(DatabaseSplitter)).GetManifestResourceStream("Suite.Application.DBScripts.ExperimentExportScript.txt");

                                    if (stream != null)
                                    {
                                        var text = new StreamReader(stream).ReadToEnd();
                                        var newText = text.Replace("EXPERIMENTID", exps[j].Id.ToString(CultureInfo.InvariantCulture));
                                        newText = newText.Replace("OLDDBPATH", ApplicationConstants.OldDatabasePath);
                                        newText = newText.Replace("NEWDBPATH", newDbPath);
                                        cmd.CommandText = newText;
                                        cmd.ExecuteNonQuery();
                                    }
                                }

                                dbCon.Close();
                            }

                            //NB! Experiment runs on a hardcoded db, so it cannot be assigned a new database path -> 
                            //so, "bake in" calibrations into the rawdata of the experiment damas/tables
                            if (exps[j].ExpType == ExperimentType.Logger.ToString())
                            {
                                ApplyCalibrationsToLoggerData(newDbPath);
                            }
                        }
                    }

                    File.Delete(ApplicationConstants.OldDatabasePath);
                }
                    #region Exception

                catch (Exception ex)
                {
                    Log.Error("An error occured during the split of the database", ex);
                    _dispatcher.BeginInvoke((Action)(() =>
                    {
                        SafeDialog.Alert(
                            "An error occured during the split of the database. Please contact Cyveto support.");
                    }));
                }

                #endregion
            }, ProgressDialogSettings.WithSubLabel);

            Log.Info("Database splitting time(seconds): " + (_stopwatch.ElapsedMilliseconds / 1000));
        }

        private void ApplyCalibrationsToLoggerData(string databasePath)
        {
            using (var dbCon = new SQLiteConnection("Data Source=" + databasePath + ";Version=3;"))
            {
                dbCon.Open();
                using (var trans = dbCon.BeginTransaction())
                {
                    using (var cmd = dbCon.CreateCommand())
                    {
                        cmd.Transaction = trans;
                        cmd.CommandText = "SELECT * FROM LoggerData";
                        var loggerDataReader = cmd.ExecuteReader();

                        while (loggerDataReader.Read())
                        {
                            using (var cmd2 = dbCon.CreateCommand())
                            {
                                cmd2.Transaction = trans;
                                cmd2.CommandText = "SELECT * FROM Calibration WHERE SensorId=@sensorId";
                                cmd2.Parameters.AddWithValue("@sensorId", loggerDataReader["SensorId"]);
                                var calibrationReader = cmd2.ExecuteReader();
                                if (calibrationReader.Read())
                                {
                                    using (var cmd3 = dbCon.CreateCommand())
                                    {
                                        var calibratedValue = GetCalibratedvalue(
                                            Convert.ToDouble(loggerDataReader["SensorSignal"]),
                                            Convert.ToDouble(calibrationReader["Intercept"]),
                                            Convert.ToDouble(calibrationReader["Slope"]));

                                        cmd3.Transaction = trans;
                                        cmd3.CommandText = "UPDATE LoggerData SET CalibrationId=@calibrationId" +
                                                           ",  CalibratedSensorSignal=@calibratedValue" +
                                                           " WHERE Id=@id";
                                        cmd3.Parameters.AddWithValue("@calibrationId", calibrationReader["Id"]);
                                        cmd3.Parameters.AddWithValue("@calibratedValue", calibratedValue);
                                        cmd3.Parameters.AddWithValue("@id", loggerDataReader["Id"]);
                                        cmd3.ExecuteNonQuery();
                                    }
                                }
                            }
                        }

                    }
                    trans.Commit();
                }

                dbCon.Close();
            }
        }

        private double GetCalibratedvalue(double rawValue, double intercept, double slope)
        {
            return (rawValue - intercept) / slope;
        }

        private string GetExperimentFilename(SplitterExperiment experiment)
        {
            var filename = "";

            var name = Helper.RemoveIllegalCharacters(experiment.Name);

            if (experiment.ExpType == ExperimentType.Logger.ToString())
            {
                filename = experiment.ExpType + " - " + name + ".ulog"; //NB: Separator chars = ' - '
            }
            if (experiment.ExpType == ExperimentType.Rate.ToString())
            {
                filename = experiment.ExpType + " - " + name + ".urat"; //NB: Se 'Separator chars' above
            }
            if (experiment.ExpType == ExperimentType.Photo.ToString())
            {
                filename = experiment.ExpType + " - " + name + ".upho";//NB: Se 'Separator chars' above
            }
            if (experiment.ExpType == ExperimentType.Profiling.ToString())
            {
                filename = experiment.ExpType + " - " + name + ".upro";//NB: Se 'Separator chars' above
            }

            return filename;
        }

        private IEnumerable<byte> CalculateFileCheckSum(string fileName)
        {
            // ReSharper disable once SuggestVarOrType_Elsewhere : 'using' statements usually holds a reference to the same instance, so leave as it is.
            using (MD5 md5 = MD5.Create())
            {
                using (FileStream fileStream = File.OpenRead(fileName))
                {
                    return md5.ComputeHash(fileStream);
                }
            }
        }
    }
}
