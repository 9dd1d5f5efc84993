// Stand-in for the Composite application library (Microsoft.Practices.Composite), which is not
// served here: the event aggregator the container hands out and DelegateCommand<T>.
using System;
using System.Windows.Input;

namespace Microsoft.Practices.Composite.Events
{
    public interface IEventAggregator
    {
    }

    /// <summary>
    /// The aggregator the host registers; the plug-in's view models publish and subscribe nothing.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
    }
}

namespace Microsoft.Practices.Composite.Presentation.Commands
{
    /// <summary>
    /// An ICommand over its execute and can-execute delegates.
    /// </summary>
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _executeMethod;
        private readonly Func<T, bool> _canExecuteMethod;

        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
        {
            _executeMethod = executeMethod;
            _canExecuteMethod = canExecuteMethod;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return _canExecuteMethod == null || _canExecuteMethod((T)parameter);
        }

        public void Execute(object parameter)
        {
            _executeMethod((T)parameter);
        }

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
