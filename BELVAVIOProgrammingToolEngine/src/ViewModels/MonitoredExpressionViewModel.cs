/*
 * Wraps one watched expression for binding. The constructor registers the text with the shared
 * model and turns the returned monitor's status and value events into property changes. Editing
 * the text re-registers it through that same model.
 */
using System.ComponentModel;
using MivetixNET;
using SequenceTool.Models;

namespace SequenceTool.ViewModels
{
    /// <summary>
    /// An expression watched on the target: its text, which can be changed, its status and its
    /// last value.
    /// </summary>
    public class MonitoredExpressionViewModel : INotifyPropertyChanged
    {
        private readonly IMonitoredExpressionsModel model;
        private string expression;

        public MonitoredExpressionViewModel(IMonitoredExpressionsModel model, string expression)
        {
            this.model = model;
            this.expression = expression;
            // Monitor is called only here, and Model keeps that object for the wrapper's life;
            // later edits pass this same object to UpdateMonitored rather than creating a new one.
            Model = model.Monitor(expression);
            // The handlers only re-raise names, and Status and Value read Model each time, so
            // nothing is cached here.
            Model.StatusChanged += (sender, e) => OnPropertyChanged("Status");
            Model.ValueChanged += (sender, e) => OnPropertyChanged("Value");
        }

        public IMonitoredExpression Model { get; private set; }

        public string Expression
        {
            get { return expression; }
            set
            {
                // Every assignment calls UpdateMonitored and notifies, even for empty or unchanged
                // text.
                expression = value;
                model.UpdateMonitored(Model, value);
                OnPropertyChanged("Expression");
            }
        }

        public MonitoredExpressionStatus Status
        {
            get { return Model.Status; }
        }

        public string Value
        {
            // A null value shows as an empty string and is never passed to ValueToString.
            get { return Model.Value != null ? TypeSystem.ValueToString(Model.Value) : string.Empty; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
