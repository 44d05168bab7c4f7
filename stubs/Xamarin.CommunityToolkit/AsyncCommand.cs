// Stands in for Xamarin.CommunityToolkit.ObjectModel AsyncCommand, AsyncCommand<T> and IAsyncCommand (package not served).
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.CommunityToolkit.ObjectModel
{
	public interface IAsyncCommand : ICommand
	{
		void RaiseCanExecuteChanged();
	}

	public abstract class BaseAsyncCommand : ICommand
	{
		readonly Func<object, bool> canExecute;

		protected BaseAsyncCommand(Func<object, bool> canExecute) => this.canExecute = canExecute;

		public event EventHandler CanExecuteChanged;

		public bool CanExecute(object parameter) => canExecute?.Invoke(parameter) ?? true;

		public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);

		// ICommand.Execute cannot return the task: it is awaited here, so a fault surfaces on the caller's context.
		public async void Execute(object parameter) => await Run(parameter);

		protected abstract Task Run(object parameter);
	}

	public class AsyncCommand : BaseAsyncCommand, IAsyncCommand
	{
		readonly Func<Task> execute;

		public AsyncCommand(Func<Task> execute, Func<object, bool> canExecute = null) : base(canExecute) =>
			this.execute = execute ?? throw new ArgumentNullException(nameof(execute));

		protected override Task Run(object parameter) => execute();
	}

	public class AsyncCommand<T> : BaseAsyncCommand
	{
		readonly Func<T, Task> execute;

		public AsyncCommand(Func<T, Task> execute, Func<object, bool> canExecute = null) : base(canExecute) =>
			this.execute = execute ?? throw new ArgumentNullException(nameof(execute));

		/// <summary>
		/// A parameter not of type T runs with default(T) here; the toolkit's command throws
		/// instead.
		/// </summary>
		protected override Task Run(object parameter) => execute(parameter is T value ? value : default);
	}
}
