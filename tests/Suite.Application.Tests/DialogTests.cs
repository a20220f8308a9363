using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using HarmonyLib;
using Suite.Application.ViewModels;
using Telerik.Windows.Controls;
using Xunit;

namespace Suite.Application.Tests
{
    /// <summary>
    /// The launcher's dialogs, through their view models as their views bind them.
    /// </summary>
    public class DialogTests
    {
        private static readonly List<object> Alerts = new List<object>();

        static DialogTests()
        {
            // An alert is a message box, which no test run can answer: it is kept here instead.
            new Harmony(typeof(DialogTests).FullName).Patch(typeof(DialogParameters).Assembly.GetType("Telerik.Windows.Controls.RadWindow").GetMethod("Alert", new[] { typeof(object) }),
                prefix: new HarmonyMethod(typeof(DialogTests), nameof(Alert)));
        }

        private static bool Alert(object content)
        {
            Alerts.Add(content);
            return false;
        }

        [Fact]
        public void PristineDialogsOkButton_ClosesTheDialog()
        {
            var viewModel = new PristineSuiteDialogViewModel();
            var closed = 0;
            viewModel.CloseWindow += (sender, e) => closed++;

            // A binding reads the command through the property's descriptor, as the button's does.
            var command = (ICommand)TypeDescriptor.GetProperties(viewModel)["OkCommand"].GetValue(viewModel);
            command.Execute(null);

            Assert.Equal(1, closed);
        }

        [Fact]
        public void SplitDialogsOkOnAnEmptyFolderPath_AsksForAValidOne()
        {
            var viewModel = new DatabaseSplitInfoViewModel { PathToSaveFolder = "" };
            var split = 0;
            viewModel.OnOk += (sender, e) => split++;

            viewModel.OkCommand.Execute(null);

            Assert.Equal(0, split);
            Assert.StartsWith("The folder path not valid.", (string)Assert.Single(Alerts));
        }
    }
}
