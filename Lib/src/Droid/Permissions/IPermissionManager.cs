using Android.Content.PM;
using Android.Runtime;
using Android.Support.V4.App;
using System;

namespace Lib.Droid.Permissions
{
    /// <summary>
    /// Wraps Android runtime permissions; PermissionsResult is meant to be called from the
    /// fragment's permission result callback.
    /// </summary>
    public interface IPermissionManager
    {
        bool HasPermission(string permission);
        /// <summary>
        /// The answer arrives later through PermissionsResult, not as a return value.
        /// </summary>
        void AskPermission(Fragment fragment, string permission);
        void PermissionsResult(Fragment fragment, string[] permissions, [GeneratedEnum] Permission[] grantResults);
        void PermissionCheck(Fragment fragment, string permission);
        /// <summary>
        /// Perform an action after we receive permission to do so.
        /// </summary>
        /// <param name="permission">The permission which we requested</param>
        /// <param name="action">The action to perform when permission is granted</param>
        void AddPostPermissionAction(string permission, Action action);
    }
}
