using System;

namespace Example
{
    /// <summary>
    /// Starts the app on the device stand-in; each line read is a device command (screen, tap, type...).
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            new AndroidStub.Device(typeof(App.Droid.MainApplication).Assembly).Run(Console.In, Console.Out);
        }
    }
}
