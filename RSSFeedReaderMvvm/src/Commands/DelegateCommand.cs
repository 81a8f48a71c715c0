/*
 * Wraps an action and an optional predicate as a WPF ICommand. CanExecute asks the predicate,
 * Execute runs the action, and CanExecuteChanged handlers attach to
 * CommandManager.RequerySuggested, so WPF re-queries the command whenever it suggests a requery.
 */
using System;
using System.Windows.Input;

namespace RSSFeedReader.Commands
{
    /// <summary>
    /// A command that calls the given methods.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public DelegateCommand(Action execute)
            : this(execute, null)
        {
        }

        public DelegateCommand(Action execute, Func<bool> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            // A null predicate means the command is always enabled. Both methods ignore the
            // parameter.
            return _canExecute == null || _canExecute();
        }

        public void Execute(object parameter)
        {
            _execute();
        }
    }
}
