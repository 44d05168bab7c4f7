using System;
using System.Linq;
using System.Reflection;
using Selviria.IoM.UIFramework.ViewModels;

namespace Selviria.IoM.UIFramework
{
    /// <summary>
    /// This class is intended to generate the ItemCells with a given ViewModel in the
    /// runtime.
    /// The DefaultItemCellGenerator will assume that every cell has a public ctor with
    /// the ItemViewModel as an argument.
    /// </summary>
    public class DefaultItemCellsGenerator : IItemCellsGenerator
    {
        /// <summary>
        ///     Create a ItemCell instance for a given model.
        /// </summary>
        public ItemCell GetCellForViewModel<TViewModel>(TViewModel viewModel) where TViewModel : IItemViewModel
        {
            if (viewModel is null)
            {
                throw new ArgumentNullException(nameof(viewModel));
            }

            // Keeps IItemViewModel itself and any interface deriving from it, so a view model
            // implementing a more specific item interface can match a cell typed on that
            // interface.
            Type[] viewModelInterfaces = viewModel.GetType().GetInterfaces().Where(i => i == typeof(IItemViewModel) || i.GetInterfaces().Contains(typeof(IItemViewModel))).ToArray();

            // With the generic constraint this can only trigger at runtime through reflection or
            // boxing paths that bypass it.
            if (viewModelInterfaces.Any() == false)
            {
                throw new ArgumentException($"DefaultItemCellsGenerator: ViewModel {viewModel.GetType().FullName} does not inherit from type of {nameof(IItemViewModel)}.");
            }


            Type cellType = ResolveCellTypeForInterfaces(viewModelInterfaces);

            if (cellType == null)
            {
                throw new ArgumentException($"DefaultItemCellsGenerator: Assembly does not have a celltype for {nameof(IItemViewModel)}.");
            }


            // Requires a public constructor taking one argument the view model can be passed to;
            // otherwise Activator throws MissingMethodException.
            return (ItemCell)Activator.CreateInstance(cellType, viewModel);
        }

        private static Type ResolveCellTypeForInterfaces(Type[] interfaces)
        {
            foreach (Type i in interfaces)
            {
                Type cellType = ResolveCellTypeForInterface(i);

                // The first interface with a cell wins, so the order GetInterfaces returns decides
                // between candidates.
                if (cellType != null) return cellType;
            }
            return null;
        }
        private static Type ResolveCellTypeForInterface(Type interfaceType)
        {
            // SingleOrDefault throws if two types in the ItemCell namespace have a base type
            // generic over the same interface.
            return Assembly
                .GetAssembly(typeof(ItemCell))
                .GetTypes()
                .SingleOrDefault(p => p.BaseType != null && p.Namespace == typeof(ItemCell).Namespace && p.BaseType.GenericTypeArguments.Contains(interfaceType));
        }
    }
}
