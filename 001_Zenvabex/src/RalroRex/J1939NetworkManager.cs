using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Nito.AsyncEx;
using Zenvabex.API;
using Zenvabex.API.Logging;
using Zenvabex.API.J1939;
using Zenvabex.Exceptions.Driver;
using Zenvabex.Isobus;
using Zenvabex.Util;
using Timer = System.Timers.Timer;
using ElapsedEventArgs = System.Timers.ElapsedEventArgs;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Zenvabex.Test")]
namespace RalroRex
{
	/// <summary>
	/// Runs the address claim on the bus and re-raises each network event twice: unbuffered at once
	/// on the calling thread, and buffered through the external event buffer, which calls
	/// ProcessBufferedMessage later.
	/// </summary>
	public sealed class J1939NetworkManager : IJ1939NetworkManagerInternal
	{
		#region Fields
		internal const ushort ACL_PGN = 60928; // Address Claim (J1939-81)   
		
		internal const ushort REQ_PGN = 59904; // Request PGN  
		
		private const int ACL_REQ_MAX_WAIT = 403;
		
		private const int ACL_WAIT = 250; // Wave 1 + 2: Claim address 250 ms + tx delay + x ms     
		
		private const byte PRIO = 6; // Priority    
		private const string TAG = "J1939_CLIENT";
		private IBusClientManager busClients;
		private bool claimingAddress = false;
		private Timer claimingAddressTimer;
		private IErrorProvider errorProvider;
		private IExternalEventBufferService externalEventBufferService;
		private IJ1939BaseClient j1939BaseClient;
		private IJ1939NetworkManagerConfiguration j1939NetworkManagerConfiguration;
		private ILogger logger;
		private bool requestingAddresses = false;
		private AsyncManualResetEvent waitforAddressClaimingResetEvent;
		#endregion
		
		#region Events
		public event EventHandler<AddressClaimDoneEventArgs> AddressClaimDone;
		public event EventHandler<AddressClaimDoneEventArgs> AddressClaimDoneUnbuffered;
		public event EventHandler<NameAddressEventArgs> AddressClaimed;
		public event EventHandler<NameAddressEventArgs> AddressClaimedUnbuffered;
		public event EventHandler<AddressEventArgs> AddressConflict;
		public event EventHandler<AddressEventArgs> AddressConflictUnbuffered;
		public event EventHandler<NameAddressEventArgs> ClientAddressChanged;
		public event EventHandler<NameAddressEventArgs> ClientAddressChangedUnbuffered;
		public event EventHandler<AddressEventArgs> RequestForAddressClaim;
		public event EventHandler<AddressEventArgs> RequestForAddressClaimUnbuffered;
		#endregion
		
		#region Constructors
		
		public J1939NetworkManager(IJ1939BaseClient j1939BaseClient, ILogger logger, IErrorProvider errorProvider, IJ1939NetworkManagerConfiguration j1939NetworkManagerConfiguration, IBusClientManager busClientManager, IExternalEventBufferService externalEventBufferService)
		{
			this.externalEventBufferService = externalEventBufferService;
			this.externalEventBufferService.RegisterProcessingAction(typeof(IJ1939NetworkManager), ProcessBufferedMessage);

			this.logger = logger;
			busClients = busClientManager;
			this.errorProvider = errorProvider;

			waitforAddressClaimingResetEvent = new AsyncManualResetEvent(false);
			
			claimingAddressTimer = new Timer(ACL_WAIT);
			claimingAddressTimer.Elapsed += ClaimingAddressTimerElapsed;
			claimingAddressTimer.AutoReset = false;
			claimingAddressTimer.Enabled = false;
			
			j1939BaseClient.J1939MsgRcv += J1939BaseClientJ1939MsgRcv;
			this.j1939BaseClient = j1939BaseClient;
			
			this.j1939NetworkManagerConfiguration = j1939NetworkManagerConfiguration;
		}
		#endregion
		
		#region Properties
		public List<J1939ClientInfo> BusClients => busClients.GetBusClientList();
		
		public J1939ClientInfo ClientInfo
		{
			get
			{
				if(busClients.Name != null)
				{
					return new J1939ClientInfo {Address = busClients.Address, Name = new J1939Name(busClients.Name)};
				}
				return new J1939ClientInfo {Address = busClients.Address, Name = null};
			}
		}
		
		/// <summary>
		/// True if a request for address claim or address claim send in right now.
		/// </summary>
		public bool IsAddressClaimPending => requestingAddresses || claimingAddress;
		
		public bool IsSubscribed
		{
			get
			{
				return j1939BaseClient.StartReceive;
			}
		}
		
		#endregion
		
		#region Public Methods
		
		public void Dispose()
		{
			j1939BaseClient.J1939MsgRcv -= J1939BaseClientJ1939MsgRcv;
			externalEventBufferService.UnregisterAction(typeof(IJ1939NetworkManager));
			claimingAddressTimer?.Dispose();
		}
		
		/// <summary>
		/// Sending request for address claim - Non-Blocking
		/// </summary>
		/// <param name="force">Force the sending of a Request for Address Claim even when the receiving flag is not set.</param>
		/// <returns>A Task that represents sending a request for address claim</returns>
		public async Task SendRequestForAddressClaimAsync(bool force) //J1939-81
		{
			logger.Info(TAG, "Request for Address Claim, requesting=" + requestingAddresses, LoggerType.Network);
			if(!requestingAddresses || force)
			{
				var rnd = new Random();
				// Wait is 250 ms plus a random 0 to 153 ms (255 * 0.6 rounds to 153) plus the
				// configured extra time. For example, rnd 100 with no extra time gives 250 + 60 =
				// 310 ms.
				var waitTime = ACL_WAIT + (int)Math.Round((rnd.Next(0, 256) * 0.6)) + (int)j1939NetworkManagerConfiguration.AddressClaimAdditionalWaitingTime.TotalMilliseconds;
				// Request payload of three bytes whose middle byte 0xEE is the same byte the
				// receive handler tests to recognise a request for address claim.
				var data = new byte[] { 0x00, 0xEE, 0x00 };
				// Set before the first await so a second non-forced call returns at once instead
				// of starting a parallel request.
				requestingAddresses = true;

				busClients.ClearBusTopology(); // address conflict and second loop

				var msg = new J1939Message
				{
						Data = data,
						Prio = PRIO,
						Pgn = REQ_PGN,
						Dest = 0xFF,
						Src = busClients.Address,
						IsDataPadded = false
				};
	
				// if we send request to global need to clear bus client list...
				try
				{
					await j1939BaseClient.SendMessageAsync(msg).ConfigureAwait(false);
					// Runs after the send succeeds and before the wait, so claims heard during the
					// wait are judged against the initial address.
					busClients.SetInitialAddress();  // address conflict and second loop


					// Wait for responses from other modules. It's not possible to have an outgoing
					// queue because it is not possible to see which destination address the message 
					// has when the Network is shown.
					await Task.Delay(waitTime).ConfigureAwait(false); // Wave 2 claim address

					busClients.CheckAndSetClientAddress(); // after we have got responses, check the bus client list and get a new address if needed
					// Cleared before the claim is sent so IsAddressClaimPending then depends only
					// on claimingAddress.
					requestingAddresses = false; // after we have found a valid address we are done, 
					await SendAddressClaimedAsync().ConfigureAwait(false);
					// Completes only when the claim timer fires with an unchanged address. Each
					// changed address sends a new claim and restarts the timer, so this await can
					// last several ACL_WAIT rounds.
					await waitforAddressClaimingResetEvent.WaitAsync().ConfigureAwait(false);
				}
				catch(ZenvabexBusException ex)
				{
					// there was an error sending the message so we are not waiting for responses
					logger.Warn("Bus exception during address claim.", ex, LoggerType.Network);
					requestingAddresses = false;
				}
			} // else we are currently sending
		}
		
		public async Task<bool> SetClientInfoAsync(J1939ClientInfo clientInfo) //J1939-81
		{
			if(!requestingAddresses)
			{
				busClients.SetClientInfo(clientInfo.Address, clientInfo.Name);
				await SendRequestForAddressClaimAsync(force: false).ConfigureAwait(false);
			}
			// True only if the request ran and its flag was cleared. This is also false when
			// another request was already running.
			return !requestingAddresses;
		}

		/// <summary>
		/// Sets the client name and initial address, subscribes to the events regarding network management and send a request for address claim.
		/// </summary>
		/// <param name="name">The name of the client</param>
		/// <param name="initialAddress">The initial address of the client</param>
		/// <returns>A task that represents the the execution of the method</returns>
		/// <exception cref="System.ArgumentNullException">name must not be null!</exception>
		public async Task SubscribeAsync(J1939Name name, byte initialAddress)
		{
			if(name == null) { throw new ArgumentNullException(nameof(name)); }

			busClients.SetClientInfo(initialAddress, name);
			// Receiving is switched on before the request, so claims answering it are not lost.
			j1939BaseClient.StartReceive = true;
			// Forced, so a subscribe always starts a new claim, even if a request is already in
			// progress.
			await SendRequestForAddressClaimAsync(true).ConfigureAwait(false);
		}

		public void Unsubscribe()
		{
			j1939BaseClient.StartReceive = false;
		}
		#endregion
		
		#region Private Methods
		
		/// <summary>
		/// Fires the AddressConflict event if there was a conflict.
		/// </summary>
		/// <returns>Returns true if there was no conflict; otherwise false if there was a conflict; </returns>
		private bool CheckBusTopoErrors()
		{
			var returnValue = busClients.CheckBusTopoErrors();
			if(returnValue == false)
			{
				logger.Warn(TAG, "Found address conflict with the client 0x" + busClients.Address.ToString("X2"), LoggerType.Network);
				var eventArgs = new AddressEventArgs(busClients.Address);
				externalEventBufferService.ProvideBufferedEvent(new BufferedEvent{AdditionalEventInfo = "AddressConflict", EventArgObject = eventArgs, SenderType = typeof(IJ1939NetworkManager)});
				AddressConflictUnbuffered?.Invoke(this, eventArgs);
			}
			return returnValue;
		}
		
		/// <summary>
		/// Fires once per claim round (AutoReset is false). If the address moved, a new claim is
		/// sent, which restarts the timer. Otherwise the claim is finished: waiters are released
		/// and AddressClaimDone is raised.
		/// </summary>
		private async void ClaimingAddressTimerElapsed(object sender, ElapsedEventArgs e) //Wave 3: Evaluate Responses
		{
			try
			{
				// Cleared first so SendAddressClaimedAsync, which returns without sending while
				// this flag is set, can send the new claim.
				claimingAddress = false;
				busClients.CheckAndSetClientAddress();
				
				if(busClients.IsAddressChanged) // if we have changed our address
				{
					logger.Debug(TAG, "Address conflict. Clients prio is lower so generate a new address.", LoggerType.Network);
					logger.Debug(TAG, "Address conflict. Old address: 0x" + busClients.OldAddress.ToString("X2"), LoggerType.Network);
					logger.Debug(TAG, "Address conflict. New address: 0x" + busClients.Address.ToString("X2"), LoggerType.Network);
					await SendAddressClaimedAsync().ConfigureAwait(false);
				}
				else
				{
					CheckBusTopoErrors();
					waitforAddressClaimingResetEvent.Set();
					var eventArgs = new AddressClaimDoneEventArgs(BusClients, new J1939Name(busClients.Name), busClients.Address);
					externalEventBufferService.ProvideBufferedEvent(new BufferedEvent {EventArgObject = eventArgs, SenderType = typeof(IJ1939NetworkManager), AdditionalEventInfo = "AddressClaimDone"});
					AddressClaimDoneUnbuffered?.Invoke(this, eventArgs);
				}
			}
			catch(Exception exception)
			{
				errorProvider.Provide(exception);
			}
		}
		
		/// <summary>
		/// Analyses which PGN the message has to generate the right response
		/// </summary>
		/// <param name="sender">not needed</param>
		/// <param name="msg">PGNs: 59904 , 60928, src</param>
		private async void J1939BaseClientJ1939MsgRcv(object sender, J1939Message msg)
		{
			// Only requests of at least two bytes with 0xEE in the second byte are treated as
			// requests for address claim. All other request PGNs fall through to the last branch.
			if(msg.Pgn == REQ_PGN && msg.Data != null && msg.Data.Length > 1 && msg.Data[1] == 0xEE) //RQ   J1939   Request
			{
				var eventArgs = new AddressEventArgs(msg.Src);
				externalEventBufferService.ProvideBufferedEvent(new BufferedEvent{AdditionalEventInfo = "RequestForAddressClaim", EventArgObject = eventArgs, SenderType = typeof(IJ1939NetworkManager)});
				RequestForAddressClaimUnbuffered?.Invoke(this, eventArgs);

				// Requests addressed to other nodes are reported but not answered.
				if(msg.Dest == 0xFF || msg.Dest == busClients.Address) // if global or directly for me 
				{
					if(msg.Dest == 0xFF)
					{
						busClients.ClearBusTopology(); // if a request to global was sent, the bus client list needs to be cleared...
					}
					// Forces a fresh claim even while an earlier claim is still being evaluated.
					claimingAddress = false;
					await SendAddressClaimedAsync().ConfigureAwait(false);		
				} // client and network manager do not wait...
			}
			else if(msg.Pgn == ACL_PGN) // Address Claim PGN
			{
				// A claim needs the full 8-byte NAME. Shorter claims are dropped before any bus
				// client bookkeeping.
				if(msg.Data == null || msg.Data.Length < 8)
				{
					logger.Warn(TAG, "Ignored address claim with invalid name length from 0x" + msg.Src.ToString("X2"), LoggerType.Network);
					return;
				}
				
				var name = new J1939Name(msg.Data);
				busClients.AddEcu(name, msg.Src);
				var eventArgs = new NameAddressEventArgs(new J1939Name(name), msg.Src);
				externalEventBufferService.ProvideBufferedEvent(new BufferedEvent{AdditionalEventInfo = "AddressClaimed", EventArgObject = eventArgs,SenderType = typeof(IJ1939NetworkManager)});
				AddressClaimedUnbuffered?.Invoke(this, eventArgs);
				
				// Source 254 is the null address, used when a node could not claim one, so it
				// cannot collide with ours.
				if(msg.Src != 254) // null address
				{
					busClients.CheckAndSetClientAddress();

					if(busClients.IsAddressChanged) // if we were wiser than the other, we should have message changes
					{
						logger.Debug(TAG, "Address was conflict. Old address: 0x" + busClients.OldAddress.ToString("X2") + " New address: 0x" + busClients.Address.ToString("X2"), LoggerType.Network);
					}
					else if(name.Value == busClients.Name.Value)
					{
						logger.Error(TAG, "Detected same name on the bus.", LoggerType.Network);
					}
					else if((name.Value > busClients.Name.Value) &&  (msg.Src == busClients.Address))
					{
						logger.Error(TAG, "Address conflict. Clients prio is higher so generate no new address. Fire request for address claim to check address conflict.", LoggerType.Network);
						await SendAddressClaimedConflictedAsync().ConfigureAwait(false);
					}
				}
			}
			else
			{
				// Any other PGN sent from our own source address means another node is using it.
				// Our claim is re-sent unconditionally.
				if(msg.Src == busClients.Address)
				{
					logger.Error(TAG, "Address violation recognized. Send own ACL", LoggerType.Network);
					await SendAddressClaimedConflictedAsync().ConfigureAwait(false);
				}
			}
		}

		/// <summary>
		/// Delivers buffered events. Events that share an argument type are told apart by the
		/// AdditionalEventInfo string, which must match the strings passed to ProvideBufferedEvent.
		/// </summary>
		private void ProcessBufferedMessage(BufferedEvent bufferedEvent)
		{
			if(bufferedEvent.EventArgObject is AddressClaimDoneEventArgs addressClaimDoneEventArgs)
			{
				AddressClaimDone?.Invoke(this, addressClaimDoneEventArgs);
				return;
			}
			if(bufferedEvent.EventArgObject is NameAddressEventArgs nameAddressEventArgs)
			{
				if(bufferedEvent.AdditionalEventInfo == "AddressClaimed")
				{
					AddressClaimed?.Invoke(this, nameAddressEventArgs);
				}
				else
				{
					ClientAddressChanged?.Invoke(this, nameAddressEventArgs);
				}
				return;
			}
			if(bufferedEvent.EventArgObject is AddressEventArgs addressEventArgs)
			{
				if(bufferedEvent.AdditionalEventInfo == "AddressConflict")
				{
					AddressConflict?.Invoke(this, addressEventArgs);
				}
				else
				{
					RequestForAddressClaim?.Invoke(this, addressEventArgs);
				}
			}
		}
		/// <summary>
		/// (Re-)Start the AddressClaimTimer.
		/// </summary>
		private void RestartAddressClaimTimer()
		{
			// Reset before restarting, so waiters in SendRequestForAddressClaimAsync block until
			// this round's timer decides.
			waitforAddressClaimingResetEvent.Reset();
			claimingAddressTimer.Stop();
			claimingAddressTimer.Start();
		}
		
		private async Task SendAddressClaimedAsync() // J1939-81
		{
			// Skips sending while a round is open, so duplicate triggers within the ACL_WAIT
			// window produce one claim.
			if(claimingAddress == false)
			{
				var data = busClients.Name.Bytes;
				claimingAddress = true;

				logger.Info(TAG, "Send Address claimed: 0x" + busClients.Address.ToString("X2"), LoggerType.Network);
				try
				{
					var msg = new J1939Message
					{
							Data = data,
							Prio = PRIO,
							Pgn = ACL_PGN,
							Dest = 0xFF,
							Src = busClients.Address
					};
					await j1939BaseClient.SendMessageAsync(msg).ConfigureAwait(false);
				}
				catch(ZenvabexBusException exception)
				{
					// if we have an error, just log it and do normal processing because we need to check address conflict.
					logger.Error(TAG, "" + exception, LoggerType.Network);
				}
				
				if(busClients.IsAddressChanged)
				{
					var eventArgs = new NameAddressEventArgs(busClients.Name, busClients.Address);
					externalEventBufferService.ProvideBufferedEvent(new BufferedEvent{AdditionalEventInfo = "ClientAddressChanged", EventArgObject = eventArgs, SenderType = typeof(IJ1939NetworkManager)});
					ClientAddressChangedUnbuffered?.Invoke(this, eventArgs);
					// Recorded only after the change is reported, so IsAddressChanged does not
					// raise the same change twice.
					busClients.RememberActualAddressAsOldAddress();
				}
				RestartAddressClaimTimer();
			}
		}
		
		private async Task SendAddressClaimedConflictedAsync()
		{
			// Set unconditionally to bypass the claimingAddress guard. Send exceptions are reported
			// here and clear the flag, so the timer is restarted only when the send succeeds.
			claimingAddress = true; // only retry if all outgoingmessages succeed
			var msg = new J1939Message
			{
					Data = busClients.Name.Bytes,
					Prio = PRIO,
					Pgn = ACL_PGN,
					Dest = 0xFF,
					Src = busClients.Address
			}; 
			logger.Info(TAG, "Send Address claimed2: 0x" + busClients.Address.ToString("X2"), LoggerType.Network);
			try
			{
				await j1939BaseClient.SendMessageAsync(msg).ConfigureAwait(false);
			}
			catch(Exception exception)
			{
				claimingAddress = false;
				errorProvider.Provide(exception);
				return;
			}
			RestartAddressClaimTimer();
		}
		#endregion
	}
}
