/*
 * Hosts the connection-establishment screen, exposing icon and header-colour bindable properties
 * and forwarding start and removal to a view model read from BindingContext. Whenever the
 * checklist layout changes size, it scrolls to that list's last item.
 */
using System;
using System.Linq;
using System.Threading;
using Selviria.IoM.UIFramework;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Selviria.IoM.UIFramework.BLE.ConnectionEstablishment
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public sealed partial class ConnectionEstablishmentView
	{
		/// <summary>
		/// Reuses the indicator's property objects instead of creating new ones, so both icon
		/// properties share one registration with that control.
		/// </summary>
		public static readonly BindableProperty LeftIconProperty = ConnectionStateIndicator.LeftIconProperty;
		public static readonly BindableProperty RightIconProperty = ConnectionStateIndicator.RightIconProperty;
		public static readonly BindableProperty HeaderBackgroundColorProperty = BindableProperty.Create(
			nameof(HeaderBackgroundColor),
			typeof(Color),
			typeof(ConnectionEstablishmentView),
			Color.White,
			BindingMode.OneWay);

		public ConnectionEstablishmentView()
		{
			InitializeComponent();
		}

		public ImageSource LeftIcon
		{
			get { return (ImageSource)GetValue(LeftIconProperty); }
			set { SetValue(LeftIconProperty, value); }
		}

		public ImageSource RightIcon
		{
			get { return (ImageSource)GetValue(RightIconProperty); }
			set { SetValue(RightIconProperty, value); }
		}

		public Color HeaderBackgroundColor
		{
			get { return (Color)GetValue(HeaderBackgroundColorProperty); }
			set { SetValue(HeaderBackgroundColorProperty, value); }
		}

		public void Start(
			IConnectionEstablishmentDelegate callback,
			CancellationToken cancellationToken = default)
		{
			ViewModel.Start(callback, cancellationToken);
		}

		public void NotifyRemoved()
		{
			ViewModel.Dispose();
		}

		private ConnectionEstablishmentViewModel ViewModel
		{
			get
			{
				// Start and NotifyRemoved both go through this check, so each throws
				// InvalidOperationException unless the binding context is a
				// ConnectionEstablishmentViewModel.
				if (BindingContext is not ConnectionEstablishmentViewModel viewModel)
				{
					throw new InvalidOperationException($"Can't handle connection establishment with unknown view model of type {BindingContext.GetType()}");
				}

				return viewModel;
			}
		}

		private void OnStackLayoutSizeChanged(object sender, EventArgs e)
		{
			// An empty checklist gives null here and no scroll happens.
			View? lastChild = Checklist.Children.LastOrDefault();

			if (lastChild != null)
			{
				// The scroll task is discarded rather than awaited, so the handler returns at
				// once.
				_ = ScrollView.ScrollToAsync(lastChild, ScrollToPosition.End, animated: false);
			}
		}
	}
}
