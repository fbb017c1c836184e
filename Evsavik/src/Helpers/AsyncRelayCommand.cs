using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Evsavik.Helpers
{
    /// <summary>
    /// Command whose handler is awaited when the command runs.
    /// </summary>
    public class AsyncRelayCommand : ICommand
    {
        private readonly Func<Task> _execute;

        public event EventHandler CanExecuteChanged;

        public AsyncRelayCommand(Func<Task> execute)
        {
            _execute = execute;
        }

        public AsyncRelayCommand(Action execute)
        {
            _execute = () =>
            {
                execute();
                return Task.CompletedTask;
            };
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public async void Execute(object parameter)
        {
            await _execute();
        }

        /// <summary>
        /// Runs the handler for a caller that waits for it to finish.
        /// </summary>
        public Task ExecuteAsync()
        {
            return _execute();
        }
    }
}
