using System;
using System.Windows.Input;

/// <summary>
/// A command is a handler that gets called when an Xaml item is fired (ie, a button is pressed)
/// </summary>
public class RelayCommand : ICommand
{
   private readonly Action<Object> execute;
   private readonly Func<Object, Boolean> canExecute;

   public RelayCommand(Action<Object> execute) : this(execute, null)
   {
   }

   public RelayCommand(Action<Object> execute, Func<Object, Boolean> canExecute)
   {
      if (execute == null)
      {
         throw new ArgumentNullException(nameof(execute));
      }

      this.execute = execute;
      // A null predicate means the command can always run.
      this.canExecute = canExecute ?? (parameter => true);
   }

   public Boolean CanExecute(Object parameter)
   {
      return canExecute(parameter);
   }

   public void Execute(Object parameter)
   {
      execute(parameter);
   }

   public event EventHandler CanExecuteChanged
   {
      // Handlers are passed to WPF's CommandManager, which raises RequerySuggested by itself after
      // user input.
      add => CommandManager.RequerySuggested += value;
      remove => CommandManager.RequerySuggested -= value;
   }

   public void RaiseCanExecuteChanged()
   {
      // Asks WPF to re-query every command, not only this one.
      CommandManager.InvalidateRequerySuggested();
   }
}
