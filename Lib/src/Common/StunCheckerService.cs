/*
 * Measures packet loss from time to time with SDK stun checks and reports a NetworkQuality to
 * every registered handler. StartStunChecks resets both timers and arms a one-shot 600 ms delay.
 * When that delay fires, it reads thresholds from device-management parameters, runs a first check
 * and starts the repeating timer, whose interval is the detect timeout in seconds. Each check runs
 * on a thread-pool thread and is tracked by its Guid until its result returns. Only results newer
 * than the last reported one reach the handlers.
 */
using System.Threading;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using Lib.Common;
using Lib.Common.Settings;
using Lib;
using System.Net.Sockets;

namespace Lib.Common
{
	public class StunCheckerService: IStunCheckerService
	{
		private IGalvorioSDK galvorioSDK;
		private System.Timers.Timer stunTimer;
		private System.Timers.Timer delayedStartTimer;
		private HashSet<Action<NetworkQuality>> callbacks;
		private ConcurrentDictionary<Guid, Galvorio.StunCheck> stunChecks;
		/// <summary>
		/// StartedAt of the last reported check; results from checks that started earlier are
		/// dropped, so a slow check cannot overwrite a newer one.
		/// </summary>
		private DateTime lastStunCheck;
		/// <summary>
		/// Set by StopStunChecks and cleared by StartStunChecks, both under the stunTimer lock.
		/// </summary>
		private bool stopped;

		private int detectTimeout             = 60;
		private int tresholdPacketlossGood    = 3;
		private int tresholdPacketlossAverage = 10;


		public StunCheckerService()
		{
			galvorioSDK = IoC.Current.Resolve<IGalvorioSDK>();
			callbacks = new HashSet<Action<NetworkQuality>>();
			stunChecks = new ConcurrentDictionary<Guid, Galvorio.StunCheck>();
			stunTimer = new System.Timers.Timer();
			stunTimer.Elapsed += (s, e) => {
                Logger.Writeline("Firing stun check");
				StartStunCheck();
			};
			this.lastStunCheck = DateTime.MinValue;
			this.stunTimer.Interval = this.detectTimeout * 1000; // convert from seconds to milliseconds
			this.stunTimer.AutoReset = true;

			this.delayedStartTimer = new System.Timers.Timer();
			this.delayedStartTimer.Interval = 600; // As per HW request, see ticket
			this.delayedStartTimer.AutoReset = false;
			this.delayedStartTimer.Elapsed += DelayedStartStunCheck;
		}

		private void DelayedStartStunCheck(object sender, ElapsedEventArgs e)
		{
			UpdateDMParameters();
			StartStunCheck();
			// Under the lock that StopStunChecks takes, so a stop during this handler holds.
			lock (stunTimer) if (!stopped) stunTimer.Start();
		}

		private void HandleStunCheckFinished(Guid guid)
		{
            Galvorio.StunCheck check;
			if (stunChecks.TryGetValue(guid, out check))
			{
                bool finished = true;
				// Example: a check started 5 seconds after lastStunCheck is handled, while one
				// started 5 seconds before it is discarded.
				if (check.StartedAt > this.lastStunCheck)
				{
					if (check.Packetloss == 100 && check.Runs == 1)
					{
						// First Stuncheck gives incorrect result. So do another Stuncheck.
						check.CalculatePacketLoss(HandleStunCheckFinished);
                        // The rerun keeps the same Guid, so the entry must stay in stunChecks for
                        // the second callback to find it.
                        finished = false;
					}
					else
					{
						HandleStunPacketLoss(check.Packetloss);


						this.lastStunCheck = check.StartedAt;
					}
				}

				if (finished && stunChecks.ContainsKey(guid)) {
					stunChecks.TryRemove(guid, out _);
				}
			}
		
        }


		private void HandleStunPacketLoss(int packetLoss)
		{
			var quality = NetworkQuality.BAD;
			// Example with the default thresholds 3 and 10: a loss of 2 is GOOD, 7 is MEDIOCRE, 25
			// is BAD and 100 is NO_CONNECTION; GOOD is tested before the 100 case.
			if (packetLoss <= tresholdPacketlossGood)
			{
				quality = NetworkQuality.GOOD;
			}
			else if (packetLoss == 100)
			{
				quality = NetworkQuality.NO_CONNECTION;
			}
			else if (packetLoss <= tresholdPacketlossAverage)
			{
				quality = NetworkQuality.MEDIOCRE;
			}

			foreach (var callback in callbacks) {
				callback.Invoke(quality);
			}
		}

		public void RegisterQualityHandler(Action<NetworkQuality> callback)
		{
			// Handlers are kept in a HashSet, so registering the same delegate twice has no
			// further effect.
			callbacks.Add(callback);
		}

		public void UnregisterQualityHandler(Action<NetworkQuality> callback)
		{
			callbacks.Remove(callback);
		}

		public void StartStunChecks()
		{
			this.stunTimer.Stop();
			this.delayedStartTimer.Stop();
			lock (stunTimer) stopped = false;
			this.delayedStartTimer.Start();
		}

		private void StartStunCheck()
		{

            System.Threading.ThreadPool.QueueUserWorkItem((s) =>
            {
                try {
                    Galvorio.StunCheck check = new Galvorio.StunCheck();
                    stunChecks.TryAdd(check.Guid, check);
                    check.CalculatePacketLoss(HandleStunCheckFinished);
                } catch (SocketException) {
                    // A socket failure restarts the whole cycle, including the timer reset and the
                    // 600 ms delay.
                    StartStunChecks();
                }
            });

		}

		public void StopStunChecks()
		{
			lock (stunTimer) { stopped = true; this.stunTimer.Stop(); }
			this.delayedStartTimer.Stop();
		}

		private void UpdateDMParameters()
		{
			// A failed lookup or parse keeps the earlier values. Because the interval is updated
			// right after the timeout is read, a failure on a threshold can leave the new interval
			// in place with the old thresholds.
			try
			{
				this.detectTimeout = int.Parse(this.galvorioSDK.GetDMParameter(Constants.DM_QOS_DETECT_TIMEOUT));
				this.stunTimer.Interval = this.detectTimeout*1000; // convert from seconds to milliseconds
				this.tresholdPacketlossGood = int.Parse(this.galvorioSDK.GetDMParameter(Constants.DM_QOS_GOOD_PKTLOSS));
				this.tresholdPacketlossAverage = int.Parse(this.galvorioSDK.GetDMParameter(Constants.DM_QOS_AVERAGE_PKTLOSS));
			}
			catch (Exception)
			{
			}
		}
	}
}
