// Stand-in for Java.Util (Locale, Date, Calendar, TimeZone, IEnumeration, ArrayList), Java.Text (DateFormat,
// SimpleDateFormat) and Java.Net (URL, HttpURLConnection, NetworkInterface, InetAddress), handing on to
// the .NET runtime (culture, time zones, HttpClient, System.Net.NetworkInformation).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using Android.Runtime;

namespace Java.Util
{
    public sealed partial class Locale : Java.Lang.Object
    {
        readonly CultureInfo culture;

        Locale(CultureInfo culture) { this.culture = culture; }

        // The phone's language and country: the process's current culture.
        public static Locale Default => new Locale(CultureInfo.CurrentCulture);

        public string Language => culture.TwoLetterISOLanguageName == "iv" ? "en" : culture.TwoLetterISOLanguageName;

        public string Country
        {
            get
            {
                try { return culture.IsNeutralCulture || culture.Name == "" ? "" : new RegionInfo(culture.Name).TwoLetterISORegionName; }
                catch (ArgumentException) { return ""; }
            }
        }

        internal CultureInfo Culture => culture;

        public override string ToString() => Country == "" ? Language : Language + "_" + Country;
    }

    public partial class Date : Java.Lang.Object
    {
        public Date() : this(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()) { }

        public Date(long date) { Time = date; }

        // Milliseconds since 1970-01-01 UTC.
        public long Time { get; set; }

        internal DateTimeOffset Utc => DateTimeOffset.FromUnixTimeMilliseconds(Time);
    }

    public sealed partial class TimeZone : Java.Lang.Object
    {
        TimeZone(TimeZoneInfo info) { Info = info; }

        internal TimeZoneInfo Info { get; }

        public string ID => Info.Id;

        public static TimeZone Default => new TimeZone(TimeZoneInfo.Local);

        // An unknown id gives GMT, as in Java.
        public static TimeZone GetTimeZone(string id)
        {
            // The fallback is .NET's UTC zone, so ID reads "UTC" rather than Java's "GMT".
            try { return new TimeZone(TimeZoneInfo.FindSystemTimeZoneById(id)); }
            catch (TimeZoneNotFoundException) { return new TimeZone(TimeZoneInfo.Utc); }
        }
    }

    public enum CalendarField
    {
        Year = 1,
        Month = 2,
        DayOfMonth = 5,
        HourOfDay = 11,
        Minute = 12,
        Second = 13,
        Millisecond = 14,
    }

    // A point in time in the default time zone, with its fields readable and changeable.
    public partial class Calendar : Java.Lang.Object
    {
        DateTimeOffset local = TimeZoneInfo.ConvertTime(DateTimeOffset.UtcNow, TimeZoneInfo.Local);

        public static Calendar Instance => new Calendar();

        public Date Time
        {
            get { return new Date(local.ToUnixTimeMilliseconds()); }
            set { local = TimeZoneInfo.ConvertTime(value.Utc, TimeZoneInfo.Local); }
        }

        public int Get(CalendarField field)
        {
            switch (field)
            {
                case CalendarField.Year: return local.Year;
                case CalendarField.Month: return local.Month - 1;
                case CalendarField.DayOfMonth: return local.Day;
                case CalendarField.HourOfDay: return local.Hour;
                case CalendarField.Minute: return local.Minute;
                case CalendarField.Second: return local.Second;
                default: return local.Millisecond;
            }
        }

        public void Add(CalendarField field, int amount)
        {
            switch (field)
            {
                case CalendarField.Year: local = local.AddYears(amount); break;
                case CalendarField.Month: local = local.AddMonths(amount); break;
                case CalendarField.DayOfMonth: local = local.AddDays(amount); break;
                case CalendarField.HourOfDay: local = local.AddHours(amount); break;
                case CalendarField.Minute: local = local.AddMinutes(amount); break;
                case CalendarField.Second: local = local.AddSeconds(amount); break;
                default: local = local.AddMilliseconds(amount); break;
            }
        }

        /// <summary>
        /// Works by adding the difference, so the day is clamped: setting Month to 1 on 31 January
        /// gives 28 or 29 February, where a lenient Java Calendar rolls on into March.
        /// </summary>
        public void Set(CalendarField field, int value) => Add(field, value - Get(field));
    }

    public interface IEnumeration : IJavaObject
    {
        bool HasMoreElements { get; }
        Java.Lang.Object NextElement();
    }

    class Enumeration : Java.Lang.Object, IEnumeration
    {
        readonly IEnumerator<Java.Lang.Object> items;
        bool more;

        public Enumeration(IEnumerable<Java.Lang.Object> items)
        {
            this.items = items.GetEnumerator();
            more = this.items.MoveNext();
        }

        public bool HasMoreElements => more;

        public Java.Lang.Object NextElement()
        {
            if (!more)
                throw new NoSuchElementException();
            var item = items.Current;
            more = items.MoveNext();
            return item;
        }
    }

    public partial class NoSuchElementException : Java.Lang.RuntimeException
    {
    }

    public partial class ArrayList : Java.Lang.Object
    {
        readonly List<Java.Lang.Object> items = new List<Java.Lang.Object>();

        public ArrayList() { }

        // Strings become java.lang.String objects.
        public ArrayList(ICollection c)
        {
            foreach (var item in c)
                items.Add(item is string s ? (Java.Lang.Object)s : (Java.Lang.Object)item);
        }

        public int Size() => items.Count;

        public Java.Lang.Object[] ToArray() => items.ToArray();
    }
}

namespace Java.Text
{
    public abstract partial class DateFormat : Java.Lang.Object
    {
        public const int Full = 0;
        public const int Long = 1;
        public const int Medium = 2;
        public const int Short = 3;

        // The locale's date pattern: short is its short date with a two-digit year.
        public static DateFormat GetDateInstance(int style, Java.Util.Locale aLocale)
        {
            var f = aLocale.Culture.DateTimeFormat;
            // Medium takes the culture's short date pattern and Full and Long both take its long
            // one, while Java's medium style is a pattern of its own with an abbreviated month
            // name.
            var pattern = style == Short ? new System.Text.RegularExpressions.Regex("y+").Replace(f.ShortDatePattern, "yy")
                : style == Medium ? f.ShortDatePattern : f.LongDatePattern;
            return new SimpleDateFormat(pattern.Replace("/", f.DateSeparator), aLocale);
        }

        public Java.Util.TimeZone TimeZone { get; set; } = Java.Util.TimeZone.Default;

        public abstract string Format(Java.Util.Date date);
    }

    public partial class SimpleDateFormat : DateFormat
    {
        string pattern;
        readonly Java.Util.Locale locale;

        public SimpleDateFormat(string pattern) : this(pattern, Java.Util.Locale.Default) { }

        public SimpleDateFormat(string pattern, Java.Util.Locale locale)
        {
            this.pattern = pattern;
            this.locale = locale;
        }

        public string ToLocalizedPattern() => pattern;

        public string ToPattern() => pattern;

        public void ApplyPattern(string pattern) => this.pattern = pattern;

        public override string Format(Java.Util.Date date)
        {
            var time = TimeZoneInfo.ConvertTime(date.Utc, TimeZone.Info);
            return time.ToString(NetPattern(pattern), locale.Culture);
        }

        // A Java date pattern in .NET's terms: letters map to their .NET counterparts, everything else is literal.
        static string NetPattern(string java)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < java.Length;)
            {
                char c = java[i];
                // A doubled quote gives an empty literal here and prints nothing, whereas Java
                // prints one quote for it.
                if (c == '\'')
                {
                    int end = java.IndexOf('\'', i + 1);
                    if (end < 0)
                        end = java.Length;
                    foreach (var ch in java.Substring(i + 1, end - i - 1))
                        sb.Append('\\').Append(ch);
                    i = end + 1;
                    continue;
                }
                int n = 1;
                while (i + n < java.Length && java[i + n] == c)
                    n++;
                string run = new string(c, n);
                switch (c)
                {
                    case 'y': sb.Append(n == 2 ? "yy" : "yyyy"); break;
                    case 'M': case 'd': case 'H': case 'm': case 's': sb.Append(run); break;
                    case 'h': sb.Append(n > 2 ? "hh" : run); break;
                    // Java's S counts milliseconds, with the run length only a minimum width, so
                    // "S" on 123 ms gives "123" there but the tenths digit "1" here.
                    case 'S': sb.Append(new string('f', Math.Min(n, 7))); break;
                    case 'a': sb.Append("tt"); break;
                    case 'E': sb.Append(n >= 4 ? "dddd" : "ddd"); break;
                    // Letters with no case above, such as z, Z, k or G, come out as literal text
                    // here, where Java formats them, and letters Java does not define are not
                    // rejected with IllegalArgumentException.
                    default:
                        foreach (var ch in run)
                            sb.Append('\\').Append(ch);
                        break;
                }
                i += n;
            }
            return sb.ToString();
        }
    }
}

namespace Java.Net
{
    public partial class URL : Java.Lang.Object
    {
        readonly Uri uri;

        public URL(string spec)
        {
            if (!Uri.TryCreate(spec, UriKind.Absolute, out uri))
                throw new MalformedURLException("no protocol: " + spec);
        }

        public URLConnection OpenConnection()
        {
            if (uri.Scheme == "http" || uri.Scheme == "https")
                return new HttpURLConnection(uri);
            // Java rejects an unknown protocol in the URL constructor and opens file, ftp and jar
            // URLs; here any absolute URI is accepted and all but http and https fail here.
            throw new MalformedURLException("unknown protocol: " + uri.Scheme);
        }

        public override string ToString() => uri.ToString();
    }

    public partial class MalformedURLException : Java.IO.IOException
    {
        public MalformedURLException(string message) : base(message) { }
    }

    public partial class SocketTimeoutException : Java.IO.IOException
    {
        public SocketTimeoutException(string message) : base(message) { }
    }

    public abstract partial class URLConnection : Java.Lang.Object
    {
        protected URLConnection(Uri url) { Url = url; }

        internal Uri Url { get; }

        public int ConnectTimeout { get; set; }

        public int ReadTimeout { get; set; }

        public abstract void Connect();
    }

    // An HTTP request made with HttpClient: Connect sends it (a GET, redirects followed) and reads the status.
    public partial class HttpURLConnection : URLConnection
    {
        HttpClient client;
        HttpResponseMessage response;

        internal HttpURLConnection(Uri url) : base(url) { }

        public string RequestMethod { get; set; } = "GET";

        public override void Connect()
        {
            if (response != null)
                return;
            var handler = new SocketsHttpHandler { AllowAutoRedirect = true };
            if (ConnectTimeout > 0)
                handler.ConnectTimeout = TimeSpan.FromMilliseconds(ConnectTimeout);
            client = new HttpClient(handler);
            // Java's zero timeout means no limit, but zero here leaves HttpClient's 100-second
            // default; a set ReadTimeout bounds the whole request plus the connect time rather
            // than each read, e.g. 5000 and 3000 give 8 seconds.
            if (ReadTimeout > 0)
                client.Timeout = TimeSpan.FromMilliseconds(ReadTimeout + Math.Max(0, ConnectTimeout));
            try
            {
                response = client.SendAsync(new HttpRequestMessage(new HttpMethod(RequestMethod), Url), HttpCompletionOption.ResponseHeadersRead).GetAwaiter().GetResult();
            }
            catch (System.Threading.Tasks.TaskCanceledException e)
            {
                throw new SocketTimeoutException("timeout: " + e.Message);
            }
            catch (HttpRequestException e)
            {
                throw new Java.IO.IOException(e.Message, e);
            }
        }

        public int ResponseCode
        {
            get
            {
                Connect();
                return (int)response.StatusCode;
            }
        }

        public void Disconnect()
        {
            response?.Dispose();
            client?.Dispose();
        }
    }

    public partial class NetworkInterface : Java.Lang.Object
    {
        readonly System.Net.NetworkInformation.NetworkInterface nic;

        NetworkInterface(System.Net.NetworkInformation.NetworkInterface nic) { this.nic = nic; }

        // The machine's network interfaces that are up.
        public static Java.Util.IEnumeration NetworkInterfaces
        {
            get
            {
                // Down interfaces other than loopback are left out, whereas Java's list holds
                // every interface and leaves isUp to tell them apart.
                return new Java.Util.Enumeration(System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces()
                    .Where(n => n.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up || n.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Loopback)
                    .Select(n => (Java.Lang.Object)new NetworkInterface(n)).ToList());
            }
        }

        public string Name => nic.Name;

        public bool IsLoopback => nic.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Loopback;

        public Java.Util.IEnumeration InetAddresses
        {
            get
            {
                return new Java.Util.Enumeration(nic.GetIPProperties().UnicastAddresses
                    .Select(a => (Java.Lang.Object)InetAddress.Of(a.Address)).ToList());
            }
        }
    }

    public partial class InetAddress : Java.Lang.Object
    {
        internal InetAddress(System.Net.IPAddress address) { Address = address; }

        internal System.Net.IPAddress Address { get; }

        internal static InetAddress Of(System.Net.IPAddress a)
        {
            return a.AddressFamily == AddressFamily.InterNetworkV6 ? new Inet6Address(a) : (InetAddress)new Inet4Address(a);
        }

        public string HostAddress => Address.ToString();

        public bool IsLoopbackAddress => System.Net.IPAddress.IsLoopback(Address);

        public bool IsMulticastAddress => Address.AddressFamily == AddressFamily.InterNetworkV6 ? Address.IsIPv6Multicast : (Address.GetAddressBytes()[0] & 0xF0) == 0xE0;
    }

    public sealed partial class Inet4Address : InetAddress
    {
        internal Inet4Address(System.Net.IPAddress address) : base(address) { }
    }

    public sealed partial class Inet6Address : InetAddress
    {
        internal Inet6Address(System.Net.IPAddress address) : base(address) { }
    }
}

namespace Android.Locations
{
    // Imported by the callers; they use nothing from it.
    public partial class Location : Java.Lang.Object
    {
    }
}

namespace Android.Telecom
{
    // Imported by the callers; they use nothing from it.
    public partial class TelecomManager : Java.Lang.Object
    {
    }
}
