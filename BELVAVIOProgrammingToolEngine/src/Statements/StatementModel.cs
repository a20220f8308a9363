using System;
using MivetixNET;
using SequenceTool.Models;
using SequenceTool.Models.Persistence;

namespace SequenceTool.Statements
{
    /// <summary>
    /// The data of one statement of a sequence and the script statement built from it. Statement
    /// is null while the statement can't be built (see IsValid); StepId is the number the last
    /// built script gave it, which the target reports while running it.
    /// </summary>
    public abstract class StatementModel
    {
        private IStatement statement;

        protected StatementModel(IProjectModel projectModel)
        {
            ProjectModel = projectModel;
            IsValid = true;
        }

        public IProjectModel ProjectModel { get; private set; }

        public IStatement Statement
        {
            get { return statement; }
            protected set
            {
                statement = value;
                NotifyChanged();
            }
        }

        public bool IsValid { get; protected set; }

        /// <summary>
        /// Whether the statement lies on its sequence's path from the first statement, as the last
        /// check found.
        /// </summary>
        public bool IsConnected { get; private set; }

        public int StepId
        {
            get { return statement != null ? statement.GetImplData().StepId : -1; }
        }

        public event EventHandler Changed;

        public abstract void LoadState(ISection section);

        public abstract void SaveState(ISection section);

        public void CheckStatement(bool isConnected)
        {
            IsConnected = isConnected;
            DoCheckStatement(isConnected);
        }

        protected abstract void DoCheckStatement(bool isConnected);

        protected void NotifyChanged()
        {
            if (Changed != null)
                Changed(this, EventArgs.Empty);
        }

        protected static bool IsValidIdentifier(string name)
        {
            return Builder.IsValidIdentifier(name);
        }

        protected static bool IsValidExpression(string expression)
        {
            return TypeSystem.IsValidExpressionString(expression);
        }
    }
}
