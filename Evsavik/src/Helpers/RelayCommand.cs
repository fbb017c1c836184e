using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Evsavik.Helpers
{
    /// <summary>
    /// Command that runs the handler it was built with: one without a parameter, one taking the
    /// command parameter, or one returning a Task (awaited, not returned to the caller).
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action _execute;
        private readonly Action<object> _executeWithParameter;
        private readonly Func<Task> _executeAsync;

        public event EventHandler CanExecuteChanged;

        public RelayCommand(Action execute)
        {
            _execute = execute;
        }

        public RelayCommand(Action<object> execute)
        {
            _executeWithParameter = execute;
        }

        public RelayCommand(Func<Task> execute)
        {
            _executeAsync = execute;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public async void Execute(object parameter)
        {
            if (_execute != null)
            {
                _execute();
            }
            else if (_executeWithParameter != null)
            {
                _executeWithParameter(parameter);
            }
            else if (_executeAsync != null)
            {
                await _executeAsync();
            }
        }
    }
}
