/*
 * Gives the shared Talbetor service facts about the device: app version name, brand, model, OS
 * version and locale language, each read fresh from the Android platform on every access.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Lib.Common;
using Java.Util;

namespace Lib.Droid
{
	public class AndroidTalbetorService : TalbetorService
	{
		public override string AppVersion {
			get {
				// Looks up this package's own info with no flags, so only the basic fields,
				// including VersionName, are filled.
				return Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, 0).VersionName;
			}
		}

		public override string Brand { 
			get {
				return Build.Brand;
			} 
		}

		public override string Model {
			get {
				return Build.Model;
			}
		}

		public override string OsVersion {
			get {
				// Prefixes the release string with "Android " so the value names the platform as
				// well.
				return "Android " + Build.VERSION.Release;
			}
		}

		protected override string GetDeviceLanguage ()
		{
			return Locale.Default.Language;
		}

	}
}
