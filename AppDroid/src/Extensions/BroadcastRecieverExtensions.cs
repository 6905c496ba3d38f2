using Android.App;
using Android.Content;
using System.Collections.Generic;
using System.Linq;

namespace App.Droid.Extensions
{
    /// <summary>
    /// For more clear code when making a broadcast reciever
    /// </summary>
    public static class BroadcastRecieverExtensions
    {
        /// <summary>
        /// Registers a broadcast Reciever to the given action
        /// </summary>
        /// <param name="broadcastReceiver">The broadcast reciever that is listening</param>
        /// <param name="action">The action that the broadcast reciever will listen to</param>
        public static void Register(this BroadcastReceiver broadcastReceiver, string action)
        {
            // No categories means the filter matches on the action alone.
            Register(broadcastReceiver, action, null);
        }

        /// <summary>
        /// Registers a broadcast Reciever to the given action and to the given categories of that action
        /// </summary>
        /// <param name="broadcastReceiver">The broadcast reciever that is listening</param>
        /// <param name="action">The action that the broadcast reciever will listen to</param>
        /// <param name="categories">The categories of the action that the broadcast reciever will listen to (optional)</param>
        public static void Register(this BroadcastReceiver broadcastReceiver, string action, List<string> categories)
        {
            var filter = new IntentFilter(action);
            if (categories != null && categories.Any())
            {
                foreach (var category in categories)
                {
                    filter.AddCategory(category);
                }
            }

            // Registered on the application context, so it outlives any single activity and must
            // be unregistered there.
            Application.Context.RegisterReceiver(broadcastReceiver, filter);
        }
    }
}
