/*
 * Renders one bulletin entry as a two-column grid: an optional marker sits in an auto-width first
 * column, with the text beside it and any nested entries in a second row. The layout is built when
 * the binding context changes to a BulletinViewModel. LayoutBulletin places the marker and reports
 * which column and span the text should use, and LayoutContent then places the text and the nested
 * list in that column. Nested entries go through BulletinStackLayout, which creates further
 * BulletinView instances, so each deeper level repeats the same layout.
 */
using System;
using Selviria.IoM.UIFramework.Extensions;
using Selviria.IoM.UIFramework.ViewModels;
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework
{
	public class BulletinView : Grid
	{
		BulletinViewModel? viewModel;

		public BulletinView()
		{
			ColumnDefinitions = new ColumnDefinitionCollection()
			{
				new ColumnDefinition(){ Width = GridLength.Auto },
				new ColumnDefinition(){ Width = GridLength.Star }
			};

			RowDefinitions = new RowDefinitionCollection()
			{
				new RowDefinition{ Height = GridLength.Auto },
				new RowDefinition{ Height = GridLength.Auto },
			};
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();
			viewModel = BindingContext.EnsureBindingContextOfType<BulletinViewModel>();
			DoLayout();
		}

		void DoLayout()
		{
			var size = LayoutBulletin();
			// The marker must be placed first, because its presence decides where the text goes.
			LayoutContent(size.column, size.columnSpan);
		}

		(int column, int columnSpan) LayoutBulletin()
		{
			if (viewModel == null)
			{
				throw new InvalidOperationException("Cannot layout without a view model");
			}

			var bulletin = GetBulletin();

			int column = 1;
			int columnSpan = 1;

			if (bulletin != null)
			{
				Children.Add(bulletin, 0, 0);
			}
			else
			{
				// Without a marker, the text starts at column 0 and spans both columns, so it uses
				// the full width instead of leaving an empty first column.
				column = 0;
				columnSpan = 2;
			}
			return (column, columnSpan);
		}

		void LayoutContent(int column, int columnSpan)
		{
			if (viewModel == null)
			{
				throw new InvalidOperationException("Cannot layout without a view model");
			}

			var label = CreateLabel(viewModel.Text);
			Children.Add(label, column, 0);

			SetColumnSpan(label, columnSpan);

			// The nested list is added only when there are child entries; otherwise row 1 stays
			// empty and its Auto height takes no space.
			if (viewModel.BulletinViewModels.Count > 0)
			{
				var bulletins = new BulletinStackLayout
				{
					Items = viewModel.BulletinViewModels
				};

				Children.Add(bulletins, column, 1);
				SetColumnSpan(bulletins, columnSpan);
			}
		}

		View? GetBulletin()
		{
			if (viewModel == null)
			{
				throw new InvalidOperationException("Cannot layout without a view model");
			}

			// An icon takes precedence over a sign. A sign that is null, empty or only whitespace
			// counts as absent, and then no marker is shown.
			if (viewModel.Icon != null)
			{
				var image = new Image
				{
					Source = viewModel.Icon,
					VerticalOptions = LayoutOptions.Start,
					HorizontalOptions = LayoutOptions.Center,
				};
				return image;
			}
			else if (!string.IsNullOrWhiteSpace(viewModel.Sign))
			{
				var label = CreateLabel(viewModel.Sign);
				label.VerticalTextAlignment = TextAlignment.Start;
				label.HorizontalOptions = LayoutOptions.Center;
				return label;
			}
			else
			{
				return null;
			}
		}

		static Label CreateLabel(string content)
		{
			var label = new Label
			{
				Text = content,
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				TextColor = Colors.FontPrimary
			};
			return label;
		}
	}
}
