/*
 * Holds the extra time added to the address-claim wait; it starts at zero, and the setter rejects
 * any value above a fixed millisecond ceiling with ArgumentOutOfRangeException.
 */
using System;
using Zenvabex.API.J1939;

namespace RalroRex
{
	public class J1939NetworkManagerConfiguration : IJ1939NetworkManagerConfiguration
	{
		/// <summary>
		/// Ceiling in milliseconds for the setter below, kept a little under Int32.MaxValue.
		/// </summary>
		private const int MAX_VALUE_OF_AC_ADDITIONAL_WAITING_TIME = Int32.MaxValue - 653;
		private TimeSpan addressClaimAdditionalWaitingTime;
		
		public J1939NetworkManagerConfiguration()
		{
			AddressClaimAdditionalWaitingTime = TimeSpan.Zero;
		}
		
		public TimeSpan AddressClaimAdditionalWaitingTime
		{
			get { return addressClaimAdditionalWaitingTime; }
			set
			{
				// Only the upper bound is checked, and a value equal to the ceiling is accepted.
				if(value.TotalMilliseconds <= MAX_VALUE_OF_AC_ADDITIONAL_WAITING_TIME)
				{
					addressClaimAdditionalWaitingTime = value;
				}
				else
				{
					throw new ArgumentOutOfRangeException(string.Format("The maximum of the property {0} is {1}.", nameof(AddressClaimAdditionalWaitingTime), MAX_VALUE_OF_AC_ADDITIONAL_WAITING_TIME));
				}
			}
		}
	}
}
