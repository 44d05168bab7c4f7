/*
 * Holds the product database settings with their defaults: remote address, a 500 ms timeout and a
 * one-second status message interval. ObservableObject's SetProperty raises PropertyChanged only
 * when the new value differs from the stored one. Assigning an equal value therefore notifies
 * nobody.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Selviria.IoM.AppFramework.Core.Configuration;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Selviria.IoM.ProductDatabase.Configuration {
	[ExcludeFromCodeCoverage]
	internal sealed class ProductDatabaseConfigurationSection : ObservableObject, IProductDatabaseConfigurationSection {
		private byte remoteAddress = 0xA0;//10100000
		private TimeSpan timeout = TimeSpan.FromMilliseconds(500);
		private TimeSpan statusMessageInterval = TimeSpan.FromSeconds(1);
		private Type? productImplementationType;

		public byte RemoteAddress { get => remoteAddress; set => SetProperty(ref remoteAddress, value); }
		public TimeSpan Timeout { get => timeout; set => SetProperty(ref timeout, value); }
		public TimeSpan StatusMessageInterval { get => statusMessageInterval; set => SetProperty(ref statusMessageInterval, value); }
		/// <summary>
		/// Null means no product implementation type is configured.
		/// </summary>
		public Type? ProductImplementationType { get => productImplementationType; set => SetProperty(ref productImplementationType, value); }
	}
}
