/*
 * A bulletin item holds fixed text and a sign or icon, plus a replaceable list of nested child
 * bulletins.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework.ViewModels
{
    public sealed class BulletinViewModel
    {
        public const string DEFAULT_SIGN = "•";

        public string Text { get; }

        public ImageSource Icon { get; }

        public string Sign { get; } = DEFAULT_SIGN;

        /// <summary>
        /// Starts as an empty list, so children can be added without creating one first.
        /// </summary>
        public IList<BulletinViewModel> BulletinViewModels { get; set; } = new List<BulletinViewModel>();

        public BulletinViewModel(string text)
        {
            this.Text = text;
        }

        /// <summary>
        /// Icon stays null with this overload.
        /// </summary>
        public BulletinViewModel(string text, string sign) : this(text)
        {
            this.Sign = sign;
        }

        /// <summary>
        /// Sign keeps the default bullet here because the property initializer runs before this
        /// body.
        /// </summary>
        public BulletinViewModel(string text, ImageSource icon) : this(text)
        {
            this.Icon = icon;
        }
    }
}
