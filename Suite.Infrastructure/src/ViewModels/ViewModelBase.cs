/*
 * Lets view models raise PropertyChanged, naming the changed property by string, by prebuilt args,
 * or by a lambda such as () => Name whose member name is read from the expression tree. The string
 * and lambda forms both end in the args overload, which a derived class can override to see every
 * notification.
 */
using System.ComponentModel;
using System.Linq.Expressions;
using log4net;

namespace Suite.Infrastructure.ViewModels
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            // Copied to a local so that a handler unsubscribing between the null check and the
            // call cannot cause a null invocation.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        protected void OnPropertyChanged<TProperty>(Expression<System.Func<TProperty>> projection)
        {
            var memberExpression = projection.Body as MemberExpression;
            // A body that is not a plain member access, for example () => Count + 1, is logged and
            // no event is raised.
            if (memberExpression == null)
            {
                Log.Error("OnPropertyChanged body was null.");
                return;
            }
            var propertyName = memberExpression.Member.Name;
            PropertyChangedEventArgs args = new PropertyChangedEventArgs(propertyName);
            OnPropertyChanged(args);
        }
    }
}
