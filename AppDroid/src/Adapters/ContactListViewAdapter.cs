/*
 * Backs an alphabetical, sectioned contact list with a fast-scroll index, and dials a contact when
 * a row is tapped. The constructor loads all contacts or the favourites, sorted by name, as the
 * original set. SearchContacts narrows that set into the current list. After any change of list,
 * BuildDictionary rebuilds the flat row list (header strings mixed with Contact objects) and the
 * lookup tables that ISectionIndexer needs. Tapping a contact with one number calls it directly.
 * Several numbers open a popup whose dialogs are tracked on a stack until they are dismissed.
 */
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using App.Droid.ViewHolders;
using Lib.Common;
using Lib.Droid;
using System;
using System.Collections.Generic;
using System.Linq;

namespace App.Droid.Adapters
{
    public class ContactListViewAdapter : BaseAdapter, ISectionIndexer
    {
        /// <summary>
        /// Used to inflate rows and popups and as the owner of the dialogs.
        /// </summary>
        private Activity context;
        private List<Contact> contacts;
        /// <summary>
        /// The full loaded set. Every search filters from this, so one search never narrows
        /// another.
        /// </summary>
        private List<Contact> originalContacts;
        private Dictionary<string, List<Contact>> sectionContacts;
        /// <summary>
        /// The flat row model that the ListView sees. It holds a string for each section header,
        /// followed by that section's Contact objects.
        /// </summary>
        private List<object> allListItems;
        /// <summary>
        /// Maps each section letter to the row index of its header.
        /// </summary>
        private Dictionary<string, int> sectionIndexes;
        /// <summary>
        /// Maps each row index, header or contact, to the index of its section in the sections
        /// array.
        /// </summary>
        private Dictionary<int, int> sectionForPositionIndex;
        /// <summary>
        /// Holds the open popup dialogs so that a cancel or a number choice can dismiss them all.
        /// </summary>
        private Stack<AlertDialog> dialogs;
        private BitmapLruCache bitmaps;
        private string[] sections;
        private IContactsProvider contactsProvider;
        private ICallService callService;
        /// <summary>
        /// The phone-number adapter of the most recently opened popup. OnPhoneItemClick reads from
        /// it.
        /// </summary>
        private PhoneNumberListViewAdapter adapter;
        /// <summary>
        /// The last query applied. It starts as null, so a first SearchContacts(null) call changes
        /// nothing.
        /// </summary>
        private string LastQueryString;
        private List<Contact> filteredContacts;

        public ContactListViewAdapter(Activity context, bool loadFavorites = false)
        {
            this.context = context;

            // MaxMemory is in bytes, so dividing by 1024 gives kilobytes. One eighth of that is
            // passed as the cache size. For example, a 256 MB limit gives 262144 KB and a size of
            // 32768.
            int maxMemory = (int) (Java.Lang.Runtime.GetRuntime().MaxMemory() / 1024);
            bitmaps = new BitmapLruCache(maxMemory / 8);

            contactsProvider = IoC.Current.Resolve<IContactsProvider>();
            callService = IoC.Current.Resolve<ICallService>();

            originalContacts = loadFavorites ? GetAllFavorites() : GetAllContacts();

            contacts = originalContacts;
            dialogs = new Stack<AlertDialog>();

            BuildDictionary();
        }

        /// <summary>
        /// Filtering is a case-insensitive substring match on the display name; a null search
        /// matches every name. A repeat of the last query is skipped, so the first call with null
        /// is skipped too. Contacts with no name never match.
        /// </summary>
        public void SearchContacts(string search)
        {
            if (search != LastQueryString)
            {
                filteredContacts = originalContacts
                      .Where(o => o.DisplayName != null && o.DisplayName.ToLower().Contains((search ?? string.Empty).ToLower()))
                      .ToList();

                contacts = filteredContacts;
                BuildDictionary();
                this.NotifyDataSetChanged();
                LastQueryString = search;
            }
        }

        private void BuildDictionary()
        {
            // All four structures are replaced, not cleared, so old positions cannot mix into the
            // new layout.
            allListItems = new List<object>();
            sectionContacts = new Dictionary<string, List<Contact>>();
            sectionIndexes = new Dictionary<string, int>();
            sectionForPositionIndex = new Dictionary<int, int>();

            // The order matters: the later two steps read the section groups that the first step
            // fills.
            BuildDictionarySectionContacts();
            BuildDictionaryPositionForSection();
            BuildDictionarySectionForPosition();
        }

        private void BuildDictionarySectionForPosition()
        {
            // for each key in the dictionary
            for (int sectionIndex = 0; sectionIndex < sectionContacts.Keys.Count; sectionIndex++)
            {
                // get the key
                string key = sectionContacts.Keys.ToArray()[sectionIndex];
                // create the first position with a value of the index
                sectionForPositionIndex[allListItems.Count] = sectionIndex;
                // add the section header to the list
                allListItems.Add(key);

                // create the rest of the positions with the correct index
                for (int contactIndex = 0; contactIndex < sectionContacts[key].Count; contactIndex++)
                {
                    Contact contact = sectionContacts[key][contactIndex];
                    // Contact rows take the same section index as their header. For example,
                    // sections A: Alex, Anna and B: Bob give the rows [A, Alex, Anna, B, Bob] and
                    // the section indexes [0, 0, 0, 1, 1].
                    sectionForPositionIndex[allListItems.Count] = sectionIndex;
                    allListItems.Add(contact);
                }
            }
        }

        private void BuildDictionaryPositionForSection()
        {
            // create string array from keys
            sections = sectionContacts.Keys.ToArray();
            // create list from keys
            List<string> keys = new List<string>(sectionContacts.Keys);
            // The running row index of the next header.
            int offset = 0;

            // fill dictionary
            for (int i = 0; i < sectionContacts.Keys.Count; i++)
            {
                // make key position the start of the new list
                sectionIndexes.Add(keys[i], offset);
                // Skips past the header and this section's contacts. In the example A holds two
                // contacts, so A maps to 0 and B maps to 0 + 2 + 1 = 3.
                offset += sectionContacts[keys[i]].Count + 1;
            }
        }

        private void BuildDictionarySectionContacts()
        {
            if (this.contacts != null && this.sectionContacts != null)
            {
                foreach (Contact contact in this.contacts)
                {
                    // Contacts whose name is null or empty get no section and so never appear as
                    // rows.
                    if (contact.DisplayName != null && contact.DisplayName.Length > 0)
                    {
                        // Sections are keyed by the upper-cased first character. Names starting
                        // with "a" and "A" share one section, in the order the contacts arrive.
                        string firstLetter = contact.DisplayName[0].ToString().ToUpper();
                        if (!this.sectionContacts.ContainsKey(firstLetter))
                        {
                            this.sectionContacts[firstLetter] = new List<Contact>();
                        }

                        // add the contact to the list of contacts for a particular firstLetter key
                        this.sectionContacts[firstLetter].Add(contact);
                    }
                }
            }
        }

        public override int Count
        {
            get { return allListItems.Count; }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            // Contacts are returned directly. Any other row is a header string and is cast to
            // string before the conversion.
            if (typeof(Contact) == allListItems[position].GetType())
            {
                return (Java.Lang.Object)allListItems[position];
            }
            return (Java.Lang.Object)(string)allListItems[position];
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override int ViewTypeCount
        {
            get
            {
                // Two view types keep recycled header rows and contact rows apart, so each
                // convertView's Tag holds the matching view-holder type.
                return 2;
            }
        }

        public override int GetItemViewType(int position)
        {
            if (allListItems[position].GetType() == typeof(Contact))
            {
                // Contact rows are view type 1 and header rows are view type 0.
                return 1;
            }
            return 0;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (allListItems[position].GetType() == typeof(Contact))
            {
                return this.GetContactView(position, convertView, parent);
            }
            return this.GetContactHeaderView(position, convertView, parent);
        }

        private View GetContactHeaderView(int position, View convertView, ViewGroup parent)
        {
            View view;
            ContactHeaderViewHolder viewHolder;

            if (convertView != null)
            {
                view = convertView;
                viewHolder = (ContactHeaderViewHolder)view.Tag;
            }
            else
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.contact_header, parent, false);
                viewHolder = new ContactHeaderViewHolder(view);
                view.Tag = viewHolder;
            }

            viewHolder.HeaderName.Text = allListItems[position].ToString();
            return view;
        }

        private View GetContactView(int position, View convertView, ViewGroup parent)
        {
            View view;
            Contact contact = (Contact)allListItems[position];
            ContactItemViewHolder viewHolder;

            if (convertView != null)
            {
                view = convertView;
                viewHolder = (ContactItemViewHolder)view.Tag;
            }
            else
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.contact_listitem, parent, false);
                viewHolder = new ContactItemViewHolder(view);
                view.Tag = viewHolder;
            }

            viewHolder.ContactName.Text = contact.DisplayName;
            if (contact.PhotoUri != null)
            {
                var photo = bitmaps.Get(contact.PhotoUri);
                if (photo == null && contact.PhotoUri != null)
                {
                    // An ImageView that has not been laid out yet reports width 0. In that case a
                    // 150-pixel width is requested from the provider.
                    var width = viewHolder.Photo.Width == 0 ? 150 : viewHolder.Photo.Width;
                    var bitmap = contactsProvider.GetImageForContact(contact.PhotoUri, width);
                    if (bitmap != null)
                    {
                        bitmaps.Put(contact.PhotoUri, bitmap);
                    }
                }
                // The cache is read again after the Put. A failed load therefore still falls back
                // to the default avatar.
                photo = bitmaps.Get(contact.PhotoUri);
                if (photo == null)
                {
                    viewHolder.Photo.SetImageResource(Resource.Drawable.ic_introtutorial_avatar);
                }
                else
                {
                    viewHolder.Photo.SetImageBitmap((Bitmap)photo);
                }
            }
            else
            {
                viewHolder.Photo.SetImageResource(Resource.Drawable.ic_introtutorial_avatar);
            }
            return view;
        }

        public int GetPositionForSection(int section)
        {
            // Out-of-range section indexes map to the first row. Negative values are not caught
            // here.
            if (section >= sections.Length)
            {
                return 0;
            }
            return sectionIndexes[sections[section]];
        }

        public int GetSectionForPosition(int position)
        {
            // Positions with no entry, such as those of an empty list, report section 0.
            if (sectionForPositionIndex.ContainsKey(position))
            {
                return sectionForPositionIndex[position];
            }
            else
            {
                return 0;
            }
        }

        public Java.Lang.Object[] GetSections()
        {
            return new Java.Util.ArrayList(sections).ToArray();
        }

        public void OnContactItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // to prevent crashes when tapping fast
            if (allListItems.Count <= e.Position)
            {
                // Without this check, a tap on a position from an older, longer list would index
                // past the end of allListItems.
                return;
            }

            object item = allListItems.ElementAt(e.Position);
            // Taps on header rows fall through and do nothing.
            if (typeof(Contact) == item.GetType())
            {
                Contact contact = (Contact)item;
                var phoneNumbers = contactsProvider.GetPhoneNumbersForContact(contact);

                // Two or more numbers open a chooser popup; a single number is dialled, and a
                // contact without numbers does nothing.
                if (phoneNumbers.Count >= 2)
                {
                    AlertDialog.Builder builder = new AlertDialog.Builder(context);
                    View popupView = context.LayoutInflater.Inflate(Resource.Layout.contact_popup, null);
                    builder.SetView(popupView);

                    AlertDialog popup = builder.Create();
                    // The dialog is pushed before it is shown, so a cancel during display still
                    // finds it.
                    dialogs.Push(popup);
                    popup.Show();

                    ListView popupListView = popupView.FindViewById<ListView>(Resource.Id.popup_list);
                    TextView popupDisplayName = popupView.FindViewById<TextView>(Resource.Id.popup_displayname);
                    popupDisplayName.Text = contact.DisplayName;
                    ImageView popupImage = popupView.FindViewById<ImageView>(Resource.Id.popup_picture);
                    Button cancelButton = popupView.FindViewById<Button>(Resource.Id.btn_popup_cancel);
                    cancelButton.Click += CancelButton_Click;

                    if (contact.PhotoUri != null)
                    {
                        var photo = bitmaps.Get(contact.PhotoUri);
                        if (photo == null)
                        {
                            // Width 0 is passed here, unlike the list rows. What that means is up
                            // to the contacts provider.
                            Bitmap bitmap = contactsProvider.GetImageForContact(contact.PhotoUri, 0);
                            if (bitmap != null)
                            {
                                bitmaps.Put(contact.PhotoUri, bitmap);
                            }
                        }
                        photo = bitmaps.Get(contact.PhotoUri);
                        if (photo != null)
                        {
                            popupImage.SetImageBitmap((Bitmap)photo);
                        }
                    }

                    // setting the adapter
                    adapter = new PhoneNumberListViewAdapter(context, phoneNumbers);
                    popupListView.Adapter = adapter;
                    popupListView.ItemClick += new EventHandler<AdapterView.ItemClickEventArgs>(OnPhoneItemClick);
                }
                else if (phoneNumbers.Count == 1)
                {
                    callService.CallNumber(phoneNumbers[0].PhoneNumber);
                }
            }
        }

        void CancelButton_Click(object sender, EventArgs e)
        {
            // Dismisses every stacked dialog, not only the top one.
            DismissDialogs();
        }

        private void HandleDismissPopup()
        {
            DismissDialogs();
        }

        void DismissDialogs()
        {
            while (dialogs.Count > 0)
            {
                dialogs.Pop().Dismiss();
            }
        }

        private void OnPhoneItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // Reads through the adapter field, which belongs to the last popup opened. A null
            // entry skips the call, but the dialogs are still dismissed.
            ContactPhoneNumber contactPhoneNumber = adapter.GetContactPhoneNumber(e.Position);
            if (contactPhoneNumber != null)
            {
                callService.CallNumber(contactPhoneNumber.PhoneNumber);
            }
            HandleDismissPopup();
        }

        private List<Contact> GetAllContacts()
        {
            // The sort by DisplayName sets the order inside each section. Filtering keeps it,
            // because Where preserves order.
            return contactsProvider.GetAllContacts()
                .OrderBy(x => x.DisplayName)
                .ToList();
        }

        private List<Contact> GetAllFavorites()
        {
            return contactsProvider.GetAllFavorites()
                .OrderBy(x => x.DisplayName)
                .ToList();
        }
    }
}
