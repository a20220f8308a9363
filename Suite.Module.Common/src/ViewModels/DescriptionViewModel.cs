/*
 * Backs a modal dialog for editing the text description of an item, reporting the outcome through
 * DialogResult. The parameterless constructor starts with no description. The other one loads an
 * existing description for a comment type and id, then strips the type-specific generated prefix
 * so only the user's text is shown for editing. Confirm sets DialogResult to true and Close sets
 * it to false; the view is expected to react to that property change.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Suite.Infrastructure.Enums;
using Suite.Infrastructure.ViewModels;
using Suite.Utilities.ViewModel;
using Suite.Module.Common.Models;

namespace Suite.Module.Common.ViewModels
{
    public class DescriptionViewModel : ViewModelBase
    {
        private bool? _dialogResult;
        private string _descriptionText;

        public DescriptionViewModel()
        {
            ConfirmDescription = new RelayCommand(param => Confirm());
            CloseWindowCommand = new RelayCommand(param => Close());
            
            DescriptionText = "Enter description:";
        }

        public DescriptionViewModel(CommentType type, long descriptionId)
        {
            // The model is created directly rather than injected and is used only to fetch the
            // existing text.
            IDescriptionModel model = new DescriptionModel();

            ConfirmDescription = new RelayCommand(param => Confirm());
            CloseWindowCommand = new RelayCommand(param => Close());
            
            DescriptionText = "Enter description:";
            Description = model.GetDescriptionIfExists(type, descriptionId);
            // Must run after Description is loaded, because the Calibration case inspects that
            // text to choose its pattern.
            RemovePrefixFromDecription(type);
        }

        /// <summary>
        /// Each pattern is anchored with ^, so only a leading prefix is removed. For example,
        /// "Profile 2.10 - Baseline run" becomes "Baseline run", while "Note: Profile 2.10 - x" is
        /// left as it is.
        /// </summary>
        private void RemovePrefixFromDecription(CommentType type)
        {
            string searchPattern = "";
            
            // Comment types without a case here get no type-specific prefix pattern.
            switch (type)
            {
                case CommentType.ProfilingAnalysis:
                    searchPattern = "^Analysis \\d+ - ";
                    break;
                    
                case CommentType.Profile:
                    searchPattern = "^Profile \\d+\\.\\d+ - ";
                    break;

                case CommentType.ProfileExperiment:
                    searchPattern = "^Profile experiment \\d+ - ";
                    break;
                    
                case CommentType.LoggerExperiment:
                    searchPattern = "^Logger \\d+ - ";
                    break;

                case CommentType.Calibration:
                    // The whole-word test looks anywhere in the text, so "Slope 3 - Recalculation
                    // check" is matched against the Recalculation pattern and keeps its prefix.
                    if (Description != null && Regex.IsMatch(Description, @"\bRecalculation\b"))
                    {
                        // Any number of digits may stand before the dot, as in "Recalculation 12.5 - ".
                        searchPattern = "^Recalculation \\d+\\.\\d+ - ";
                    }
                    else
                    {
                        searchPattern = "^Slope \\d+ - ";
                    }
                    break;
            }

            // A null or empty description is left untouched, so the Regex is never run on it.
            if (!String.IsNullOrEmpty(Description))
            {
                string replacementText = "";
                Regex rgx = new Regex(searchPattern);
                string result = rgx.Replace(Description, replacementText);

                Description = result;
            }

            return;
        }

        public bool? DialogResult
        {
            get => _dialogResult;
            private set
            {
                _dialogResult = value;
                OnPropertyChanged(() => DialogResult);
            }
        }

        public string DescriptionText
        {
            get => _descriptionText;
            set
            {
                _descriptionText = value;
                OnPropertyChanged(() => DescriptionText);
            }
        }
        public ICommand ConfirmDescription { get; private set; }

        public ICommand CloseWindowCommand { get; private set; }

        public string Description { get; set; }

        private void Confirm()
        {
            DialogResult = true;
        }

        private void Close()
        {
            DialogResult = false;
        }
    }
}
