/*
 * Contract for reading contacts, favorites, recent calls and contact images, and for writing
 * recent calls and a handover contact.
 */
using Android.Graphics;
using Android.Net;
using Lib.Droid.Models;
using System.Collections.Generic;

namespace Lib.Droid
{
    public interface IContactsProvider
    {
        List<Contact> GetAllContacts();

        List<ContactPhoneNumber> GetPhoneNumbersForContact(Contact contact);
        
        /// <summary>
        /// The nullable return lets a number with no matching contact yield null.
        /// </summary>
        Contact? GetContactByPhoneNumber(string phoneNumber);

        List<Contact> GetAllFavorites();

        void AddHandOverContact();
        
        Bitmap GetImageForContact(Uri uri, int width = 0);

        List<RecentCall> GetRecentCalls(bool loadContactInfo = true);

        Bitmap GetImageForPhoneNumber(string phoneNumber);
        
        void AddRecentCall(RecentCall call);

        /// <summary>
        /// Remove all ContactType.AndroidCall contacts
        /// </summary>
        void ClearCallLog();
    }
}
