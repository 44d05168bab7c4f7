using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Essentials.Interfaces;

namespace Selviria.IoM.UIFramework.BLE.ConnectionEstablishment
{
    /// <summary>
    /// Holds the same StepViewModel instances across updates so the list view keeps one cell per
    /// step instead of rebuilding cells.
    /// </summary>
    internal sealed class StepViewModelCollection : ObservableCollection<StepViewModel>
    {
        private readonly IMainThread mainThread;
        public StepViewModelCollection(IMainThread mainThread) : this(Array.Empty<StepViewModel>(), mainThread) { }

        public StepViewModelCollection(IEnumerable<StepViewModel> collection, IMainThread mainThread) : base(collection)
        {
            this.mainThread = mainThread;
        }

        /// <summary>
        /// Updates this instance internal items to be sure to match the given collection items (and in the same order)
        /// while keeping the same items instances.
        /// </summary>
        /// <remarks>
        /// Mandatory to update step's view model collection this way so Xamarin.Forms doesn't keep cell views
        /// that would look like being the wrong steps, while being the actually right steps.
        /// </remarks>
        public void Update(IEnumerable<StepViewModel> viewModels)
        {
            // Collection changes must run on the UI thread; the enumerable is read inside the
            // callback, so it is enumerated on the main thread and only when that callback runs.
            mainThread.BeginInvokeOnMainThread(() =>
            {
                StepViewModel[] items = viewModels.ToArray();

                // Removing first means the following indexes count only surviving items. For
                // example, going from [A,B,C] to [C,A] removes B first, then moves C from index 1
                // to index 0.
                RemoveItems(items);
                InsertOrMoveItems(items);
            });
        }

        /// <summary>
        /// Removes any item no more in the given <paramref name="viewModels"/> collection.
        /// </summary>
        private void RemoveItems(IReadOnlyCollection<StepViewModel> viewModels)
        {
            // Remove from the current collection all the items that are not present in the new collection
            foreach (var item in this.Where(item => !viewModels.Contains(item)).ToList())
            {
                // Snapshotting with ToList above lets items be removed without changing the
                // collection that is being enumerated.
                Remove(item);
            }
        }

        /// <summary>
        /// Insert any item new to this collection and move any existing but at the wrong position.
        /// </summary>
        private void InsertOrMoveItems(IReadOnlyCollection<StepViewModel> viewModels)
        {
            for (int newIndex = 0; newIndex < viewModels.Count; newIndex++)
            {
                StepViewModel item = viewModels.ElementAt(newIndex);
                // Identity lookup: a new StepViewModel that equals nothing already in the list is
                // inserted, not matched.
                int currentIndex = IndexOf(item);

                // The item already existed in the current collection
                if (currentIndex >= 0 && currentIndex != newIndex)
                {
                    // Positions before newIndex already hold their final items, so the move only
                    // reorders items that come later.
                    MoveItem(currentIndex, newIndex);
                }
                else if (currentIndex < 0)
                {
                    InsertItem(newIndex, item);
                }
            }
        }
    }
}
