using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;

namespace Lib.Droid
{
    /// <summary>
    /// Broadcast receiver that hands each result to every subscribed callback; adding the same
    /// delegate twice registers it once.
    /// </summary>
    public abstract class AndroidCallbackReceiver<T> : BroadcastReceiver
    {
        public HashSet<Action<T>> callbacks;

        public AndroidCallbackReceiver()
        {
            this.callbacks = new HashSet<Action<T>>();
        }

        public void AddCallback(Action<T> callback)
        {
            lock(callbacks)
            {
                callbacks.Add(callback);
            }
        }

        public void RemoveCallback(Action<T> callback) 
        {
            lock (callbacks)
            {
                callbacks.Remove(callback);
            }
        }

        public void PostCallbacks(T callbackResult)
        {
            // Iterates over a copy so callbacks may add or remove subscribers while being called
            // without breaking the loop; the copy is taken under the same lock as those changes.
            List<Action<T>> callbacks;
            lock (this.callbacks)
            {
                callbacks = this.callbacks.ToList();
            }

            foreach(var callback in callbacks)
            {
                callback(callbackResult);
            }
        }
    }

}
