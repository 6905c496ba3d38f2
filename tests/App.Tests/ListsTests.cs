using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace App.Tests
{
    /// <summary>The list tabs (J18-J20) of a provisioned app, over the contacts of the device's data file.</summary>
    public class ListsTests
    {
        /// <summary>Anna's provisioned app, booted on a phone that has granted it these permissions; back once the
        /// keypad shows the Wi-Fi quality, as a call placed before it is known asks to call via mobile.</summary>
        static Phone Started(params string[] permissions)
        {
            var phone = Phone.Provisioned(data => data["device"]["permissions"] = new JsonArray(permissions.Select(p => (JsonNode)("android.permission." + p)).ToArray()));
            phone.Boot();
            phone.Until("\"Wi-Fi quality: good\"");
            return phone;
        }

        [Fact]
        public void J18_RecentsListTheCallsNewestFirstWithContactNamesAndCallBack()
        {
            using (var phone = Started("RECORD_AUDIO", "READ_CONTACTS", "WRITE_CALL_LOG"))
            {
                // A call answered before it is ended asks for a rating, which the user closes.
                phone.Do("start android.intent.action.VIEW tel:0470000003", "tap call_btn", "tap endCallButton", "tap closeImageButton");
                phone.Do("start android.intent.action.VIEW tel:0479123456", "tap call_btn", "tap endCallButton", "tap closeImageButton");
                var screen = phone.Do("row viewPagerTabs 1", "screen");
                Assert.Matches(@"row 0: Unknown number \| 0479 12 34 56 \| [^\n]*\nrow 1: Carla Dubois \| 0470 00 00 03 \| ", screen);
                screen = phone.Do("row 1", "screen");
                Assert.Contains("activity: CallViewActivity", screen);
                Assert.Contains("phonenumberText TextView \"0470000003\"", screen);
                Assert.DoesNotContain("crash:", phone.Log.ToString());
            }
        }

        [Fact]
        public void J19_FavoritesListTheStarredContactsOnceTheDeniedPermissionIsGranted()
        {
            using (var phone = Started("RECORD_AUDIO"))
            {
                var screen = phone.Do("row viewPagerTabs 2", "deny", "screen");
                Assert.Contains("snackbar_text TextView \"Allow access to your contacts to see them here.\"", screen);
                screen = phone.Do("tap OK", "allow", "screen");
                Assert.Contains("row 0: B\nrow 1: Bart Janssens\nrow 2: Busy Office\nrow 3: Z\nrow 4: Zoe Wouters\n", screen);
                // The grant reached the other tabs too: the app resumed under the prompt.
                Assert.Contains("row 4: Carla Dubois", phone.Do("row viewPagerTabs 3", "screen"));
                screen = phone.Do("row viewPagerTabs 2", "row 1", "screen");
                Assert.Contains("popup_displayname TextView \"Bart Janssens\"", screen);
                Assert.Contains("row 0: +32 470 00 00 02 | Mobile\nrow 1: 02 200 00 02 | Home\n", screen);
                screen = phone.Do("row popup_list 1", "screen");
                Assert.Contains("phonenumberText TextView \"022000002\"", screen);
            }
        }

        [Fact]
        public void J20_ContactsUnderHeadersFilteredBySearchAndCalled()
        {
            using (var phone = Started("RECORD_AUDIO", "READ_CONTACTS"))
            {
                var all = phone.Do("row viewPagerTabs 3", "screen");
                Assert.Contains("ListView\nrow 0: B\nrow 1: Bart Janssens\nrow 2: Busy Office\nrow 3: C\nrow 4: Carla Dubois\nrow 5: H\n", all);
                var screen = phone.Do("type search CAR", "screen");
                Assert.Contains("ListView\nrow 0: C\nrow 1: Carla Dubois\n", screen);
                Assert.DoesNotContain("row 2:", screen);
                Assert.EndsWith(all.Substring(all.IndexOf("ListView")), phone.Do("type search", "screen"));
                screen = phone.Do("row 4", "screen");
                Assert.Contains("nameText TextView \"Carla Dubois\"", screen);
                Assert.Contains("phonenumberText TextView \"0470000003\"", screen);
            }
        }
    }
}
