/*
 * A bindable list row that pairs an optional amount and overall percentage with one
 * AppFilterElement. Prism's SetProperty raises change notifications. Each Amount change also runs
 * the UpdateFullValue callback so that an owner can recompute totals. Rows compare equal by
 * element id.
 */
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Prism.Mvvm;
using System;
using System.ComponentModel;

namespace SpreaderToolbox.Models.UI
{
    public class EasyMixListItem : BindableBase
    {
        private double? amount;
        private double? percentageOverall;
        private AppFilterElement appFilterElement;

        public double? Amount 
        { 
            get => amount; 
            set => SetProperty(ref amount, value);
        }

        public double? PercentageOverall 
        { 
            get => percentageOverall; 
            set => SetProperty(ref percentageOverall, value);
        }

        public string Name 
        { 
            // Returns an empty string while no element is assigned.
            get => AppFilterElement?.name ?? ""; 
        }

        public AppFilterElement AppFilterElement 
        { 
            get => appFilterElement; 
            set => SetProperty(ref appFilterElement, value);
        }

        /// <summary>
        /// Set by the owning list. It runs only after a real Amount change, because SetProperty
        /// raises no notification when the value is unchanged.
        /// </summary>
        public Action UpdateFullValue { get; set; }

        protected override void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            // Listeners see the new Amount before the callback runs.
            base.OnPropertyChanged(args);
            if (args.PropertyName.Equals("Amount"))
            {
                UpdateFullValue?.Invoke();
            }
        }

        public override bool Equals(object obj)
        {
            var item = obj as EasyMixListItem;

            if (item == null)
                return false;

            // Two rows for the same element id count as one item.
            return appFilterElement.id.Equals(item.appFilterElement.id);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
