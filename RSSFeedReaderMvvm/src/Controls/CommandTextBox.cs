using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RSSFeedReader.Controls
{
    /// <summary>
    /// A text box that runs its Command when Enter is pressed.
    /// </summary>
    public class CommandTextBox : TextBox
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(CommandTextBox));

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Key == Key.Enter && Command != null && Command.CanExecute(null))
            {
                GetBindingExpression(TextProperty)?.UpdateSource();
                Command.Execute(null);
                // Handled, so the dialog's default button does not run the command again.
                e.Handled = true;
            }
        }
    }
}
