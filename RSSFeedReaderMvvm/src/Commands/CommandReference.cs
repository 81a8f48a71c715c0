using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace RSSFeedReader.Commands {
    /// <summary>
    /// The class that will create a CommandBinding DependencyProperty which will eventually bind to our ViewModel’s ICommand.
    /// </summary>
    public class CommandReference : Freezable, ICommand{
        /// <summary>
        /// The DependencyProperty used in the XAML that will bind our control’s action to our ViewModel ICommand.
        /// </summary>
        public static readonly DependencyProperty CommandProperty = 
            DependencyProperty.Register("Command", typeof(ICommand), typeof(CommandReference), 
                new PropertyMetadata(new PropertyChangedCallback(OnCommandChanged)));

        /// <summary>
        /// Gets or sets the Command DependencyProperty.
        /// </summary>
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        /// <summary>
        /// Implements method in ICommand.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            if (Command != null)
                return Command.CanExecute(parameter);
            return false;
        }

        /// <summary>
        /// Implements method in ICommand.
        /// </summary>
        public void Execute(object parameter)
        {
            Command.Execute(parameter);
        }

        /// <summary>
        /// Implements method in ICommand.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CommandReference commandReference = d as CommandReference;
            ICommand oldCommand = e.OldValue as ICommand;
            ICommand newCommand = e.NewValue as ICommand;

            if (oldCommand != null)
            {
                oldCommand.CanExecuteChanged -= commandReference.OnCommandCanExecuteChanged;
            }

            if (newCommand != null)
            {
                newCommand.CanExecuteChanged += commandReference.OnCommandCanExecuteChanged;
            }
        }

        /// <summary>
        /// Passes the command's CanExecuteChanged on to whoever subscribes to this object now.
        /// </summary>
        private void OnCommandCanExecuteChanged(object sender, EventArgs e)
        {
            EventHandler handler = CanExecuteChanged;
            if (handler != null)
                handler(this, e);
        }

        protected override Freezable CreateInstanceCore()
        {
            return new CommandReference();
        }
        
        /// <summary>
        /// Creates a new instance of the CommandReference.
        /// </summary>
        public CommandReference(){
        }
    }
}
