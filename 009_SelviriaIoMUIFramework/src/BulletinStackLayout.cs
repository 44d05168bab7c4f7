/*
 * Stacks BulletinView children vertically with no spacing between them, one for each bulletin view
 * model in Items, each bound to its own item.
 */
using System.Collections.Generic;
using Selviria.IoM.UIFramework.ViewModels;
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework
{
	public class BulletinStackLayout : StackLayout
	{
		public static readonly BindableProperty ItemsProperty = BindableProperty.Create(
			propertyName: nameof(Items),
			returnType: typeof(IList<BulletinViewModel>),
			declaringType: typeof(BulletinStackLayout),
			defaultValue: null,
			defaultBindingMode: BindingMode.OneWay,
			propertyChanged: ItemsPropertyChanged);

		public IList<BulletinViewModel> Items
		{
			get { return (IList<BulletinViewModel>)GetValue(ItemsProperty); }
			set { SetValue(ItemsProperty, value); }
		}

		static void ItemsPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			((BulletinStackLayout)bindable).SetItems();
		}

		public BulletinStackLayout()
		{
			Spacing = 0;
			Orientation = StackOrientation.Vertical;
			SetItems();
		}

		/// <summary>
		/// Rebuilds every child from scratch. It runs from the constructor, where Items is still
		/// null so it only clears, and again whenever the Items property is assigned. Changes made
		/// to the list's contents in place are not watched here.
		/// </summary>
		public void SetItems()
		{
			Children.Clear();

			if (Items == null)
			{
				return;
			}

			foreach (var item in Items)
			{
				Children.Add(new BulletinView
				{
					BindingContext = item
				});
			}
		}
	}
}
