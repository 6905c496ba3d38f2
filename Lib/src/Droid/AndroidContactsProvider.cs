/*
 * Reads the device's contacts through the Android contacts provider and keeps the app's
 * recent-call list in a local database. Queries run through CursorLoader.LoadInBackground, which
 * is called directly, so each query runs synchronously on the calling thread. Every contacts read
 * first checks the ReadContacts permission and returns an empty collection, null or -1 without it.
 * The public lookups for all contacts, favorites, phone numbers, lookup by number and the
 * number-to-name map are built on a few private loaders. AddHandOverContact uses batched provider
 * operations to create a fixed handover contact with three work numbers, or to add whichever of
 * those numbers it lacks. Contact photos are decoded from their URIs, optionally downsampled by a
 * power of two.
 */
using Android.Content;
using Android.Net;
using Android.Provider;
using Android.Database;
using Android.Graphics;
using System.IO;
using System;
using Android.Locations;
using System.Linq;
using Android.Media;
using Android.Support.V4.Content;
using Lib.Common;
using Lib.Droid.Models;
using Lib.Droid.Permissions;
using Java.IO;
using Android.OS;
using System.Collections.Generic;
using Android.Runtime;
using Debug = System.Diagnostics.Debug;
using CursorLoader = Android.Support.V4.Content.CursorLoader;

namespace Lib.Droid
{
    /// <summary>
    /// Each instance holds the three dependencies resolved at construction; the refresh flags below
    /// are static, so one value is shared by every instance.
    /// </summary>
    public class AndroidContactsProvider : IContactsProvider
    {
        Context context;
        IPermissionManager permissionManager;
        IDatabaseManager databaseManager;

        /// <summary>
        /// Nothing in this class reads or writes these flags; they are shared process-wide because
        /// they are static.
        /// </summary>
        public static bool RefreshRecents { get; set;}
        public static bool RefreshContacts { get; set;}
        public static bool RefreshFavorites { get; set;}

        /// <summary>
        /// Resolves the Android context, permission manager and database manager from the IoC
        /// container, so all three must be registered before the first instance is created.
        /// </summary>
        public AndroidContactsProvider()
        {
            context = IoC.Current.Resolve<Context>();
            permissionManager = IoC.Current.Resolve<Permissions.IPermissionManager>();
            databaseManager = IoC.Current.Resolve<IDatabaseManager>();
        }

        #region Handovercontact

        /// <summary>
        /// Makes sure a contact with the fixed handover display name exists and has all three fixed
        /// work numbers. If no such contact exists, it builds the raw contact and its rows in one
        /// batch. If one exists, it queues inserts only for the numbers it does not already have.
        /// </summary>
        public void AddHandOverContact()
        {
            // The lookup runs before the permission check below, but it makes its own permission
            // check and returns null without ReadContacts.
            var handoverContact = LoadContactByName("Alnotia Handover");
            if (!permissionManager.HasPermission(Android.Manifest.Permission.ReadContacts))
            {
                return;
            }
            if(!handoverContact.HasValue)
            {
                Logger.Writeline("Found no handovercontact");

                // The raw contact insert is the first operation in the batch, so its index is 0;
                // each data row below points back to that index to receive the new raw contact's
                // id.
                var rawContactInsertIndex = 0;
                var operationList = new List<ContentProviderOperation>();

                rawContactInsertIndex = operationList.Count;
                // A raw contact with null account type and name is not tied to any account.
                ContentProviderOperation.Builder op = ContentProviderOperation.NewInsert(ContactsContract.RawContacts.ContentUri);
                op.WithValue(ContactsContract.RawContacts.InterfaceConsts.AccountType, null);
                op.WithValue(ContactsContract.RawContacts.InterfaceConsts.AccountName, null);
                operationList.Add(op.Build());

                op = ContentProviderOperation.NewInsert(ContactsContract.Data.ContentUri);
                // The back reference fills RawContactId with the id returned by operation 0 when
                // the batch is applied, because that id is not known while the list is being
                // built.
                op.WithValueBackReference(ContactsContract.Data.InterfaceConsts.RawContactId, rawContactInsertIndex);
                op.WithValue(ContactsContract.Data.InterfaceConsts.Mimetype, ContactsContract.CommonDataKinds.StructuredName.ContentItemType);
                op.WithValue(ContactsContract.CommonDataKinds.StructuredName.FamilyName, "Alnotia Handover");
                operationList.Add(op.Build());

                op = ContentProviderOperation.NewInsert(ContactsContract.Data.ContentUri);
                op.WithValueBackReference(ContactsContract.Data.InterfaceConsts.RawContactId, rawContactInsertIndex);
                op.WithValue(ContactsContract.Data.InterfaceConsts.Mimetype, ContactsContract.CommonDataKinds.Phone.ContentItemType);
                op.WithValue(ContactsContract.CommonDataKinds.Phone.InterfaceConsts.Data1, "+32400000001");
                // The Custom type with a Label value makes LoadPhoneNumbersForContact show the
                // label text "Work" instead of a platform type name.
                op.WithValue(ContactsContract.CommonDataKinds.Phone.InterfaceConsts.Type, (int)PhoneDataKind.Custom);
                op.WithValue(ContactsContract.CommonDataKinds.Phone.InterfaceConsts.Label, "Work");
                operationList.Add(op.Build());

                op = ContentProviderOperation.NewInsert(ContactsContract.Data.ContentUri);
                op.WithValueBackReference(ContactsContract.Data.InterfaceConsts.RawContactId, rawContactInsertIndex);
                op.WithValue(ContactsContract.Data.InterfaceConsts.Mimetype, ContactsContract.CommonDataKinds.Phone.ContentItemType);
                op.WithValue(ContactsContract.CommonDataKinds.Phone.InterfaceConsts.Data1, "+32400000002");
                op.WithValue(ContactsContract.CommonDataKinds.Phone.InterfaceConsts.Type, (int)PhoneDataKind.Custom);
                op.WithValue(ContactsContract.CommonDataKinds.Phone.InterfaceConsts.Label, "Work");
                operationList.Add(op.Build());

                op = ContentProviderOperation.NewInsert(ContactsContract.Data.ContentUri);
                op.WithValueBackReference(ContactsContract.Data.InterfaceConsts.RawContactId, rawContactInsertIndex);
                op.WithValue(ContactsContract.Data.InterfaceConsts.Mimetype, ContactsContract.CommonDataKinds.Phone.ContentItemType);
                op.WithValue(ContactsContract.CommonDataKinds.Phone.InterfaceConsts.Data1, "+32400000003");
                op.WithValue(ContactsContract.CommonDataKinds.Phone.InterfaceConsts.Type, (int)PhoneDataKind.Custom);
                op.WithValue(ContactsContract.CommonDataKinds.Phone.InterfaceConsts.Label, "Work");
                operationList.Add(op.Build());

                // Applying all inserts as one batch links the name and numbers to the raw contact
                // from operation 0. A RuntimeException from the provider is caught and ignored, so
                // the method returns normally either way.
                try
                {
                    context.ContentResolver.ApplyBatch(ContactsContract.Authority, operationList);
                }
                catch(Java.Lang.RuntimeException)
                {
                    
                }

            } else {
                Logger.Writeline("Found an existing handovercontact with id " + handoverContact.Value.Id);

                // Data rows belong to raw contacts, not to the aggregated contact, so the contact
                // id is mapped to its first raw contact id before new rows are inserted.
                var rawContactId = GetRawContactIdForContactId(handoverContact.Value.Id);

                var operationList = new List<ContentProviderOperation>();


                var pNrs = LoadPhoneNumbersForContact(handoverContact.Value);
                Logger.Writeline("Found " + pNrs.Count + " phonenumbers");
                // The comparison is exact on the stored number text, which
                // LoadPhoneNumbersForContact returns unchanged.
                if(pNrs.Where(o => o.PhoneNumber == "+32400000001").FirstOrDefault() == null)
                {
                    Logger.Writeline("Adding handovernumber 1");
                    //Number 1 not found
                    ContentProviderOperation.Builder op = ContentProviderOperation.NewInsert(ContactsContract.Data.ContentUri);
                    // The raw contact already exists, so its id is written as a plain value
                    // instead of a back reference.
                    op.WithValue(ContactsContract.CommonDataKinds.Phone.InterfaceConsts.RawContactId, rawContactId);
                    op.WithValue(ContactsContract.Data.InterfaceConsts.Mimetype, ContactsContract.CommonDataKinds.Phone.ContentItemType);
                    op.WithValue(ContactsContract.CommonDataKinds.Phone.InterfaceConsts.Data1, "+32400000001");
                    op.WithValue(ContactsContract.CommonDataKinds.Phone.InterfaceConsts.Type, (int)PhoneDataKind.Custom);
                    op.WithValue(ContactsContract.CommonDataKinds.Phone.InterfaceConsts.Label, "Work");
                    operationList.Add(op.Build());
                }
                if (pNrs.Where(o => o.PhoneNumber == "+32400000002").FirstOrDefault() == null)
                {
                    Logger.Writeline("Adding handovernumber 2");
                    //Number 2 not found
                    ContentProviderOperation.Builder op = ContentProviderOperation.NewInsert(ContactsContract.Data.ContentUri);
                    op.WithValue(ContactsContract.CommonDataKinds.Phone.InterfaceConsts.RawContactId, rawContactId);
                    op.WithValue(ContactsContract.Data.InterfaceConsts.Mimetype, ContactsContract.CommonDataKinds.Phone.ContentItemType);
                    op.WithValue(ContactsContract.CommonDataKinds.Phone.InterfaceConsts.Data1, "+32400000002");
                    op.WithValue(ContactsContract.CommonDataKinds.Phone.InterfaceConsts.Type, (int)PhoneDataKind.Custom);
                    op.WithValue(ContactsContract.CommonDataKinds.Phone.InterfaceConsts.Label, "Work");
                    operationList.Add(op.Build());
                }
                if (pNrs.Where(o => o.PhoneNumber == "+32400000003").FirstOrDefault() == null)
                {
                    Logger.Writeline("Adding handovernumber 3");
                    //Number 3 not found
                    ContentProviderOperation.Builder op = ContentProviderOperation.NewInsert(ContactsContract.Data.ContentUri);
                    op.WithValue(ContactsContract.CommonDataKinds.Phone.InterfaceConsts.RawContactId, rawContactId);
                    op.WithValue(ContactsContract.Data.InterfaceConsts.Mimetype, ContactsContract.CommonDataKinds.Phone.ContentItemType);
                    op.WithValue(ContactsContract.CommonDataKinds.Phone.InterfaceConsts.Data1, "+32400000003");
                    op.WithValue(ContactsContract.CommonDataKinds.Phone.InterfaceConsts.Type, (int)PhoneDataKind.Custom);
                    op.WithValue(ContactsContract.CommonDataKinds.Phone.InterfaceConsts.Label, "Work");
                    operationList.Add(op.Build());
                }
                // If all three numbers were found, the batch is empty.
                try
                {
                    context.ContentResolver.ApplyBatch(ContactsContract.Authority, operationList);
                }
                catch(Java.Lang.RuntimeException)
                {
                    
                }
            }

        }

        #endregion

        #region Contacts

        /// <summary>
        /// Only contacts that have at least one phone number are returned, as LoadContacts filters
        /// on that column.
        /// </summary>
        public List<Contact> GetAllContacts()
        {
            var dict = LoadContacts();
            return dict.Values.ToList();
        }

        /// <summary>
        /// Each number appears once, with whitespace ignored when checking for duplicates, and
        /// carries a display label.
        /// </summary>
        public List<ContactPhoneNumber> GetPhoneNumbersForContact(Contact contact)
        {
            return LoadPhoneNumbersForContact(contact);
        }

        #endregion

        #region Favorite

        /// <summary>
        /// Same as GetAllContacts but restricted to starred contacts.
        /// </summary>
        public List<Contact> GetAllFavorites()
        {
            var dict = LoadContacts(true);
            return dict.Values.ToList();
        }

        #endregion

        #region RecentCalls
        /// <summary>
        /// Reads calls from the local database, not from the system call log, and returns at most
        /// the 50 newest by Date. When loadContactInfo is true, calls with an empty name get the
        /// display name of the contact matching their number, or an empty string if none matches.
        /// </summary>
        public List<RecentCall> GetRecentCalls(bool loadContactInfo = true)
        {
            // Creating the table first lets the query succeed on a database where no call has been
            // stored yet.
            databaseManager.CreateTable<Models.RecentCall>();
            var calls = databaseManager.Query<RecentCall>().ToList();
            // Sorting happens in memory after the whole table is read; Take(50) then keeps the
            // newest entries.
            calls = calls.OrderByDescending(o => o.Date).Take(50).ToList();
            if (loadContactInfo)
            {
                var cachedNumbers = new Dictionary<string, Contact?>();
                foreach (var call in calls)
                {
                    if (string.IsNullOrEmpty(call.Name))
                    {
                        Contact? contact;
                        if (cachedNumbers.ContainsKey(call.PhoneNumber))
                        {
                            contact = cachedNumbers[call.PhoneNumber];
                        }
                        else
                        {
                            contact = GetContactByPhoneNumber(call.PhoneNumber);
                        }
                        // The returned call objects are modified in place; only the name is
                        // filled, from a lookup by phone number.
                        call.Name = contact.HasValue ? contact.Value.DisplayName : string.Empty;
                    }
                }
            }

            return calls;
        }
        /// <summary>
        /// Creates the table if needed and then stores the call, so it can be called on a fresh
        /// database.
        /// </summary>
        public void AddRecentCall(RecentCall call)
        {
            databaseManager.CreateTable<Models.RecentCall>();
            databaseManager.Add(call);
        }
        #endregion

        #region Images
        /// <summary>
        /// Returns null for a null URI or a missing file. A width of 0 decodes the full image at
        /// one quarter of its width and height, and any other width goes through DecodeStreamSmall.
        /// </summary>
        public Bitmap GetImageForContact(Android.Net.Uri uri, int width = 0)
        {
            if (uri == null)
            {
                return null;
            }
            try
            {
                if (width != 0)
                {
                    return DecodeStreamSmall(uri, width);
                }
                using var inputStream = context.ContentResolver.OpenInputStream(uri);
                if (inputStream == null)
                {
                    return null;
                }
                var options = new BitmapFactory.Options();
                // InSampleSize 4 makes the decoder keep every fourth pixel in each direction, so a
                // 800x600 photo decodes to 200x150.
                options.InSampleSize = 4;
                return BitmapFactory.DecodeStream(inputStream, null, options);
            }
            catch (Java.IO.FileNotFoundException)
            {
                return null;
            }
        }

        /// <summary>
        /// Picks the largest power-of-two sample size that keeps both sides of the decoded image at
        /// least width pixels. It does this in two passes over the URI.
        /// </summary>
        private Bitmap DecodeStreamSmall(Android.Net.Uri uri, int width)
        {
            try
            {
                var inputStream = context.ContentResolver.OpenInputStream(uri);
                if (inputStream == null)
                {
                    return null;
                }

                var options = new BitmapFactory.Options();
                // The first pass reads only the image size; the stream is used up by this, so it
                // is closed and opened again before the real decode.
                options.InJustDecodeBounds = true;
                // With InJustDecodeBounds set, this call only fills OutWidth and OutHeight; its
                // returned bitmap is not used.
                BitmapFactory.DecodeStream(inputStream, null, options);
                inputStream.Close();
                var scale = 1;
                // The scale doubles while halving again would still leave both sides at or above
                // width. For a 1000x800 image and width 200: at scale 1, 500 and 400 pass, giving
                // 2; at scale 2, 250 and 200 pass, giving 4; at scale 4, 125 fails, so the scale
                // stays 4 and the decode is about 250x200.
                while (options.OutWidth / scale / 2 >= width && options.OutHeight / scale / 2 >= width)
                {
                    scale *= 2;
                }

                var options2 = new BitmapFactory.Options();
                // A new options object is used so that InJustDecodeBounds from the first pass is
                // not carried over, and this decode returns a real bitmap.
                options2.InSampleSize = scale;

                Logger.Writeline("Scale is " + scale);

                // The stream is opened again because the bounds pass consumed the first one.
                using (inputStream = context.ContentResolver.OpenInputStream(uri))
                {
                    return BitmapFactory.DecodeStream(inputStream, null, options2);
                }
            }
            catch (Java.IO.FileNotFoundException)
            {
                return null;
            }
        }

        /// <summary>
        /// Looks up the contact by number and decodes its photo at one quarter size; returns null
        /// when no contact matches, or when the contact lookup or the photo yields nothing.
        /// </summary>
        public Bitmap GetImageForPhoneNumber(string phoneNumber)
        {
            var contact = GetContactByPhoneNumber(phoneNumber);
            if(contact.HasValue)
            {
                return GetImageForContact(contact.Value.PhotoUri);
            } else {
                return null;
            }
        }
        #endregion

        /// <summary>
        /// Builds a map from phone number to a Contact that holds only a display name, for fast
        /// name lookups. Each number is stored with spaces removed, plus two more spellings for the
        /// "+32", "0032" and leading-"0" forms. A later row with the same key overwrites an earlier
        /// one.
        /// </summary>
        public Dictionary<string, Contact> GetPhonenumbersAndContacts()
        {
            var dict = new Dictionary<string, Contact>();

            if (permissionManager == null || !permissionManager.HasPermission(Android.Manifest.Permission.ReadContacts))
            {
                return dict;
            }

            // Only the number and display name columns are read from the phone data table; the
            // resulting Contacts have no id or photo.
            string[] projection = { ContactsContract.CommonDataKinds.Phone.InterfaceConsts.Number, ContactsContract.PhoneLookup.InterfaceConsts.DisplayName };

            var cursorLoader = new CursorLoader(context, ContactsContract.CommonDataKinds.Phone.ContentUri, projection, null, null, null);
            using(var cursor = cursorLoader.LoadInBackground().JavaCast<ICursor>())
            {
                if (cursor.MoveToFirst())
                {
                    do
                    {
                        // Only space characters are removed here, so "0470 12 34 56" becomes
                        // "0470123456".
                        var number = cursor.GetString(cursor.GetColumnIndex(projection[0])).Replace(" ", "");
                        var name = cursor.GetString(cursor.GetColumnIndex(projection[1]));
                        var contact = new Contact() { DisplayName = name };
                        dict[number] = contact;

                        // Branch order matters: the "0032" form is tested before the generic
                        // leading "0" form. For example, "0032470123456" (13 characters) also gets
                        // the key "+32470123456".
                        if (number.Length > 10 && number.Substring(0, 4) == "0032")
                        {
                            var numberPlus = "+32" + number.Remove(0, 4);
                            var number0032 = "0032" + number.Remove(0, 4);
                            dict[numberPlus] = contact;
                            dict[number0032] = contact;
                        }
                        else if (number.Length > 8 && number.Substring(0, 1) == "0" && number.Length < 11)
                        {
                            // A 9- or 10-character number starting with "0" gets two more keys:
                            // "0470123456" adds "+32470123456" and "0032470123456".
                            var numberPlus = "+32" + number.Remove(0, 1);
                            var number0032 = "0032" + number.Remove(0, 1);
                            dict[numberPlus] = contact;
                            dict[number0032] = contact;
                        }
                        else if (number.Length > 10 && number.Substring(0, 3) == "+32")
                        {
                            // A number longer than 10 characters starting with "+32" adds the
                            // leading-"0" and "0032" keys: "+32470123456" adds "0470123456" and
                            // "0032470123456".
                            var number0032 = "0032" + number.Remove(0, 3);
                            var number0 = "0" + number.Remove(0, 3);
                            dict[number0] = contact;
                            dict[number0032] = contact;
                        }

                    } while (cursor.MoveToNext());
                }
                cursor.Close();
            }
            return dict;
        }

        /// <summary>
        /// Uses the provider's phone lookup filter, which does its own number matching, and returns
        /// the first matching contact with id, name and photo URI. Returns null without permission,
        /// for a null or empty number, or when nothing matches.
        /// </summary>
        public Contact? GetContactByPhoneNumber(string phoneNumber)
        {
            if (permissionManager == null || !permissionManager.HasPermission(Android.Manifest.Permission.ReadContacts))
            {
                return null;
            }

            if (!string.IsNullOrEmpty(phoneNumber))
            {
                string[] projection = { ContactsContract.PhoneLookup.InterfaceConsts.Id, ContactsContract.PhoneLookup.InterfaceConsts.DisplayName, ContactsContract.PhoneLookup.InterfaceConsts.PhotoUri, ContactsContract.PhoneLookup.InterfaceConsts.HasPhoneNumber };

                // Creating a CursorLoader creates a Handler, which needs a Looper on the current
                // thread, so one is prepared when the calling thread has none.
                if(Looper.MyLooper() == null)
                {
                    Looper.Prepare();
                }

                // The number is URI-encoded so characters such as "+" or spaces survive as one
                // path segment of the lookup URI.
                Android.Net.Uri searchUri = Android.Net.Uri.WithAppendedPath(ContactsContract.PhoneLookup.ContentFilterUri, Android.Net.Uri.Encode(phoneNumber));
                var cursorLoader = new CursorLoader(context, searchUri, projection, null, null, null);

                using (var cursor = cursorLoader.LoadInBackground().JavaCast<ICursor>())
                {
                    if (cursor.MoveToFirst())
                    {
                        string uri = cursor.GetString(cursor.GetColumnIndex(projection[2]));

                        Contact contact = new Contact()
                        {
                            Id = cursor.GetLong(cursor.GetColumnIndex(projection[0])),
                            DisplayName = cursor.GetString(cursor.GetColumnIndex(projection[1]))
                        };
                        if (uri != null)
                        {
                            contact.PhotoUri = Android.Net.Uri.Parse(uri);
                        }

                        // Returning inside the using block still disposes the cursor.
                        return contact;
                    }
                    cursor.Close();
                }
            }

            return null;
        }

        #region Load

        /// <summary>
        /// Loads contacts keyed by contact id, keeping only rows whose has-phone-number column is
        /// "1". The favoritesOnly and contactId arguments select which rows the query returns.
        /// </summary>
        private Dictionary<long, Contact> LoadContacts(bool favoritesOnly = false, int contactId = -1)
        {
            var dict = new Dictionary<long, Contact>();

            if (permissionManager == null || !permissionManager.HasPermission(Android.Manifest.Permission.ReadContacts))
            {
                Logger.Writeline("No contacts permission");
                return dict;
            }

            Android.Net.Uri contentUri = ContactsContract.Contacts.ContentUri;

            string[] projection = { ContactsContract.Contacts.InterfaceConsts.Id, ContactsContract.Contacts.InterfaceConsts.DisplayName, ContactsContract.Contacts.InterfaceConsts.PhotoUri, ContactsContract.Contacts.InterfaceConsts.HasPhoneNumber };

            string selectionClause = null;
            if (favoritesOnly)
            {
                selectionClause = "starred=1";
            }
            // A contact id replaces the starred filter rather than adding to it, so passing both
            // returns that contact whether it is starred or not.
            if(contactId != -1)
            {
                selectionClause = "_id=" + contactId;
            }
            if(Looper.MyLooper() == null)
            {
                Looper.Prepare();
            }
            var cursorLoader = new CursorLoader(context, contentUri, projection, selectionClause, null, null);
            using (var cursor = cursorLoader.LoadInBackground().JavaCast<ICursor>())
            {
                if (cursor.MoveToFirst())
                {
                    do
                    {
                        {
                            // The column is read as a string and compared with "1", so contacts
                            // without phone numbers are skipped and never reach the dictionary.
                            if(cursor.GetString(cursor.GetColumnIndex(projection[3])).Equals("1"))
                            {
                                string uri = cursor.GetString(cursor.GetColumnIndex(projection[2]));

                                Contact contact = new Contact()
                                {
                                    Id = cursor.GetLong(cursor.GetColumnIndex(projection[0])),
                                    DisplayName = cursor.GetString(cursor.GetColumnIndex(projection[1])),
                                };
                                if (uri != null)
                                {
                                    contact.PhotoUri = Android.Net.Uri.Parse(uri);
                                }

                                // Contact ids from the contacts table are unique, which is what
                                // Dictionary.Add relies on here.
                                dict.Add(contact.Id, contact);
                            }
                        }
                    } while (cursor.MoveToNext());
                }
                cursor.Close();
            }
            return dict;
        }

        /// <summary>
        /// Returns the id of the first raw contact that belongs to the given aggregated contact.
        /// Returns -1 without permission or when no raw contact row matches.
        /// </summary>
        int GetRawContactIdForContactId(long contactId)
        {
            if (permissionManager == null || !permissionManager.HasPermission(Android.Manifest.Permission.ReadContacts))
            {
                return -1;
            }

            Android.Net.Uri contentUri = ContactsContract.RawContacts.ContentUri;

            string[] projection = { ContactsContract.RawContacts.InterfaceConsts.Id};

            var selectionClause = ("contact_id=" + contactId);

			var cursorLoader = new CursorLoader(context, contentUri, projection, selectionClause, null, null);

			using (var cursor = cursorLoader.LoadInBackground().JavaCast<ICursor>())
            {
				if (cursor.MoveToFirst())
				{
					// The id is read with GetInt and returned from inside the using block, which
					// disposes the cursor.
					return cursor.GetInt(cursor.GetColumnIndex(projection[0]));
				}
                cursor.Close();
            }
            return -1;
        }

        /// <summary>
        /// Finds contacts whose display name matches exactly, passing the name as a selection
        /// argument rather than building it into the clause. If several match, the loop overwrites
        /// the result each time, so the last row returned wins. Only the id and name are filled.
        /// </summary>
        private Contact? LoadContactByName(string name)
        {
            Contact? contact = null;

			try
			{
				if (permissionManager == null || !permissionManager.HasPermission(Android.Manifest.Permission.ReadContacts))
				{
					return contact;
				}

				Android.Net.Uri contentUri = ContactsContract.Contacts.ContentUri;

				string[] projection = { ContactsContract.Contacts.InterfaceConsts.Id, ContactsContract.Contacts.InterfaceConsts.DisplayName, ContactsContract.Contacts.InterfaceConsts.PhotoUri, ContactsContract.Contacts.InterfaceConsts.HasPhoneNumber };

				var selectionClause = ("display_name=?");
				var cursorLoader = new CursorLoader(context, contentUri, projection, selectionClause, new string[] { name }, null);
				using (var cursor = cursorLoader.LoadInBackground().JavaCast<ICursor>())
				{
					if (cursor.MoveToFirst())
					{
						// A NullReferenceException anywhere in the query is caught, and the
						// contact found so far, or null, is returned.
						do
						{
							contact = new Contact()
							{
								Id = cursor.GetLong(cursor.GetColumnIndex(projection[0])),
								DisplayName = cursor.GetString(cursor.GetColumnIndex(projection[1])),
							};
						} while (cursor.MoveToNext());
					}
					cursor.Close();
				}
			}
			catch(NullReferenceException)
			{
				
			}
            return contact;
        }

        /// <summary>
        /// Returns the contact's phone numbers in provider order. A number whose whitespace-free
        /// text equals that of one already in the list is skipped, so the first spelling and its
        /// label are kept.
        /// </summary>
        private List<ContactPhoneNumber> LoadPhoneNumbersForContact(Contact contact)
        {
            var list = new List<ContactPhoneNumber>();

            if (permissionManager == null || !permissionManager.HasPermission(Android.Manifest.Permission.ReadContacts))
            {
                return list;
            }

            Android.Net.Uri contentUri = ContactsContract.CommonDataKinds.Phone.ContentUri;

            string[] projection = { ContactsContract.CommonDataKinds.Phone.InterfaceConsts.ContactId, ContactsContract.CommonDataKinds.Phone.InterfaceConsts.Number, ContactsContract.CommonDataKinds.Phone.InterfaceConsts.Type, ContactsContract.CommonDataKinds.Phone.InterfaceConsts.Label};

            var selectionClause = ("contact_id = " + contact.Id);

            var cursorLoader = new CursorLoader(context, contentUri, projection, selectionClause, null, null);
            using (var cursor = cursorLoader.LoadInBackground().JavaCast<ICursor>())
            {
                if (cursor.MoveToFirst())
                {
                    do
                    {
                        var phoneNumber = cursor.GetString(cursor.GetColumnIndex(ContactsContract.CommonDataKinds.Phone.InterfaceConsts.Number));
                        // Whitespace is stripped on both sides only for this comparison; the
                        // stored PhoneNumber keeps its original spacing.
                        if(list.Where(o => System.Text.RegularExpressions.Regex.Replace(o.PhoneNumber, @"\s+", "") == System.Text.RegularExpressions.Regex.Replace(phoneNumber, @"\s+", "")).Count() <= 0)
                        {
                            int phoneType = cursor.GetInt(cursor.GetColumnIndex(ContactsContract.CommonDataKinds.Phone.InterfaceConsts.Type));

                            var cPhone = new ContactPhoneNumber();
                            cPhone.PhoneNumber = phoneNumber;
                            // The custom type's text is in the Label column; other types use the
                            // platform's localized type name.
                            if (phoneType == (int)PhoneDataKind.Custom)
                            {
                                cPhone.Label = cursor.GetString(cursor.GetColumnIndex(ContactsContract.CommonDataKinds.Phone.InterfaceConsts.Label));
                            }
                            else
                            {
                                // GetTypeLabel turns a built-in type such as Mobile or Home into
                                // the localized text from the app's resources.
                                cPhone.Label = ContactsContract.CommonDataKinds.Phone.GetTypeLabel(context.Resources, (PhoneDataKind)phoneType, "");
                            }
                            list.Add(cPhone);
                        }


                    } while (cursor.MoveToNext());
                }
                cursor.Close();
            }
            return list;
        }

        #endregion
        #region Converters

        /// <summary>
        /// Treats the value as milliseconds since the Unix epoch in UTC and returns a UTC DateTime;
        /// 1000 gives one second after the epoch.
        /// </summary>
        public System.DateTime FromUnixTime(long unixTime)
        {
            var epoch = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
            return epoch.AddMilliseconds(unixTime);
        }

        /// <summary>
        /// Returns the millisecond difference between the date and an epoch marked as local time,
        /// rounded to the nearest whole millisecond by Convert.ToInt64; passing that epoch itself
        /// gives 0.
        /// </summary>
        public long ToUnixTime(System.DateTime date)
        {
            var epoch = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Local);
            return Convert.ToInt64((date - epoch).TotalMilliseconds);
        }

        #endregion

        #region Delete

        /// <summary>
        /// Creates the table first so that DeleteAll also works on a database where no call has
        /// been stored yet.
        /// </summary>
        public void ClearCallLog()
        {
            databaseManager.CreateTable<Models.RecentCall>();
            databaseManager.DeleteAll<Models.RecentCall>();
        }
        #endregion
    }
}
