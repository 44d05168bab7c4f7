/*
 * Defines commands whose execution can be awaited, with an optional strongly typed parameter.
 */
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;

namespace Selviria.IoM.UIFramework.Commands;

public interface IOverlayCommand : IRelayCommand
{
    Task ExecuteAsync(object parameter);
}

public interface IOverlayCommand<T> : IOverlayCommand
{
    Task ExecuteAsync(T parameter);
}
