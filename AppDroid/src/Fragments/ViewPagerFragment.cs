using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Lib.Common;
using Lib.Common.Contracts;
using System;
using Fragment = Android.Support.V4.App.Fragment;

namespace App.Droid.Fragments
{
    /// <summary>
    /// Base for the pager tabs; it tracks the tab icon colour and active state.
    /// </summary>
    public class ViewPagerFragment : Fragment
    {
        protected MainActivity context;
        protected View currentView;

        public ImageView IconView { get; set; }

        public View TabView { get; set; }

        public bool Active { get; set; }

        public bool Searchable { get; set; }

        public Color InactiveColor { get; set; }

        public Color ActiveColor { get; set; }

        protected string Language { get; set; }

        public ViewPagerFragment() : base()
        {
        }

        public ViewPagerFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override void OnAttach(Activity activity)
        {
            // Both attach paths end in OnRealAttach, so subclasses set themselves up there.
            OnRealAttach(activity);
            base.OnAttach(activity);
        }

        public virtual void OnAttach(Context context)
        {
            OnRealAttach((Activity)context);
        }

        public virtual void OnRealAttach(Activity activity)
        {
            this.context = (MainActivity)activity;
            // Retained instances keep currentView across configuration changes, which lets
            // OnCreateView reuse it.
            this.RetainInstance = true;
        }

        public override void OnStart()
        {
            base.OnStart();
        }

        /// <summary>
        /// Highlights the icon in the tabbutton with the accent color if the fragment is the active fragment in the viewpager
        /// Registers this fragment as the current activated fragment.
        /// </summary>
        public virtual void SetActive()
        {
            // Only one Fragment is registered at a time; the previous one is removed first.
            IoC.Current.Unregister<Fragment>();
            IoC.Current.Register<Fragment>(this);
            // IconView must be set before the first SetActive or SetInactive that changes state.
            if (!Active)
            {
                IconView.SetColorFilter(ActiveColor);
                Active = true;
            }
        }

        /// <summary>
        /// Highlights the icon in the tabbutton with the text color if the fragment is not the active fragment in the viewpager
        /// </summary>
        public virtual void SetInactive()
        {
            if (Active)
            {
                IconView.SetColorFilter(InactiveColor);
                Active = false;
            }
        }

        public virtual void SearchChanged(string text)
        {

        }

        public virtual void IsSearchable(bool value)
        {
            Searchable = value;
        }
    }
}
