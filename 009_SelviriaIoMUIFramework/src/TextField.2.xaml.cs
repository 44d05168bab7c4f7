/*
 * Builds the text field's four-row layout in code and binds its parts to ITextFieldViewModel
 * properties.
 */
using System.ComponentModel;
using System.Windows.Input;
using Selviria.IoM.UIFramework.ViewModels;
using Microsoft.Extensions.Logging;
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.Forms;

namespace Selviria.IoM.UIFramework{
	public partial class TextField : Grid
	{

		private static T Resource<T>(string key)
		{
			// The unchecked cast throws if the stored resource is not of type T.
			return (T)Application.Current.Resources[key];
		}

		private void InitializeComponent()
		{
			var descriptionLabel = new Label();
			var leadingIcon = new Image();
			var textFieldFrame = new Frame();
			var textFieldGestureRecognizer = new TapGestureRecognizer();
			var entryGrid = new Grid();
			var textInput = new StackLayout();
			var readOnlyEntry = new Label();
			var entry = new Xamarin.Forms.Entry();
			var eventBehavior = new EventToCommandBehavior();
			var previousValueLabel = new Label();
			var trailingTextLabel = new Label();
			var trailingIcon = new IconButton();
			var underlineFrame = new Frame();
			var underline = new BoxView();
			var hintLabel = new Label();

			This = this;
			DescriptionLabel = descriptionLabel;
			TextFieldFrame = textFieldFrame;
			TextInput = textInput;
			ReadOnlyEntry = readOnlyEntry;
			Entry = entry;
			PreviousValueLabel = previousValueLabel;
			Underline = underline;
			HintLabel = hintLabel;

			SetValue(Attached.Padding.LeftProperty, Resource<double>("GridSpacerScale2"));
			SetValue(Attached.Padding.RightProperty, Resource<double>("GridSpacerScale2"));
			RowSpacing = 0d;
			ColumnSpacing = 0d;
			HorizontalOptions = LayoutOptions.FillAndExpand;
			SetBinding(IsVisibleProperty, nameof(ITextFieldViewModel.IsVisible));
			ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			RowDefinitions.Add(new RowDefinition { Height = new GridLength(2) });
			RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

			Grid.SetRow(descriptionLabel, 0);
			Grid.SetColumn(descriptionLabel, 1);
			descriptionLabel.SetValue(Attached.Margin.BottomProperty, Resource<double>("GridSpacerScaleHalf"));
			descriptionLabel.SetValue(Attached.Margin.LeftProperty, Resource<double>("GridSpacerScale1"));
			descriptionLabel.SetValue(Attached.Margin.RightProperty, Resource<double>("GridSpacerScale1"));
			descriptionLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
			descriptionLabel.SetBinding(Label.TextProperty, nameof(ITextFieldViewModel.Description));
			descriptionLabel.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
			descriptionLabel.MaxLines = 1;
			descriptionLabel.LineBreakMode = LineBreakMode.TailTruncation;
			Children.Add(descriptionLabel);

			Grid.SetColumn(leadingIcon, 0);
			Grid.SetRow(leadingIcon, 1);
			leadingIcon.HorizontalOptions = LayoutOptions.Start;
			leadingIcon.WidthRequest = Resource<double>("GridSpacerScale5");
			leadingIcon.HeightRequest = Resource<double>("GridSpacerScale5");
			leadingIcon.SetValue(Attached.Margin.RightProperty, Resource<double>("GridSpacerScaleHalf"));
			leadingIcon.SetBinding(Image.SourceProperty, nameof(ITextFieldViewModel.LeadingIconSource));
			leadingIcon.SetBinding(IsVisibleProperty, new Binding(nameof(ITextFieldViewModel.LeadingIconSource), converter: Resource<IValueConverter>("NullToVisible")));
			Children.Add(leadingIcon);

			Grid.SetColumn(textFieldFrame, 1);
			Grid.SetRow(textFieldFrame, 1);
			textFieldFrame.HeightRequest = Resource<double>("GridSpacerScale5");
			textFieldFrame.Padding = new Thickness(0d);
			textFieldFrame.HasShadow = false;
			textFieldFrame.CornerRadius = 0f;
			textFieldFrame.HorizontalOptions = LayoutOptions.FillAndExpand;
			textFieldGestureRecognizer.Tapped += TextFieldOnTapped;
			textFieldGestureRecognizer.NumberOfTapsRequired = 1;
			textFieldFrame.GestureRecognizers.Add(textFieldGestureRecognizer);

			entryGrid.RowSpacing = 0d;
			entryGrid.ColumnSpacing = 0d;
			entryGrid.HorizontalOptions = LayoutOptions.FillAndExpand;
			entryGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			entryGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			entryGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

			Grid.SetColumn(textInput, 0);
			textInput.Spacing = 0d;
			textInput.Orientation = StackOrientation.Horizontal;

			readOnlyEntry.SetBinding(IsVisibleProperty, nameof(ITextFieldViewModel.IsReadOnly));
			readOnlyEntry.VerticalOptions = LayoutOptions.Center;
			readOnlyEntry.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
			readOnlyEntry.FontAttributes = FontAttributes.Bold;
			textInput.Children.Add(readOnlyEntry);

			entry.Visual = (IVisual)new VisualTypeConverter().ConvertFromInvariantString("IoM");
			entry.SetBinding(Xamarin.Forms.Entry.TextProperty, nameof(ITextFieldViewModel.Text));
			entry.VerticalOptions = LayoutOptions.Center;
			entry.MinimumWidthRequest = 2d;
			entry.TextColor = Resource<Color>("ColorFontPrimary");
			entry.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Xamarin.Forms.Entry));
			entry.SetBinding(IsEnabledProperty, nameof(ITextFieldViewModel.IsEnabled));
			entry.FontAttributes = FontAttributes.Bold;
			entry.SetBinding(IsVisibleProperty, new Binding(nameof(ITextFieldViewModel.IsReadOnly), converter: Resource<IValueConverter>("InvertBool")));
			entry.IsTextPredictionEnabled = false;
			entry.SetBinding(Xamarin.Forms.Entry.IsPasswordProperty, nameof(ITextFieldViewModel.IsPassword));
			entry.SetBinding(InputView.IsReadOnlyProperty, nameof(ITextFieldViewModel.IsReadOnly));
			entry.SetBinding(InputView.KeyboardProperty, nameof(ITextFieldViewModel.Keyboard));
			entry.SetBinding(Xamarin.Forms.Entry.ReturnTypeProperty, nameof(ITextFieldViewModel.ReturnType));
			entry.SetBinding(Xamarin.Forms.Entry.ReturnCommandProperty, nameof(ITextFieldViewModel.ReturnCommand));
			entry.SetBinding(Xamarin.Forms.Entry.ReturnCommandParameterProperty, nameof(ITextFieldViewModel.ReturnCommandParameter));
			entry.SetBinding(Xamarin.Forms.Entry.PlaceholderProperty, nameof(ITextFieldViewModel.Placeholder));
			entry.IsSpellCheckEnabled = false;
			entry.Focused += EntryOnFocused;
			entry.Unfocused += EntryOnUnfocused;
			entry.TextChanged += EntryOnTextChanged;
			entry.Completed += EntryOnCompleted;
			eventBehavior.SetBinding(EventToCommandBehavior.CommandProperty, nameof(ITextFieldViewModel.ReturnCommand));
			eventBehavior.SetBinding(EventToCommandBehavior.CommandParameterProperty, nameof(ITextFieldViewModel.ReturnCommandParameter));
			eventBehavior.EventName = "Completed";
			textInput.Children.Add(entry);

			previousValueLabel.SetBinding(Label.TextProperty, nameof(ITextFieldViewModel.PreviousValue));
			previousValueLabel.TextColor = Resource<Color>("ColorFontSecondary");
			previousValueLabel.SetValue(Attached.Margin.LeftProperty, Resource<double>("GridSpacerScale1"));
			previousValueLabel.SetValue(Attached.Margin.BottomProperty, 10d);
			previousValueLabel.FontSize = Device.GetNamedSize(NamedSize.Caption, typeof(Label));
			previousValueLabel.FontAttributes = FontAttributes.Bold;
			previousValueLabel.MaxLines = 1;
			previousValueLabel.VerticalOptions = LayoutOptions.End;
			previousValueLabel.HorizontalOptions = LayoutOptions.Start;
			textInput.Children.Add(previousValueLabel);
			entryGrid.Children.Add(textInput);

			Grid.SetColumn(trailingTextLabel, 1);
			trailingTextLabel.SetValue(Attached.Margin.LeftProperty, Resource<double>("GridSpacerScale1"));
			trailingTextLabel.SetValue(Attached.Margin.BottomProperty, 10d);
			trailingTextLabel.SetBinding(IsVisibleProperty, new Binding(nameof(ITextFieldViewModel.TrailingText), converter: Resource<IValueConverter>("NullToVisible")));
			trailingTextLabel.FontSize = Device.GetNamedSize(NamedSize.Caption, typeof(Label));
			trailingTextLabel.MaxLines = 1;
			trailingTextLabel.SetBinding(Label.TextProperty, nameof(ITextFieldViewModel.TrailingText));
			trailingTextLabel.TextColor = Resource<Color>("ColorFontSecondary");
			trailingTextLabel.VerticalOptions = LayoutOptions.End;
			trailingTextLabel.HorizontalOptions = LayoutOptions.End;
			entryGrid.Children.Add(trailingTextLabel);

			Grid.SetColumn(trailingIcon, 2);
			trailingIcon.SetValue(Attached.Margin.LeftProperty, Resource<double>("GridSpacerScaleHalf"));
			trailingIcon.SetBinding(IsVisibleProperty, new Binding(nameof(ITextFieldViewModel.TrailingIconSource), converter: Resource<IValueConverter>("NullToVisible")));
			trailingIcon.VerticalOptions = LayoutOptions.Center;
			trailingIcon.HorizontalOptions = LayoutOptions.End;
			trailingIcon.SetBinding(IconButton.ImageSourceProperty, nameof(ITextFieldViewModel.TrailingIconSource));
			trailingIcon.SetBinding(IconButton.TapCommandProperty, nameof(ITextFieldViewModel.TrailingIconCommand));
			trailingIcon.SetBinding(IconButton.TapCommandParameterProperty, nameof(ITextFieldViewModel.TrailingIconCommandParameter));
			entryGrid.Children.Add(trailingIcon);

			textFieldFrame.Content = entryGrid;
			Children.Add(textFieldFrame);

			Grid.SetRow(underlineFrame, 2);
			Grid.SetColumn(underlineFrame, 1);
			underlineFrame.HeightRequest = 2d;
			underlineFrame.Padding = new Thickness(0d);
			underlineFrame.HasShadow = false;
			underlineFrame.CornerRadius = 0f;
			underlineFrame.BackgroundColor = Color.Transparent;
			underlineFrame.HorizontalOptions = LayoutOptions.FillAndExpand;
			underline.BackgroundColor = Resource<Color>("ColorShadowDefault");
			underline.VerticalOptions = LayoutOptions.Start;
			underline.HorizontalOptions = LayoutOptions.FillAndExpand;
			underlineFrame.Content = underline;
			Children.Add(underlineFrame);

			Grid.SetRow(hintLabel, 3);
			Grid.SetColumn(hintLabel, 1);
			hintLabel.SetValue(Attached.Margin.TopProperty, Resource<double>("GridSpacerScaleHalf"));
			hintLabel.SetValue(Attached.Margin.LeftProperty, Resource<double>("GridSpacerScale1"));
			hintLabel.SetValue(Attached.Margin.RightProperty, Resource<double>("GridSpacerScale1"));
			hintLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
			hintLabel.HorizontalTextAlignment = TextAlignment.Start;
			hintLabel.FontSize = Device.GetNamedSize(NamedSize.Caption, typeof(Label));
			Children.Add(hintLabel);
		}
	}
}
