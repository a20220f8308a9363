using System;
using System.ComponentModel;
using System.Windows.Input;
using Suite.Application.ViewModels;
using Xunit;

namespace Suite.Application.Tests
{
    /// <summary>
    /// The launcher's dialogs, through their view models as their views bind them.
    /// </summary>
    public class DialogTests
    {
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
    }
}
