/*
 * Simulates a network-quality checker. After StartStunChecks, a one-shot 600 ms timer sends the
 * first update and then starts a 30-second repeating timer, and each update hands
 * MockBehavior.StunCheckQuality to every registered handler. A stopped flag, read and written
 * under a lock on stunTimer, keeps a late delayed-start tick from restarting checks after
 * StopStunChecks.
 */
using System;
using System.Collections.Generic;
using System.Timers;

namespace Lib.Common
{
    public class MockStunCheckerService : IStunCheckerService
    {
        /// <summary>
        /// A HashSet, so a delegate registered twice still receives each update only once.
        /// </summary>
        private HashSet<Action<NetworkQuality>> callbacks;
        private Timer stunTimer;
        private Timer delayedStartTimer;
        private bool stopped;

        public MockStunCheckerService()
        {
            callbacks = new HashSet<Action<NetworkQuality>>();

            stunTimer = new Timer();
            stunTimer.Elapsed += new ElapsedEventHandler((s, e) =>
            {
                Logger.Writeline("Firing stun check");
                SendQualityUpdate();
            });
            stunTimer.Interval = 30000;
            stunTimer.AutoReset = true;

            delayedStartTimer = new Timer();
            // The first quality update comes 600 ms after StartStunChecks, then repeats every 30
            // seconds.
            delayedStartTimer.Interval = 600;
            delayedStartTimer.AutoReset = false;
            delayedStartTimer.Elapsed += DelayedStartStunCheck;
        }

        void DelayedStartStunCheck(object sender, ElapsedEventArgs e)
        {
            SendQualityUpdate();
            // Under the lock that StopStunChecks takes, so a stop during this handler holds.
            lock (stunTimer) if (!stopped) stunTimer.Start();
        }

        public void RegisterQualityHandler(Action<NetworkQuality> callback)
        {
            callbacks.Add(callback);
        }

        public void StartStunChecks()
        {
            // Stopping both timers first means a repeated start restarts the sequence instead of
            // overlapping it.
            stunTimer.Stop();
            delayedStartTimer.Stop();

            // Clearing the flag before the delay timer starts lets the next DelayedStartStunCheck
            // start the repeating timer.
            lock (stunTimer) stopped = false;
            delayedStartTimer.Start();
        }

        public void StopStunChecks()
        {
            lock (stunTimer) { stopped = true; stunTimer.Stop(); }
            delayedStartTimer.Stop();
        }

        public void UnregisterQualityHandler(Action<NetworkQuality> callback)
        {
            callbacks.Remove(callback);
        }

        private void SendQualityUpdate()
        {
            foreach (Action<NetworkQuality> callback in callbacks)
            {
                // Every handler gets the same value read from MockBehavior, so the reported
                // quality is set there and not computed here.
                callback.Invoke(MockBehavior.StunCheckQuality);
            }
        }
    }
}
