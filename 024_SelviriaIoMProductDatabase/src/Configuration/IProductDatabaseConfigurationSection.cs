/*
 * Declares the settings for the product database client, which are changeable at runtime and
 * report each change through property-change notification.
 */
using System;
using System.ComponentModel;
using Selviria.IoM.AppFramework.Core.Configuration;

namespace Selviria.IoM.ProductDatabase.Configuration {
	public interface IProductDatabaseConfigurationSection : IConfigurationSection, INotifyPropertyChanged {
		byte RemoteAddress { get; set; }
		TimeSpan Timeout { get; set; }
		TimeSpan StatusMessageInterval { get; set; }
		Type? ProductImplementationType { get; set; }
	}
}
