/*
 * Handles Android runtime permission requests for fragments. AskPermission marks each permission
 * as asked in memory and requests it with request code 0; PermissionCheck asks for a missing
 * permission the first time or, on later checks, shows a translated snackbar rationale whose
 * action asks again. PermissionsResult, fed from the fragment's result handler, runs any action
 * queued by AddPostPermissionAction once that permission is granted and drops the action whatever
 * the outcome.
 */
using System;
using System.Collections.Generic;
using Android;
using Android.Content;
using Android.Content.PM;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Views;
using Lib.Common;
using Lib.Common.Contracts;

namespace Lib.Droid.Permissions
{
    public class PermissionManager : IPermissionManager
    {
        private Context context;
        /// <summary>
        /// In memory only, so a new instance or a process restart forgets which permissions were
        /// asked.
        /// </summary>
        private Dictionary<string, bool> askedPermissions;
        /// <summary>
        /// One pending action per permission; a second AddPostPermissionAction for the same
        /// permission before the first is consumed throws, since Dictionary.Add rejects duplicate
        /// keys.
        /// </summary>
        private Dictionary<string, Action> permissionActions;
        private ISnackbarHelper snackbarHelper;
        private ITranslationService translator;

        public PermissionManager()
        {
            translator = IoC.Current.Resolve<ITranslationService>();
            askedPermissions = new Dictionary<string, bool>();
            permissionActions = new Dictionary<string, Action>();
            snackbarHelper = IoC.Current.Resolve<ISnackbarHelper>();
        }
        /// <summary>
        /// Re-resolves the Context on every check so the current one is used.
        /// </summary>
        public bool HasPermission(string permission)
        {
            RefreshContext();
            return ContextCompat.CheckSelfPermission(context, permission) == Permission.Granted;
        }

        public void AskPermission(Fragment fragment, string permission)
        {
            AskPermission(fragment, new string[] { permission });
        }

        /// <summary>
        /// Not granted and never asked leads to a request; asked before leads to a rationale only
        /// when Android says to show one, so nothing happens once the user has chosen not to be
        /// asked again.
        /// </summary>
        public void PermissionCheck(Fragment fragment, string permission)
        {
            if (!HasPermission(permission))
            {
                if (!HasAskedPermissionBefore(permission))
                {
                    AskPermission(fragment, permission);
                }
                else
                {
                    if (fragment.ShouldShowRequestPermissionRationale(permission))
                    {
                        ShowPermissionRationale(fragment, permission);
                    }
                }
            }
        }

        public void PermissionsResult(Fragment fragment, string[] permissions, [Android.Runtime.GeneratedEnum] Permission[] grantResults)
        {
            // Indexes grantResults alongside permissions, matching the parallel arrays Android
            // supplies.
            for (int i = 0; i < permissions.Length; i++)
            {
                if (grantResults[i] == Permission.Denied)
                {
                    if (fragment.ShouldShowRequestPermissionRationale(permissions[i]))
                    {
                        ShowPermissionRationale(fragment, permissions[i]);
                    }
                }
                else
                {
                    if (permissionActions.ContainsKey(permissions[i]))
                    {
                        permissionActions[permissions[i]]();
                    }
                }
                // Removed on grant and denial alike, so a retry after denial needs its action
                // added again.
                permissionActions.Remove(permissions[i]);
            }
        }

        /// <summary>
        /// Only contacts, microphone, call log writing and call phone have rationales; any other
        /// permission shows nothing. The snackbar action calls AskPermission again, which re-marks
        /// the permission as asked.
        /// </summary>
        private void ShowPermissionRationale(Fragment fragment, string permission)
        {
            switch (permission)
            {
                case Manifest.Permission.ReadContacts:
                    snackbarHelper.ShowSnackbar(fragment.View, translator.GetString("rationale_contacts"), (view) => AskPermission(fragment, permission));
                    break;
                case Manifest.Permission.RecordAudio:
                    snackbarHelper.ShowSnackbar(fragment.View, translator.GetString("rationale_microphone"), (view) => AskPermission(fragment, permission));
                    break;
                case Manifest.Permission.WriteCallLog:
                    snackbarHelper.ShowSnackbar(fragment.View, translator.GetString("rationale_recents"), (view) => AskPermission(fragment, permission));
                    break;
                case Manifest.Permission.CallPhone:
                    snackbarHelper.ShowSnackbar(fragment.View, translator.GetString("rationale_callphone"), (view) => AskPermission(fragment, permission));
                    break;
            }
        }

        /// <summary>
        /// Request code 0 is used for every request, so results cannot be told apart by code.
        /// </summary>
        public void AskPermission(Fragment fragment, string[] permissions)
        {
            foreach (string permission in permissions)
            {
                askedPermissions[permission] = true;
            }
            fragment.RequestPermissions(permissions, 0);
        }

        /// <summary>
        /// True once AskPermission has run for the permission in this instance, whatever the user
        /// answered.
        /// </summary>
        public bool HasAskedPermissionBefore(string permission)
        {
            if (askedPermissions.ContainsKey(permission))
            {
                return true;
            }
            return false;
        }

        private void RefreshContext()
        {
            context = IoC.Current.Resolve<Context>();
        }

        public void AddPostPermissionAction(string permission, Action action)
        {
            permissionActions.Add(permission, action);
        }
    }
}
