/*
 * Serves a fixed array of ViewPagerFragment pages to the pager and tracks which page is active.
 * The first page is active from construction. OnPageSelected, meant for the pager's PageSelected
 * event, deactivates every page, activates the chosen one and then runs PageSelectedCallback.
 */
using Android.Support.V4.App;
using Android.Support.V4.View;
using System;

namespace App.Droid.Fragments
{
    public class ViewPagerFragmentAdapter : FragmentPagerAdapter
    {
        ViewPagerFragment[] fragments;

        public Action PageSelectedCallback { get; set; }

        public ViewPagerFragment ActiveFragment { get; private set; }

        public ViewPagerFragmentAdapter(FragmentManager fm, ViewPagerFragment[] fragments) : base(fm)
        {
            this.fragments = fragments;

            if (Count > 0)
            {
                ActiveFragment = this.fragments[0];
            }
        }

        public override int Count
        {
            get { return fragments.Length; }
        }

        public override Fragment GetItem(int position)
        {
            return fragments[position];
        }

        /// <summary>
        /// All pages are set inactive before the selected one is activated, so only one icon keeps
        /// the active colour. The callback runs after ActiveFragment is updated.
        /// </summary>
        public void OnPageSelected(object sender, Android.Support.V4.View.ViewPager.PageSelectedEventArgs args)
        {
            for (int i = 0; i < this.Count; i++)
            {
                fragments[i].SetInactive();
            }

            fragments[args.Position].SetActive();
            ActiveFragment = fragments[args.Position];

            if (PageSelectedCallback != null)
            {
                PageSelectedCallback();
            }
        }
    }
}
