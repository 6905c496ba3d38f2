/*
 * Shows a message on a View with an Action<View> handler; HideSnackbar takes no argument.
 */
using Android.Views;
using System;

namespace Lib.Droid.Permissions
{
    public interface ISnackbarHelper
    {
        void ShowSnackbar(View view, string message, Action<View> action);
        void HideSnackbar();
    }
}
