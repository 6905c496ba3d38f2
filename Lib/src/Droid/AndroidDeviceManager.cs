/*
 * Answers SIM, roaming and tablet questions about the device. The TelephonyManager is fetched
 * lazily on the first SIM or roaming query and reused afterwards.
 */
using System;
using Lib.Common.Contracts;
using Android.Telephony;
using Android.App;
using Android.Content.Res;

namespace Lib.Droid
{
    public class AndroidDeviceManager : IDeviceManager
    {
        TelephonyManager telephonyManager;
        public AndroidDeviceManager()
        {

        }

        public bool HasOperationalSimCard()
        {
            if (telephonyManager == null)
                telephonyManager = (TelephonyManager)Application.Context.GetSystemService(global::Android.Content.Context.TelephonyService);

            // Only the Ready state counts; an absent, locked or unknown SIM gives false.
            if (telephonyManager.SimState == SimState.Ready)
                return true;

            return false;
        }

        public bool HasSimCardPossibility()
        {
            if (telephonyManager == null)
                telephonyManager = (TelephonyManager)Application.Context.GetSystemService(global::Android.Content.Context.TelephonyService);

            // True when the platform has a telephony service to hand out.
            if (telephonyManager != null)
                return true;

            return false;
        }

        public bool IsRoaming()
        {
            if (telephonyManager == null)
                telephonyManager = (TelephonyManager)Application.Context.GetSystemService(global::Android.Content.Context.TelephonyService);

            // Anything other than the country code be also counts as roaming, for example nl on a
            // foreign network. The code is lowercased first, so BE counts as home too.
            return telephonyManager.IsNetworkRoaming || telephonyManager.NetworkCountryIso.ToLower() != "be";
        }

        public bool IsTablet()
        {
            // After masking the size bits, large and extra-large layouts count as tablets, while
            // small and normal ones do not.
            ScreenLayout screenLayout = Application.Context.Resources.Configuration.ScreenLayout & ScreenLayout.SizeMask;
            return screenLayout == ScreenLayout.SizeLarge || screenLayout == ScreenLayout.SizeXlarge;
        }
    }
}
