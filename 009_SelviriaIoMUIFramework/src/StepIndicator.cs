/*
 * Draws a horizontal step progress bar with a title below it, driven by an IStepIndicatorViewModel
 * taken from the binding context. The stepper row holds a first dot, then a line and a dot for
 * each later step, so a count of N gives 2N-1 children. RedrawProgressView rebuilds that row when
 * the count or colour changes. RedrawDots restyles the existing children in place when the step
 * changes, and it relies on the same interleaved order. Tapping a dot, or a step change coming
 * from the view model, runs the view model's ChangeCommand with the 1-based step number.
 */
using Selviria.IoM.UIFramework.Extensions;
using Selviria.IoM.UIFramework.ViewModels;
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework
{
	public class StepIndicator : StackLayout
	{
		/// <summary>
		/// Negative horizontal margins let the dots overlap the neighbouring lines. The current
		/// step uses the smaller overlap of -8, and the other dots use -11.
		/// </summary>
		public const int DOT_SMALL_MARGIN = -8;
		public const int DOT_LARGE_MARGIN = -11;
		public const int INACTIVE_DOT_SIZE = 10;
		public const int INACTIVE_DOT_CORNER_RADIUS = 5;

		StackLayout? stepper;
		Label? titleLabel;
		IStepIndicatorViewModel? viewModel;
		/// <summary>
		/// The colour used for lines and dots after the current step.
		/// </summary>
		readonly Color inactiveColor = Colors.Divider;

		public StepIndicator()
		{
			Orientation = StackOrientation.Vertical;
			VerticalOptions = LayoutOptions.CenterAndExpand;
			Spacing = 0;
			Margin = new Thickness(Dimensions.Grid.Spacer.Scale1, 0, Dimensions.Grid.Spacer.Scale1, Dimensions.Grid.Spacer.Scale2);

			stepper = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Orientation = StackOrientation.Horizontal,
				Spacing = 0,
				Margin = new Thickness(0, 0, 0, Dimensions.Grid.Spacer.Scale2)
			};
			// The stepper row is added before the title so the title sits below the dots.
			Children.Add(stepper);

			titleLabel = new Label
			{
				HorizontalTextAlignment = TextAlignment.Center,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				TextColor = Colors.FontPrimary
			};
			Children.Add(titleLabel);
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			IStepIndicatorViewModel vm = BindingContext.EnsureBindingContextOfType<IStepIndicatorViewModel>();

			// Detaching from the previous view model first stops a replaced context from
			// triggering redraws here.
			if (viewModel != null)
			{
				viewModel.PropertyChanged -= ViewModelOnPropertyChanged;
			}

			// With no view model, the reference is cleared and the dots and title already shown
			// stay as they are.
			if (vm == null)
			{
				viewModel = null;
				return;
			}

			viewModel = vm;
			viewModel.PropertyChanged += ViewModelOnPropertyChanged;
			RedrawProgressView();
			titleLabel!.Text = viewModel.Title;
		}

		void ViewModelOnPropertyChanged(object? sender, PropertyChangedEventArgs e)
		{
			if (viewModel == null)
			{
				return;
			}

			// Count and colour changes need a full rebuild, because the number of children depends
			// on the count. A step change only restyles the existing children.
			switch (e.PropertyName)
			{
				case nameof(viewModel.Title):
					titleLabel!.Text = viewModel.Title;
					break;
				case nameof(viewModel.ActualCount):
				case nameof(viewModel.ActualColor):
					RedrawProgressView();
					break;
				case nameof(viewModel.ActualStep):
					// A step one past the count, such as 5 of 4, is ignored: no command runs and
					// no dots are restyled. Otherwise the command receives the new step before the
					// dots are updated.
					if (viewModel.ActualStep != viewModel.ActualCount + 1)
					{
						if (viewModel.ChangeCommand is not null && viewModel.ChangeCommand.CanExecute(viewModel.ActualStep))
						{
							viewModel.ChangeCommand.Execute(viewModel.ActualStep);
						}
						RedrawDots();
					}
					break;
			}
		}

		/// <summary>
		/// Restyles the existing children for the current step without recreating them. Dot i sits
		/// at index (i-1)*2 and the line before it at (i-1)*2-1. For example, with a count of 4 and
		/// step 3, child 3 (a line) takes the active colour and child 4 becomes the active dot.
		/// </summary>
		void RedrawDots()
		{
			if (viewModel == null)
			{
				return;
			}

			for (int i = 1; i <= viewModel.ActualCount; i++)
			{
				if (i == 1)
				{
					// The first dot has no line before it and no left margin. It counts as passed
					// whenever it is not the current step.
					ChangeDot((DotArea)stepper!.Children[i - 1], i == viewModel.ActualStep, !(i == viewModel.ActualStep), new Thickness(0, 0, i == viewModel.ActualStep ? DOT_SMALL_MARGIN : DOT_LARGE_MARGIN, 0));
				}
				else if (i < viewModel.ActualStep)
				{
					((VisualElement)stepper!.Children[(i - 1) * 2 - 1]).BackgroundColor = viewModel.ActualColor;
					ChangeDot((DotArea)stepper.Children[(i - 1) * 2], i == viewModel.ActualStep, !(i == viewModel.ActualStep), new Thickness(DOT_LARGE_MARGIN, 0, DOT_LARGE_MARGIN, 0));
				}
				else if (i == viewModel.ActualStep)
				{
					((VisualElement)stepper!.Children[(i - 1) * 2 - 1]).BackgroundColor = viewModel.ActualColor;
					// When the current dot is also the last one, its right margin is 0 so the row
					// ends flush.
					ChangeDot((DotArea)stepper.Children[(i - 1) * 2], i == viewModel.ActualStep, !(i == viewModel.ActualStep), new Thickness(DOT_SMALL_MARGIN, 0, i == viewModel.ActualCount ? 0 : DOT_SMALL_MARGIN, 0));
				}
				else if (i == viewModel.ActualCount)
				{
					((VisualElement)stepper!.Children[(i - 1) * 2 - 1]).BackgroundColor = inactiveColor;
					// The last step keeps no right margin, matching the first step's missing left
					// margin.
					ChangeDot((DotArea)stepper.Children[(i - 1) * 2], false, false, new Thickness(DOT_LARGE_MARGIN, 0, 0, 0));
				}
				else
				{
					((VisualElement)stepper!.Children[(i - 1) * 2 - 1]).BackgroundColor = inactiveColor;
					ChangeDot((DotArea)stepper.Children[(i - 1) * 2], false, false, new Thickness(DOT_LARGE_MARGIN, 0, DOT_LARGE_MARGIN, 0));
				}
			}
		}

		/// <summary>
		/// Clears and rebuilds the row. Each step after the first adds its connecting line before
		/// its dot. Lines and dots up to the current step use ActualColor, and later ones use the
		/// inactive colour.
		/// </summary>
		void RedrawProgressView()
		{
			if (viewModel == null)
			{
				return;
			}

			stepper!.Children.Clear();

			for (int i = 1; i <= viewModel.ActualCount; i++)
			{
				if (i == 1)
				{
					stepper.Children.Add(GetDot(viewModel.ActualColor, i == viewModel.ActualStep, !(i == viewModel.ActualStep), i, new Thickness(0, 0, i == viewModel.ActualStep ? DOT_SMALL_MARGIN : DOT_LARGE_MARGIN, 0)));
				}
				else if (i < viewModel.ActualStep)
				{
					stepper.Children.Add(GetLine(viewModel.ActualColor));
					stepper.Children.Add(GetDot(viewModel.ActualColor, i == viewModel.ActualStep, !(i == viewModel.ActualStep), i, new Thickness(DOT_LARGE_MARGIN, 0, DOT_LARGE_MARGIN, 0)));
				}
				else if (i == viewModel.ActualStep)
				{
					stepper.Children.Add(GetLine(viewModel.ActualColor));
					stepper.Children.Add(GetDot(viewModel.ActualColor, i == viewModel.ActualStep, !(i == viewModel.ActualStep), i, new Thickness(DOT_SMALL_MARGIN, 0, DOT_SMALL_MARGIN, 0)));
				}
				else if (i == viewModel.ActualCount)
				{
					stepper.Children.Add(GetLine(inactiveColor));
					stepper.Children.Add(GetDot(inactiveColor, false, false, i, new Thickness(DOT_LARGE_MARGIN, 0, 0, 0)));
				}
				else
				{
					stepper.Children.Add(GetLine(inactiveColor));
					stepper.Children.Add(GetDot(inactiveColor, false, false, i, new Thickness(DOT_LARGE_MARGIN, 0, DOT_LARGE_MARGIN, 0)));
				}
			}
		}

		/// <summary>
		/// Only DotArea senders are handled. The dot's ActualOrder holds its 1-based step, which is
		/// passed to ChangeCommand when the command can execute it.
		/// </summary>
		void OnTapGestureRecognizerTapped(object? sender, EventArgs args)
		{
			if (viewModel == null)
			{
				return;
			}

			if (sender is DotArea dot)
			{
				if (viewModel.ChangeCommand is not null && viewModel.ChangeCommand.CanExecute(dot.ActualOrder))
				{
					viewModel.ChangeCommand.Execute(dot.ActualOrder);
				}
			}
		}

		/// <summary>
		/// Active and passed dots take ActualColor and all others take the inactive colour. The
		/// isPassed flag also becomes the dot's IsEnabled value.
		/// </summary>
		void ChangeDot(DotArea dot, bool isActive, bool isPassed, Thickness margin)
		{
			if (viewModel == null)
			{
				return;
			}

			dot.ChangeProperties(isActive, isActive || isPassed ? viewModel.ActualColor : inactiveColor, isPassed, margin);
		}

		/// <summary>
		/// Each dot gets its own tap recognizer, wired to OnTapGestureRecognizerTapped.
		/// </summary>
		Grid GetDot(Color color, bool isActive, bool isPassed, int order, Thickness margin)
		{
			var area = new DotArea(order, color, isActive, isPassed, margin);
			var tapGestureRecognizer = new TapGestureRecognizer();
			tapGestureRecognizer.Tapped += OnTapGestureRecognizerTapped;
			area.GestureRecognizers.Add(tapGestureRecognizer);
			return area;
		}

		/// <summary>
		/// Lines are 2 units high and expand horizontally, so they share the width left between the
		/// dots.
		/// </summary>
		BoxView GetLine(Color color)
		{
			var boxView = new BoxView
			{
				BackgroundColor = color,
				HeightRequest = 2,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Center,
			};
			return boxView;
		}

		/// <summary>
		/// A fixed-size transparent square with the visible dot centred on top of it. This gives
		/// each step a tap target whose size does not change with the dot's state.
		/// </summary>
		public class DotArea : Grid
		{
			Dot? dot;
			BoxView? area;

			public int ActualOrder
			{
				get { return (int)GetValue(ActualOrderProperty); }
				set { SetValue(ActualOrderProperty, value); }
			}

			/// <summary>
			/// Stores the dot's step number, which defaults to 1.
			/// </summary>
			public readonly BindableProperty ActualOrderProperty = BindableProperty.Create(
				nameof(ActualOrder),
				typeof(int),
				typeof(DotArea),
				1,
				BindingMode.TwoWay);

			public DotArea(int order, Color color, bool isActive, bool isPassed, Thickness margin)
			{
				ActualOrder = order;

				// The dot must exist before ChangeProperties runs, because that method
				// dereferences it.
				dot = new Dot
				{
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.Center,
				};
				ChangeProperties(isActive, color, isPassed, margin);

				area = new BoxView
				{
					Color = Color.Transparent,
					HeightRequest = Dimensions.Grid.Spacer.Scale4,
					WidthRequest = Dimensions.Grid.Spacer.Scale4,
				};

				Children.Add(area, 0, 0);
				// The dot is added after the area so it draws above the area in the same cell.
				Children.Add(dot, 0, 0);
			}

			/// <summary>
			/// Active dots use Scale2 for their size and Scale1 for their corner radius. Other dots
			/// are 10 by 10 with a radius of 5, which draws a circle. The enabled flag sets
			/// IsEnabled.
			/// </summary>
			public void ChangeProperties(bool isActive, Color color, bool enabled, Thickness margin)
			{
				Margin = margin;
				IsEnabled = enabled;
				dot!.HeightRequest = isActive ? Dimensions.Grid.Spacer.Scale2 : INACTIVE_DOT_SIZE;
				dot.WidthRequest = isActive ? Dimensions.Grid.Spacer.Scale2 : INACTIVE_DOT_SIZE;
				dot.CornerRadius = isActive ? Dimensions.Grid.Spacer.Scale1 : INACTIVE_DOT_CORNER_RADIUS;
				dot.BackgroundColor = color;
			}

			public class Dot : BoxView
			{

			}
		}
	}
}
