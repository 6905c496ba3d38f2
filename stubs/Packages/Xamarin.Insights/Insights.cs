// Stand-in for the Xamarin Insights crash-reporting library (Insights.Initialize, Insights.Report):
// nothing is sent anywhere; reports are written to the standard error stream.
using System;
using Android.Content;

namespace Xamarin
{
    public static class Insights
    {
        public static void Initialize(string apiKey, Context appContext, bool reportJavaCrashes)
        {
            Console.Error.WriteLine("Insights: initialized");
        }

        public static void Report(Exception exception)
        {
            Console.Error.WriteLine("Insights: report " + exception);
        }
    }
}
