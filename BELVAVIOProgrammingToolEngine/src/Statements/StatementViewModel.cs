using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using MivetixNET;
using SequenceTool.ViewModels;

namespace SequenceTool.Statements
{
    /// <summary>
    /// What the editor shows of a statement: its kind (Name, FriendlyName, Icon), a summary, its
    /// editable properties and its pins. A statement with branches maps each branch pin to the
    /// branch of its model; the DONE pin leads to the next statement. It is the context the
    /// property editor shows. The icon is held as an object, so that the models that hold
    /// statements load where WPF is absent.
    /// </summary>
    public abstract class StatementViewModel : INotifyPropertyChanged, IPropertyContextViewModel
    {
        private readonly object icon;
        private bool isSelected;

        protected StatementViewModel(StatementModel model, string name, string friendlyName, ImageSource icon)
        {
            Name = name;
            FriendlyName = friendlyName;
            this.icon = icon;
            model.Changed += (sender, e) => OnModelChanged();
        }

        public string Name { get; private set; }

        public string FriendlyName { get; private set; }

        public ImageSource Icon
        {
            get { return (ImageSource)icon; }
        }

        public virtual string InstanceName
        {
            get { return FriendlyName; }
        }

        public virtual string QualifiedInstanceName
        {
            get { return InstanceName; }
        }

        public virtual string Summary
        {
            get { return string.Empty; }
        }

        public virtual string Description
        {
            get { return string.Empty; }
        }

        public virtual IEnumerable<IProperty> Properties
        {
            get { return Enumerable.Empty<IProperty>(); }
        }

        public abstract Pin[] Pins { get; protected set; }

        public abstract OutPin Done { get; protected set; }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The model's branch that a connection from the pin leads into, or null for DONE.
        /// </summary>
        public abstract IStatementBranch GetBranchByOutPin(OutPin pin);

        protected virtual void OnModelChanged()
        {
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
