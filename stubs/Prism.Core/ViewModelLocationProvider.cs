// Stands in for Prism.Mvvm.ViewModelLocationProvider (Prism.Core, not served): finds the view model
// type of a view, registered explicitly or by the naming convention.
using System;
using System.Collections.Concurrent;

namespace Prism.Mvvm
{
    public static class ViewModelLocationProvider
    {
        private static readonly ConcurrentDictionary<Type, Type> ViewModelTypes = new ConcurrentDictionary<Type, Type>();

        public static void Register(Type viewType, Type viewModelType) => ViewModelTypes[viewType] = viewModelType;

        /// <summary>
        /// Without a registration the convention applies: Views.X gives ViewModels.XViewModel (a view
        /// named ...View gives ...ViewModel) in the view's assembly; null when no such type exists.
        /// </summary>
        public static Type GetViewModelType(Type viewType)
        {
            if (ViewModelTypes.TryGetValue(viewType, out var registered))
            {
                return registered;
            }

            var viewName = viewType.FullName.Replace(".Views.", ".ViewModels.");
            var suffix = viewName.EndsWith("View") ? "Model" : "ViewModel";
            return viewType.Assembly.GetType(viewName + suffix);
        }
    }
}
