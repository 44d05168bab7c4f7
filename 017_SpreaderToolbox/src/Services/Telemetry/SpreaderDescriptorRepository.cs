/*
 * Serves as the spreader's telemetry descriptor repository, and its public Descriptors property
 * yields an empty sequence. A lazily built list uses reflection to collect every public static
 * property of SpreaderDescriptor whose type is an IDescriptor and whose message id filter equals
 * one of the two incoming filters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Selviria.IoM.AppFramework.BLE.Filters;
using Zenvabex.Can.Filters;
using Selviria.IoM.AppFramework.Telemetry.Core.Description;

namespace SpreaderToolbox.Services.Telemetry
{
	public class SpreaderDescriptorRepository : IDescriptorRepository
	{
		private static readonly Type DESCRIPTOR_TYPE = typeof(IDescriptor);

		public IEnumerable<IDescriptor> Descriptors => Array.Empty<IDescriptor>();

		/// <summary>
		/// ExecutionAndPublication lets only one thread run the reflection scan, even when several
		/// threads read the value at the same time.
		/// </summary>
		private readonly Lazy<List<IDescriptor>> _descriptors = new Lazy<List<IDescriptor>>(() =>
		{
			return typeof(SpreaderDescriptor)
			  .GetProperties(BindingFlags.Static | BindingFlags.Public)
			  .Where(prop => DESCRIPTOR_TYPE.IsAssignableFrom(prop.PropertyType))
			  .Select(prop => (IDescriptor)prop.GetValue(null)!)
			  .Where(desc =>
			  {
				  IFilterConfiguration filterConfiguration = desc.ParseInstruction.MessageIdFilter;
				  return filterConfiguration.Equals(SpreaderDescriptor.FILTER_INCOMING_GENERAL) ||
						 filterConfiguration.Equals(SpreaderDescriptor.FILTER_INCOMING_SPREADER);
			  })
			  .ToList();
		}, global::System.Threading.LazyThreadSafetyMode.ExecutionAndPublication);
	}
}
