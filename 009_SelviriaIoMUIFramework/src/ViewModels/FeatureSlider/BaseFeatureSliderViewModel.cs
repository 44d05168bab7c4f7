/*
 * Base for feature slider view models: Init awaits the subclass's CreateItems, stores the result
 * in Items and raises PropertyChanged for it by hand, because Items has no notifying setter. Items
 * stays null until Init completes.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Selviria.IoM.UIFramework.ViewModels.FeatureSlider
{
    public abstract class BaseFeatureSliderViewModel : ObservableObject, IFeatureSliderViewModel
    {
        public IReadOnlyList<IFeatureSliderItemViewModel> Items { get; private set; }

        public async Task Init(CancellationToken cancellationToken = default)
        {
            // ConfigureAwait(false) lets the assignment and notification below run on a pool
            // thread rather than the caller's context.
            var items = await CreateItems(cancellationToken).ConfigureAwait(false);
            Items = items;
            OnPropertyChanged(nameof(Items));
        }

        protected abstract Task<IReadOnlyList<IFeatureSliderItemViewModel>> CreateItems(
            CancellationToken cancellationToken = default);

        public abstract bool HandleInitFailure(Exception exception);
    }
}
