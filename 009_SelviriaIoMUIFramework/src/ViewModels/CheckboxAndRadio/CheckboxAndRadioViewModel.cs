/*
 * Holds the state of one checkbox or radio item for binding: a fixed title, divider, orientation
 * and optional leading and trailing images set at construction, plus a settable margin, commands
 * and parameters. Selection and enabled state notify bound views through SetProperty, which raises
 * a change event only when the new value differs. Equality and hashing cover every property, so
 * two items match only when their text, flags, images, commands and parameters all agree.
 */
using System;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework.ViewModels.CheckboxAndRadio
{
    public class CheckboxAndRadioViewModel : ObservableObject, IEquatable<CheckboxAndRadioViewModel>, ICheckboxAndRadioViewModel
    {
        public string Title { get; }
        public bool HasDivider { get; }

        /// <summary>
        /// Starts unselected; assign through IsSelected rather than this field so bound views
        /// receive the change notification.
        /// </summary>
        private bool isSelected = false;
        public bool IsSelected
        {
            get => isSelected;
            set => SetProperty(ref isSelected, value);
        }

        /// <summary>
        /// Plain auto-property: changing it raises no change notification, unlike IsSelected and
        /// IsEnabled.
        /// </summary>
        public bool HasInnerMargin { get; set; } = true;

        private bool isEnabled = true;
        public bool IsEnabled
        {
            get => isEnabled;
            set => SetProperty(ref isEnabled, value);
        }

        public CheckboxOrRadioOrientation Orientation { get; }

        public ImageSource LeadingImageSource { get; }

        public ICommand LeadingImageCommand { get; set; }

        public object LeadingImageCommandParameter { get; set; }

        public ImageSource TrailingImageSource { get; }

        public ICommand TrailingImageCommand { get; set; }

        public object TrailingImageCommandParameter { get; set; }

        public ICommand ToggledCommand { get; set; }

        public object ToggledCommandParameter { get; set; }

        /// <summary>
        /// Protected, so only derived types can create instances; when omitted, Orientation
        /// defaults to LEADING, the divider is off and both images are null.
        /// </summary>
        protected CheckboxAndRadioViewModel(
            string title,
            bool hasDivider = false,
            CheckboxOrRadioOrientation orientation = CheckboxOrRadioOrientation.LEADING,
            ImageSource trailingImageSource = null,
            ImageSource leadingImageSource = null)
        {
            Title = title;
            HasDivider = hasDivider;
            Orientation = orientation;
            TrailingImageSource = trailingImageSource;
            LeadingImageSource = leadingImageSource;
        }

        public bool Equals(CheckboxAndRadioViewModel other)
        {
            // A null argument never matches, and the same reference always matches, before any
            // property is compared.
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return IsSelected == other.IsSelected &&
                   HasInnerMargin == other.HasInnerMargin &&
                   Title == other.Title &&
                   HasDivider == other.HasDivider &&
                   Orientation == other.Orientation &&
                   Equals(LeadingImageSource, other.LeadingImageSource) &&
                   Equals(LeadingImageCommand, other.LeadingImageCommand) &&
                   Equals(LeadingImageCommandParameter, other.LeadingImageCommandParameter) &&
                   Equals(TrailingImageSource, other.TrailingImageSource) &&
                   Equals(TrailingImageCommand, other.TrailingImageCommand) &&
                   Equals(TrailingImageCommandParameter, other.TrailingImageCommandParameter) &&
                   Equals(ToggledCommand, other.ToggledCommand) &&
                   Equals(ToggledCommandParameter, other.ToggledCommandParameter) &&
                   Equals(IsEnabled, other.IsEnabled);
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact runtime types must match, so an instance of one derived type never equals
            // an instance of another, even with identical properties, and a.Equals(b) stays the
            // same as b.Equals(a).
            if (obj.GetType() != this.GetType()) return false;
            return Equals((CheckboxAndRadioViewModel)obj);
        }

        public override int GetHashCode()
        {
            var hash = new HashCode();
            hash.Add(IsSelected);
            hash.Add(HasInnerMargin);
            hash.Add(Title);
            hash.Add(HasDivider);
            hash.Add(IsEnabled);
            // Casting to int hashes the enum by its numeric value, which agrees with the ==
            // comparison of Orientation in Equals.
            hash.Add((int)Orientation);
            hash.Add(LeadingImageSource);
            hash.Add(LeadingImageCommand);
            hash.Add(LeadingImageCommandParameter);
            hash.Add(TrailingImageSource);
            hash.Add(TrailingImageCommand);
            hash.Add(TrailingImageCommandParameter);
            hash.Add(ToggledCommand);
            hash.Add(ToggledCommandParameter);
            return hash.ToHashCode();
        }
    }
}
