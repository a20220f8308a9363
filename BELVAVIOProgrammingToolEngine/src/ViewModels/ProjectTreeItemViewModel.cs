/*
 * Holds the bindable state of one project tree node: a name, a fixed item type, a selection flag
 * and its child nodes. Each settable data property raises PropertyChanged on every assignment. The
 * four commands are plain settable slots with no notification, so a command assigned after the
 * view has bound to it is not reported.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

namespace SequenceTool.ViewModels
{
    /// <summary>
    /// An item of the project tree (the project, its configuration, a sequence) with what can be
    /// done to it; a command the item doesn't offer is null.
    /// </summary>
    public class ProjectTreeItemViewModel : INotifyPropertyChanged
    {
        private string name;
        private bool isSelected;
        /// <summary>
        /// Starts as an empty sequence, so Children is null only if someone sets it to null.
        /// </summary>
        private IEnumerable<ProjectTreeItemViewModel> children = Enumerable.Empty<ProjectTreeItemViewModel>();

        public ProjectTreeItemViewModel(string name, ProjectItemType itemType)
        {
            this.name = name;
            ItemType = itemType;
        }

        /// <summary>
        /// The setter notifies even when the name is unchanged; an override replaces this getter
        /// and setter, notification included.
        /// </summary>
        public virtual string Name
        {
            get { return name; }
            set
            {
                name = value;
                OnPropertyChanged("Name");
            }
        }

        public ProjectItemType ItemType { get; private set; }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Setting replaces the whole sequence and notifies once; changes made inside a sequence
        /// after it was assigned are not reported by this class.
        /// </summary>
        public IEnumerable<ProjectTreeItemViewModel> Children
        {
            get { return children; }
            set
            {
                children = value;
                OnPropertyChanged("Children");
            }
        }

        public ICommand OpenCommand { get; set; }

        public ICommand AddCommand { get; set; }

        public ICommand EditCommand { get; set; }

        public ICommand RemoveCommand { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Protected so that subclasses can raise changes for their own properties.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
