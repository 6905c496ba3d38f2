// Stand-in for the contacts provider behind Android.Content.ContentResolver (Query, ApplyBatch,
// OpenInputStream), with ContentProviderOperation, ICursor (Android.Database) and the ContactsContract
// names (Android.Provider). The phone's contacts come from the "device" section of the data file
// ("contacts": [{name, starred, photo, numbers: [{number, type, label}]}]); inserts last for the run.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using Android.Database;
using Android.Provider;
using Android.Runtime;

namespace Android.Content
{
    // The provider's tables: raw contacts, their data rows (names, phone numbers) and the contacts made of them.
    static class ContactsStore
    {
        internal static readonly object Gate = new object();
        internal static readonly List<Dictionary<string, object>> RawContacts = new List<Dictionary<string, object>>();
        internal static readonly List<Dictionary<string, object>> Data = new List<Dictionary<string, object>>();
        static long nextRaw, nextData;

        public static void Load(JsonElement? device)
        {
            lock (Gate)
            {
                RawContacts.Clear();
                Data.Clear();
                nextRaw = nextData = 0;
                if (!device.HasValue || !device.Value.TryGetProperty("contacts", out var contacts))
                    return;
                foreach (var c in contacts.EnumerateArray())
                {
                    var raw = InsertRaw(new Dictionary<string, object>
                    {
                        ["starred"] = c.TryGetProperty("starred", out var s) && s.ValueKind == JsonValueKind.True ? 1 : 0,
                        ["photo_uri"] = c.TryGetProperty("photo", out var p) && p.ValueKind == JsonValueKind.String ? PhotoUri(p.GetString()) : null,
                    });
                    InsertData(new Dictionary<string, object>
                    {
                        ["raw_contact_id"] = raw,
                        ["mimetype"] = ContactsContract.CommonDataKinds.StructuredName.ContentItemType,
                        ["data1"] = c.GetProperty("name").GetString(),
                    });
                    if (!c.TryGetProperty("numbers", out var numbers))
                        continue;
                    foreach (var n in numbers.EnumerateArray())
                    {
                        InsertData(new Dictionary<string, object>
                        {
                            ["raw_contact_id"] = raw,
                            ["mimetype"] = ContactsContract.CommonDataKinds.Phone.ContentItemType,
                            ["data1"] = n.GetProperty("number").GetString(),
                            ["data2"] = n.TryGetProperty("type", out var t) ? t.GetInt32() : (int)PhoneDataKind.Mobile,
                            ["data3"] = n.TryGetProperty("label", out var l) && l.ValueKind == JsonValueKind.String ? l.GetString() : null,
                        });
                    }
                }
            }
        }

        // A photo named in the data file: a path relative to the data file's folder.
        static string PhotoUri(string path)
        {
            var dataFile = System.Environment.GetEnvironmentVariable("STUB_DATA");
            var full = Path.IsPathRooted(path) ? path : Path.Combine(Path.GetDirectoryName(Path.GetFullPath(dataFile)), path);
            return new global::System.Uri(full).AbsoluteUri;
        }

        public static long InsertRaw(Dictionary<string, object> values)
        {
            var row = new Dictionary<string, object>(values) { ["_id"] = ++nextRaw };
            row["contact_id"] = row["_id"];
            if (!row.ContainsKey("starred"))
                row["starred"] = 0;
            RawContacts.Add(row);
            return nextRaw;
        }

        public static long InsertData(Dictionary<string, object> values)
        {
            var row = new Dictionary<string, object>(values) { ["_id"] = ++nextData };
            // Each raw contact is its own contact (no aggregation of raw contacts).
            row["contact_id"] = Convert.ToInt64(row["raw_contact_id"]);
            Data.Add(row);
            return nextData;
        }

        // The contacts table: one row per raw contact, its display name from the structured name.
        static IEnumerable<Dictionary<string, object>> Contacts()
        {
            foreach (var raw in RawContacts)
            {
                var id = (long)raw["_id"];
                var rows = Data.Where(d => (long)d["contact_id"] == id).ToList();
                yield return new Dictionary<string, object>
                {
                    ["_id"] = id,
                    ["display_name"] = DisplayName(rows),
                    ["photo_uri"] = raw.TryGetValue("photo_uri", out var photo) ? photo : null,
                    ["has_phone_number"] = rows.Any(d => (string)d["mimetype"] == ContactsContract.CommonDataKinds.Phone.ContentItemType) ? 1 : 0,
                    ["starred"] = raw["starred"],
                };
            }
        }

        // The name shown: the structured name's display name, else given and family name joined.
        static string DisplayName(List<Dictionary<string, object>> rows)
        {
            var name = rows.FirstOrDefault(d => (string)d["mimetype"] == ContactsContract.CommonDataKinds.StructuredName.ContentItemType);
            // This stub gives a contact without a structured name a null display name, whereas
            // Android falls back to other data such as the nickname, email address or phone
            // number.
            if (name == null)
                return null;
            if (name.TryGetValue("data1", out var display) && display != null)
                return (string)display;
            var parts = new[] { "data2", "data3" }.Select(k => name.TryGetValue(k, out var v) ? v as string : null).Where(v => !string.IsNullOrEmpty(v));
            return string.Join(" ", parts);
        }

        // Phone rows joined with their contact's columns.
        static IEnumerable<Dictionary<string, object>> Phones()
        {
            var contacts = Contacts().ToDictionary(c => (long)c["_id"]);
            foreach (var d in Data.Where(d => (string)d["mimetype"] == ContactsContract.CommonDataKinds.Phone.ContentItemType))
            {
                var row = new Dictionary<string, object>(contacts[(long)d["contact_id"]]);
                foreach (var kv in d)
                    row[kv.Key] = kv.Value;
                yield return row;
            }
        }

        public static IEnumerable<Dictionary<string, object>> Table(Android.Net.Uri uri)
        {
            var path = uri.Path;
            if (uri.Authority != ContactsContract.Authority)
                throw new Java.Lang.IllegalArgumentException("Unknown URI " + uri);
            if (path == "/contacts")
                return Contacts().ToList();
            if (path == "/raw_contacts")
                return RawContacts.Select(r => new Dictionary<string, object>(r)).ToList();
            if (path == "/data")
                return Data.Select(r => new Dictionary<string, object>(r)).ToList();
            if (path == "/data/phones")
                return Phones().ToList();
            if (path.StartsWith("/phone_lookup/"))
            {
                // The contacts having a number equal to the one looked up (compared as Android does, loosely).
                var number = uri.LastPathSegment;
                var ids = Phones().Where(p => NumbersEqual((string)p["data1"], number)).Select(p => (long)p["contact_id"]).Distinct().ToList();
                return Contacts().Where(c => ids.Contains((long)c["_id"])).ToList();
            }
            throw new Java.Lang.IllegalArgumentException("Unknown URI " + uri);
        }

        // Two numbers are the same when their digits match, or their last (at most 9, at least 7) digits do.
        static bool NumbersEqual(string a, string b)
        {
            var da = new string((a ?? "").Where(char.IsDigit).ToArray());
            var db = new string((b ?? "").Where(char.IsDigit).ToArray());
            if (da == db)
                return da.Length > 0;
            int n = Math.Min(9, Math.Min(da.Length, db.Length));
            return n >= 7 && da.Substring(da.Length - n) == db.Substring(db.Length - n);
        }
    }

    public partial class ContentResolver : Java.Lang.Object
    {
        internal static readonly ContentResolver Instance = new ContentResolver();

        // A query: the rows of the URI's table that meet the selection ("col=value", "col = ?", joined by AND).
        public ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            List<Dictionary<string, object>> rows;
            lock (ContactsStore.Gate)
                rows = ContactsStore.Table(uri).Where(Selection.Parse(selection, selectionArgs)).ToList();
            if (!string.IsNullOrEmpty(sortOrder))
            {
                // Only the first column of the sort order counts here, and values are compared as
                // case-insensitive strings, so a numeric column sorts as text ("10" before "9"),
                // whereas SQLite compares numbers.
                var parts = sortOrder.Split(' ');
                var key = parts[0];
                rows = (parts.Length > 1 && parts[1].Equals("DESC", StringComparison.OrdinalIgnoreCase))
                    ? rows.OrderByDescending(r => r.TryGetValue(key, out var v) ? Convert.ToString(v, CultureInfo.InvariantCulture) : null, StringComparer.OrdinalIgnoreCase).ToList()
                    : rows.OrderBy(r => r.TryGetValue(key, out var v) ? Convert.ToString(v, CultureInfo.InvariantCulture) : null, StringComparer.OrdinalIgnoreCase).ToList();
            }
            // A projected column the table lacks comes back as null values in this stub, whereas
            // the Android contacts provider rejects an unknown column with
            // IllegalArgumentException.
            var columns = projection ?? rows.SelectMany(r => r.Keys).Distinct().ToArray();
            return new RowCursor(columns, rows.Select(r => columns.Select(c => r.TryGetValue(c, out var v) ? v : null).ToArray()).ToList());
        }

        // Runs the inserts in order; a back reference takes the id the earlier operation inserted.
        public ContentProviderResult[] ApplyBatch(string authority, IList<ContentProviderOperation> operations)
        {
            if (authority != ContactsContract.Authority)
                throw new Java.Lang.IllegalArgumentException("Unknown authority " + authority);
            var results = new List<ContentProviderResult>();
            lock (ContactsStore.Gate)
            {
                // In this stub, inserts made before a failing operation stay in the store, whereas
                // Android's contacts provider runs the batch in one transaction and rolls it back.
                foreach (var op in operations)
                {
                    var values = new Dictionary<string, object>(op.Values);
                    foreach (var back in op.BackReferences)
                        values[back.Key] = results[back.Value].Id;
                    long id;
                    if (op.Uri.Path == "/raw_contacts")
                        id = ContactsStore.InsertRaw(values);
                    else if (op.Uri.Path == "/data")
                    {
                        if (!values.ContainsKey("raw_contact_id") || !ContactsStore.RawContacts.Any(r => (long)r["_id"] == Convert.ToInt64(values["raw_contact_id"])))
                            throw new OperationApplicationException("Insert failed: no raw contact " + (values.TryGetValue("raw_contact_id", out var r0) ? r0 : null));
                        id = ContactsStore.InsertData(values);
                    }
                    else
                        throw new Java.Lang.IllegalArgumentException("Unknown URI " + op.Uri);
                    results.Add(new ContentProviderResult(Android.Net.Uri.Parse(op.Uri + "/" + id), id));
                }
            }
            return results.ToArray();
        }

        // A contact photo: a file: URI opened from disk.
        public Stream OpenInputStream(Android.Net.Uri uri)
        {
            var path = Android.Net.Uri.Decode(uri.Path);
            if (uri.Scheme == "file" && File.Exists(path))
                return File.OpenRead(path);
            throw new Java.IO.FileNotFoundException("No content provider: " + uri);
        }
    }

    // A selection clause: terms "column = value" or "column = ?" joined by AND.
    static class Selection
    {
        public static Func<Dictionary<string, object>, bool> Parse(string selection, string[] args)
        {
            if (string.IsNullOrWhiteSpace(selection))
                return row => true;
            var tests = new List<Func<Dictionary<string, object>, bool>>();
            int arg = 0;
            foreach (var term in Regex.Split(selection, @"\s+AND\s+", RegexOptions.IgnoreCase))
            {
                // Arguments for "?" are consumed in order, and a column the row lacks simply never
                // matches here, where SQL would raise an error for an unknown column.
                var m = Regex.Match(term.Trim(), @"^(\w+)\s*=\s*(\?|'(.*)'|(\S+))$");
                if (!m.Success)
                    throw new Java.Lang.IllegalArgumentException("Unsupported selection: " + selection);
                var column = m.Groups[1].Value;
                var value = m.Groups[2].Value == "?" ? args[arg++] : m.Groups[3].Success ? m.Groups[3].Value : m.Groups[4].Value;
                tests.Add(row => row.TryGetValue(column, out var v) && Convert.ToString(v, CultureInfo.InvariantCulture) == value);
            }
            return row => tests.All(t => t(row));
        }
    }

    public partial class OperationApplicationException : Java.Lang.Exception
    {
        public OperationApplicationException(string message) : base(message) { }
    }

    public partial class ContentProviderResult : Java.Lang.Object
    {
        internal ContentProviderResult(Android.Net.Uri uri, long id)
        {
            Uri = uri;
            Id = id;
        }

        public Android.Net.Uri Uri { get; }

        internal long Id { get; }
    }

    public partial class ContentProviderOperation : Java.Lang.Object
    {
        ContentProviderOperation() { }

        internal Android.Net.Uri Uri { get; private set; }
        internal Dictionary<string, object> Values { get; } = new Dictionary<string, object>();
        internal Dictionary<string, int> BackReferences { get; } = new Dictionary<string, int>();

        public static Builder NewInsert(Android.Net.Uri uri) => new Builder(uri);

        public partial class Builder : Java.Lang.Object
        {
            readonly ContentProviderOperation op = new ContentProviderOperation();

            internal Builder(Android.Net.Uri uri) { op.Uri = uri; }

            public Builder WithValue(string key, string value)
            {
                op.Values[key] = value;
                return this;
            }

            public Builder WithValue(string key, int value)
            {
                op.Values[key] = value;
                return this;
            }

            public Builder WithValue(string key, long value)
            {
                op.Values[key] = value;
                return this;
            }

            public Builder WithValueBackReference(string key, int previousResult)
            {
                op.BackReferences[key] = previousResult;
                return this;
            }

            public ContentProviderOperation Build() => op;
        }
    }
}

namespace Android.Database
{
    public interface ICursor : IJavaObject
    {
        int Count { get; }
        int Position { get; }
        bool MoveToFirst();
        bool MoveToNext();
        int GetColumnIndex(string columnName);
        string GetString(int columnIndex);
        int GetInt(int columnIndex);
        long GetLong(int columnIndex);
        bool IsNull(int columnIndex);
        void Close();
    }

    // A cursor over the rows a query returned.
    class RowCursor : Java.Lang.Object, ICursor
    {
        readonly string[] columns;
        readonly List<object[]> rows;

        public RowCursor(string[] columns, List<object[]> rows)
        {
            this.columns = columns;
            this.rows = rows;
            Position = -1;
        }

        public int Count => rows.Count;

        public int Position { get; private set; }

        public bool MoveToFirst()
        {
            Position = 0;
            return rows.Count > 0;
        }

        public bool MoveToNext()
        {
            if (Position < rows.Count)
                Position++;
            return Position < rows.Count;
        }

        public int GetColumnIndex(string columnName) => Array.IndexOf(columns, columnName);

        object Value(int i)
        {
            if (Position < 0 || Position >= rows.Count)
                throw new CursorIndexOutOfBoundsException("Index " + Position + " requested, with a size of " + rows.Count);
            return rows[Position][i];
        }

        /// <summary>
        /// A null column gives an empty string here, because Convert.ToString turns null into "";
        /// Android's getString returns null.
        /// </summary>
        public string GetString(int columnIndex) => Convert.ToString(Value(columnIndex), CultureInfo.InvariantCulture);

        public int GetInt(int columnIndex) => Value(columnIndex) == null ? 0 : Convert.ToInt32(Value(columnIndex), CultureInfo.InvariantCulture);

        public long GetLong(int columnIndex) => Value(columnIndex) == null ? 0 : Convert.ToInt64(Value(columnIndex), CultureInfo.InvariantCulture);

        public bool IsNull(int columnIndex) => Value(columnIndex) == null;

        /// <summary>
        /// Close does nothing in this stub, so the cursor stays readable afterwards, whereas
        /// Android's cursor cannot be read after Close.
        /// </summary>
        public void Close() { }
    }

    public partial class CursorIndexOutOfBoundsException : Java.Lang.RuntimeException
    {
        public CursorIndexOutOfBoundsException(string message) : base(message) { }
    }
}

namespace Android.Provider
{
    public enum PhoneDataKind
    {
        Custom = 0,
        Home = 1,
        Mobile = 2,
        Work = 3,
        FaxWork = 4,
        FaxHome = 5,
        Pager = 6,
        Other = 7,
        Main = 12,
    }

    public static partial class ContactsContract
    {
        public const string Authority = "com.android.contacts";

        public static partial class Contacts
        {
            public static readonly Android.Net.Uri ContentUri = Android.Net.Uri.Parse("content://com.android.contacts/contacts");

            public static partial class InterfaceConsts
            {
                public const string Id = "_id";
                public const string DisplayName = "display_name";
                public const string PhotoUri = "photo_uri";
                public const string HasPhoneNumber = "has_phone_number";
                public const string Starred = "starred";
            }
        }

        public static partial class RawContacts
        {
            public static readonly Android.Net.Uri ContentUri = Android.Net.Uri.Parse("content://com.android.contacts/raw_contacts");

            public static partial class InterfaceConsts
            {
                public const string Id = "_id";
                public const string ContactId = "contact_id";
                public const string AccountType = "account_type";
                public const string AccountName = "account_name";
            }
        }

        public static partial class Data
        {
            public static readonly Android.Net.Uri ContentUri = Android.Net.Uri.Parse("content://com.android.contacts/data");

            public static partial class InterfaceConsts
            {
                public const string Id = "_id";
                public const string RawContactId = "raw_contact_id";
                public const string Mimetype = "mimetype";
                public const string Data1 = "data1";
            }
        }

        public static partial class PhoneLookup
        {
            public static readonly Android.Net.Uri ContentFilterUri = Android.Net.Uri.Parse("content://com.android.contacts/phone_lookup");

            public static partial class InterfaceConsts
            {
                public const string Id = "_id";
                public const string DisplayName = "display_name";
                public const string PhotoUri = "photo_uri";
                public const string HasPhoneNumber = "has_phone_number";
            }
        }

        public static partial class CommonDataKinds
        {
            public static partial class StructuredName
            {
                public const string ContentItemType = "vnd.android.cursor.item/name";
                public const string DisplayName = "data1";
                public const string GivenName = "data2";
                public const string FamilyName = "data3";
            }

            public static partial class Phone
            {
                public const string ContentItemType = "vnd.android.cursor.item/phone_v2";
                public static readonly Android.Net.Uri ContentUri = Android.Net.Uri.Parse("content://com.android.contacts/data/phones");

                // The label the phone shows for a number's type.
                public static string GetTypeLabel(Android.Content.Res.Resources res, PhoneDataKind type, string label)
                {
                    switch (type)
                    {
                        case PhoneDataKind.Custom: return label;
                        case PhoneDataKind.Home: return "Home";
                        case PhoneDataKind.Mobile: return "Mobile";
                        case PhoneDataKind.Work: return "Work";
                        case PhoneDataKind.FaxWork: return "Work Fax";
                        case PhoneDataKind.FaxHome: return "Home Fax";
                        case PhoneDataKind.Pager: return "Pager";
                        case PhoneDataKind.Main: return "Main";
                        default: return "Other";
                    }
                }

                public static partial class InterfaceConsts
                {
                    public const string Id = "_id";
                    public const string ContactId = "contact_id";
                    public const string RawContactId = "raw_contact_id";
                    public const string Number = "data1";
                    public const string Data1 = "data1";
                    public const string Type = "data2";
                    public const string Label = "data3";
                    public const string DisplayName = "display_name";
                }
            }
        }
    }
}
