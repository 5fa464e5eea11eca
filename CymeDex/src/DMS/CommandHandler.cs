using System;
using System.Windows.Input;

namespace CymeDex.DMS
{
    /// <summary>
    /// A command running an action; without a canExecute predicate it can always execute.
    /// </summary>
    public class CommandHandler : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;

        public CommandHandler(Action<object> execute, Predicate<object> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => _canExecute == null || _canExecute(parameter);

        public void Execute(object parameter) => _execute(parameter);
    }
}
