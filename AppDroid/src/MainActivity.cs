/*
 * Hosts the main screen: a four-tab ViewPager with keypad, recents, favorites and contacts
 * fragments, plus an action-bar search field that forwards its text to whichever fragment is
 * active. OnCreate builds the pager and then handles tel view, dial and call-button intents by
 * cleaning the number and handing it to the keypad fragment. The options menu reads the adapter's
 * active fragment, so it relies on SetupViewPager having run in OnCreate. Each page switch resets
 * the search and reapplies its visibility. Key releases go to the keypad while it is the active
 * page.
 */
using System;
using Android.App;
using Lib.Common;
using Lib.Droid;
using AndroidViews = Android.Views;
using AndroidWidgets = Android.Widget;
using AndroidSupport = Android.Support;
using App.Droid.Fragments;
using App.Droid.Utilities;
using Android.Media;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Content.PM;
using Android.Support.V7.AppCompat;
using Android.Content;
using Android.Content.Res;
using Android.Views;
using App.Droid.Activities.MainApplication.Menu;
using App.Droid.Activities.Shared;
using Android.Views.InputMethods;
using Lib.Common.Settings;

namespace App.Droid
{
	/// <summary>
	/// Declaring screen-size and orientation changes keeps the activity alive on rotation, so
	/// OnCreate does not run again. The intent filters route tel view and dial intents and the call
	/// actions to this activity.
	/// </summary>
	[Activity(Name = "be.dalrevel.talbetor.MainActivity", MainLauncher = false,
	ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
	[IntentFilter(new[] { "android.intent.action.VIEW", "android.intent.action.DIAL" },
		Categories = new[] { "android.intent.category.DEFAULT", "android.intent.category.BROWSABLE" },
		DataScheme = "tel")]
	[IntentFilter(new[] { "android.intent.action.NEW_OUTGOING_CALL", "android.intent.action.CALL_BUTTON", "android.intent.action.CALL" },
		Categories = new[] { "android.intent.category.DEFAULT" })]
	public class MainActivity : BaseActivity
	{
		AndroidSupport.V4.View.ViewPager viewPager;
		ViewPagerFragmentAdapter viewPagerAdapter;

		SearchView searchView;
		IMenuItem searchItem;
		ISettingsManager settingsManager;
		AndroidWidgets.EditText searchText;
		AndroidWidgets.ImageView searchCloseButton;

		// Holds four slots. Index 0 must hold a KeypadFragment, because OnCreate casts it with as
		// and uses the result without a null check. Indices 1 to 3 hold recents, favorites and
		// contacts.
		public ViewPagerFragment[] Fragments;

		protected override void OnCreate(Android.OS.Bundle bundle)
		{
			// The array is allocated only when it is missing, so an array assigned before OnCreate
			// is kept and SetupViewPager reuses any slots already filled.
			if (Fragments == null)
			{
				Fragments = new ViewPagerFragment[4];
			}

			base.OnCreate(bundle);
		    settingsManager = IoC.Current.Resolve<ISettingsManager>(); 
			SetContentView(Resource.Layout.MainLayout);
			this.SetupActionBarLogo();

			SetupViewPager();


			// CALL_BUTTON is accepted with any scheme, while VIEW and DIAL count only for tel
			// URIs. A null DataString ends OnCreate early, after the pager is already set up.
			if (Intent.Action == Android.Content.Intent.ActionCallButton || ((Intent.Action == Android.Content.Intent.ActionView || Intent.Action == Android.Content.Intent.ActionDial)
				&& Intent.Scheme == "tel"))
			{
				var dataString = Intent.DataString;
				if (dataString == null)
				{
					return;
				}
				// Example: the data string tel:123 becomes 123 before the helper cleans and
				// formats it.
				string phoneNumber = PhoneNumberHelper.CleanAndFormatToBelgiumPhoneNumber(dataString.Replace("tel:", ""));

				var keypadFragment = Fragments[0] as KeypadFragment;
				keypadFragment.IntentNumber = phoneNumber;
			}
		}

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			MenuInflater.Inflate(Resource.Menu.MainMenu, menu);

			searchItem = menu.FindItem(Resource.Id.search);
			searchItem.SetVisible(viewPagerAdapter.ActiveFragment.Searchable);

			//http://stackoverflow.com/questions/12922954/how-to-create-full-width-searchview
			var searchItemView = searchItem.ActionView;
			searchView = searchItemView.JavaCast<SearchView>();

			searchView.ClearFocus();

			// Example: on a display 1080 pixels wide, the search view may grow to 1080 - 300 = 780
			// pixels.
			this.searchView.MaxWidth = this.Resources.DisplayMetrics.WidthPixels - 300;
			searchView.QueryTextChange += OnSearchViewQueryTextChange;
			searchView.QueryTextSubmit += OnSearchViewQuerySubmit;

			searchView.Visibility = viewPagerAdapter.ActiveFragment.Searchable ? AndroidViews.ViewStates.Visible : AndroidViews.ViewStates.Invisible;

			// These are the inner text field and close button of the support SearchView. They are
			// looked up to hook editor and focus events and to swap the close icon.
			searchText = searchView.FindViewById<AndroidWidgets.EditText>(Resource.Id.search_src_text);
			searchText.EditorAction += OnSearchTextEditorAction;
			searchText.FocusChange += OnSearchTextFocusChange;

			searchCloseButton = searchView.FindViewById<AndroidWidgets.ImageView>(Resource.Id.search_close_btn);
			searchCloseButton.SetImageResource(Resource.Drawable.SearchCloseIconThin);

			return base.OnCreateOptionsMenu(menu);
		}

		// On the keyboard's search action, the keyboard is hidden and focus is dropped, and an
		// empty query also collapses the search view. Other editor actions are ignored.
		void OnSearchTextEditorAction(object sender, AndroidWidgets.TextView.EditorActionEventArgs e)
		{
			if (e.ActionId == ImeAction.Search)
			{
				DismissKeyboard();
				if (searchView != null)
				{
					searchView.ClearFocus();
				}
				if (String.IsNullOrEmpty(searchText.Text))
				{
					ResetSearchViewInstance();
                }
            }
		}

		// Hides the soft keyboard for the view that holds focus, and does nothing when no view has
		// focus.
		void DismissKeyboard()
		{
			var inputManager = (InputMethodManager)GetSystemService(Context.InputMethodService);
			if (inputManager != null && CurrentFocus != null)
			{
				inputManager.HideSoftInputFromWindow(CurrentFocus.WindowToken, HideSoftInputFlags.None);
			}
		}

		void OnSearchTextFocusChange(object sender, AndroidViews.View.FocusChangeEventArgs e)
		{
			// While the field has focus, the logo and title give way to an up arrow.
			// OnOptionsItemSelected handles that arrow as Home to leave search.
			SupportActionBar.SetDisplayUseLogoEnabled(!e.HasFocus);
			SupportActionBar.SetDisplayShowTitleEnabled(!e.HasFocus);
			SupportActionBar.SetDisplayHomeAsUpEnabled(e.HasFocus);
			// Losing focus with an empty field collapses the search; a non-empty query stays in
			// place.
			if (!e.HasFocus && searchText != null && String.IsNullOrEmpty(searchText.Text))
			{
				ResetSearchViewInstance();
			}
		}

		// Each known menu id is handled here and returns true. The Home case leaves search mode by
		// hiding the keyboard, removing the up arrow and clearing the query.
		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Resource.Id.settingsMenu:
					SetupSettingsMenuItem(item);
					return true;
				case Resource.Id.helpMenu:
					SetupHelpMenuItem(item);
					return true;
				case Resource.Id.aboutMenu:
					SetupAboutMenuItem(item);
					return true;
				case Resource.Id.qualityControlMenu:
					SetupQualityControlMenuItem(item);
					return true;
			    case Resource.Id.uploadFileMenu:
			        settingsManager.UploadLogs();
                    return true;
			    case Android.Resource.Id.Home:
					DismissKeyboard();
					SupportActionBar.SetDisplayHomeAsUpEnabled(false);
					ResetSearchViewInstance();
					return true;
				default:
					return base.OnOptionsItemSelected(item);
			}
		}

		void SetupAboutMenuItem(IMenuItem item)
		{
			StartActivity(typeof(AboutActivity));
		}

		void SetupQualityControlMenuItem(IMenuItem item)
		{
			StartActivity(typeof(QualityControlActivity));
		}

		void SetupHelpMenuItem(IMenuItem item)
		{
			StartActivity(typeof(HelpActivity));
		}

		void SetupSettingsMenuItem(IMenuItem item)
		{
			StartActivity(typeof(SettingsActivity));
		}

		// Runs on every page switch. It clears the current query and then shows or hides the
		// search item for the new page. Before the options menu exists, searchView is null and the
		// visibility is left unchanged.
		void ToggleSearchBar()
		{
			var searchable = viewPagerAdapter.ActiveFragment.Searchable;
			ResetSearchViewInstance();

			if (searchView != null)
			{
				if (searchable)
				{
					searchItem.SetVisible(true);
					searchView.Visibility = AndroidViews.ViewStates.Visible;
				}
				else
				{
					searchItem.SetVisible(false);
					searchView.Visibility = AndroidViews.ViewStates.Invisible;
				}
			}
		}

		// Empties the query, collapses the view to its icon and drops focus. It does nothing
		// before the menu has created the search view.
		public void ResetSearchViewInstance()
		{
			if (searchView != null)
			{
				searchView.SetQuery("", false);
				searchView.Iconified = true;
				searchView.ClearFocus();
			}
		}

		private void OnSearchViewQuerySubmit(object sender, SearchView.QueryTextSubmitEventArgs e)
		{
			viewPagerAdapter.ActiveFragment.SearchChanged(e.Query);
		}

		// Every change in the text goes to the active fragment, so its filtering follows each
		// keystroke as well as each submit.
		private void OnSearchViewQueryTextChange(object sender, SearchView.QueryTextChangeEventArgs e)
		{
			viewPagerAdapter.ActiveFragment.SearchChanged(e.NewText);

			// An empty query restores the thin close icon, untinted; any text tints it white.
			if (String.IsNullOrEmpty(e.NewText))
			{
				searchCloseButton.SetImageResource(Resource.Drawable.SearchCloseIconThin);
				searchCloseButton.ClearColorFilter();
			}
			else
			{
				searchCloseButton.SetColorFilter(Android.Graphics.Color.White);
			}
		}

		private void PageSwitched()
		{
			ToggleSearchBar();
		}

		// Fills any empty slot of Fragments and wires the adapter so that page selection calls
		// PageSwitched. It then gives each tab a custom header with its icon and the shared active
		// and inactive colors.
		private void SetupViewPager()
		{
			if (Fragments == null)
			{
				Fragments = new ViewPagerFragment[4];
			}

			viewPager = FindViewById<AndroidSupport.V4.View.ViewPager>(Resource.Id.viewpager);

			if (Fragments[0] == null)
			{
				Fragments[0] = new KeypadFragment();
			}

			if (Fragments[1] == null)
			{
				Fragments[1] = new RecentsFragment();
			}

			if (Fragments[2] == null)
			{
				Fragments[2] = new FavoritesFragment();
			}

			if (Fragments[3] == null)
			{
				Fragments[3] = new ContactsFragment();
			}

			viewPagerAdapter = new ViewPagerFragmentAdapter(this.SupportFragmentManager, Fragments);
			viewPagerAdapter.PageSelectedCallback = PageSwitched;
			viewPager.Adapter = viewPagerAdapter;
			viewPager.PageSelected += viewPagerAdapter.OnPageSelected;

			AndroidSupport.Design.Widget.TabLayout viewPagerTabs = FindViewById<AndroidSupport.Design.Widget.TabLayout>(Resource.Id.viewPagerTabs);
			viewPagerTabs.SetupWithViewPager(viewPager);

			var tabDrawables = new[]
			{
				Resources.GetDrawable(Resource.Drawable.KeypadIcon),
				Resources.GetDrawable(Resource.Drawable.RecentIcon),
				Resources.GetDrawable(Resource.Drawable.FavoriteIcon),
				Resources.GetDrawable(Resource.Drawable.ContactsIcon)
			};

			// Fragments and tabDrawables are indexed by tab position, so each one needs an entry
			// for every tab the layout reports.
			for (int i = 0; i < viewPagerTabs.TabCount; i++)
			{
				Fragments[i].TabView = AndroidViews.LayoutInflater.From(this).Inflate(Resource.Layout.TabHeader, null);
				Fragments[i].IconView = Fragments[i].TabView.FindViewById<AndroidWidgets.ImageView>(Resource.Id.TabHeaderIcon);
				Fragments[i].IconView.SetImageDrawable(tabDrawables[i]);
				Fragments[i].ActiveColor = Resources.GetColor(Resource.Color.TalbetorPrimaryRed);
				Fragments[i].InactiveColor = Resources.GetColor(Resource.Color.TalbetorPrimaryGray);

				viewPagerTabs.GetTabAt(i).SetCustomView(Fragments[i].TabView);
			}

			// The keypad tab's notification badge is hidden and the keypad is marked active, which
			// matches the pager's first page.
			Fragments[0].TabView.FindViewById(Resource.Id.NotificationBadge).Visibility = AndroidViews.ViewStates.Invisible;
			Fragments[0].SetActive();
		}

		// Each key release is passed to the keypad as its display label while the keypad page is
		// active. The base handler still runs for every key.
		public override bool OnKeyUp([Android.Runtime.GeneratedEnum] AndroidViews.Keycode keyCode, AndroidViews.KeyEvent e)
		{
			if (viewPagerAdapter.ActiveFragment is KeypadFragment)
			{
				((KeypadFragment)viewPagerAdapter.ActiveFragment).KeyPressed(e.DisplayLabel);
			}

			return base.OnKeyUp(keyCode, e);
		}
	}
}
