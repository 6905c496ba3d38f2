// Stand-in for the activity half of Android.App.Application: the registered IActivityLifecycleCallbacks that every
// activity's lifecycle reports to, and the trim-memory signal to the registered component callbacks.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    public partial class Application
    {
        // TODO(core): the brief gives IActivityLifecycleCallbacks to core; move it to Core/App.cs if core adds it.
        public interface IActivityLifecycleCallbacks : IJavaObject
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityDestroyed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            void OnActivityStarted(Activity activity);
            void OnActivityStopped(Activity activity);
        }

        readonly List<IActivityLifecycleCallbacks> activityCallbacks = new List<IActivityLifecycleCallbacks>();

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
        {
            lock (activityCallbacks)
            {
                activityCallbacks.Add(callback);
            }
        }

        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
        {
            lock (activityCallbacks)
            {
                activityCallbacks.Remove(callback);
            }
        }

        internal void TellActivityCallbacks(Action<IActivityLifecycleCallbacks> call)
        {
            List<IActivityLifecycleCallbacks> callbacks;
            lock (activityCallbacks)
            {
                callbacks = activityCallbacks.ToList();
            }
            callbacks.ForEach(call);
        }

        internal void TellComponentCallbacks(TrimMemory level)
        {
            List<IComponentCallbacks> callbacks;
            lock (ComponentCallbacks)
            {
                callbacks = ComponentCallbacks.ToList();
            }
            foreach (var callback in callbacks.OfType<IComponentCallbacks2>())
            {
                callback.OnTrimMemory(level);
            }
        }
    }
}
