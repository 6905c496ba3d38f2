// Stand-in for the operator's customer records: the run's data file (STUB_DATA), sections "accounts", "terms"
// and "specialNumbers". The file is read once; links and unlinks change the copy held in memory, which is written to
// StateFile when one is given (./start keeps it beside the app's data) and read from there at the next start.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace Stubs.Servers
{
    public class StubData
    {
        public List<Account> Accounts = new List<Account>();
        /// <summary>{ "version": "3", "en": "text", "nl": "text", "fr": "text" }</summary>
        public JsonObject Terms = new JsonObject();
        /// <summary>{ "version": "2", "list": [ { "number", "number_regex", "action" } ] }</summary>
        public JsonObject SpecialNumbers = new JsonObject();

        /// <summary>Where the changed data is kept between runs; null keeps it in memory only.</summary>
        [JsonIgnore]
        public string StateFile;

        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true, IncludeFields = true };

        /// <summary>The state file of an earlier run when there is one, else the data file.</summary>
        public static StubData Load(string path, string stateFile = null)
        {
            var data = JsonSerializer.Deserialize<StubData>(File.ReadAllText(File.Exists(stateFile) ? stateFile : path), Options);
            data.StateFile = stateFile;
            return data;
        }

        public void Save()
        {
            if (StateFile == null) return;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(StateFile)));
            File.WriteAllText(StateFile, JsonSerializer.Serialize(this, Options));
        }
    }

    public class Account
    {
        /// <summary>Web sign-in (OAuth page and SSO uid/pwd).</summary>
        public string User;
        public string Password;
        public string Msisdn;
        public string Language;
        public List<Line> Lines = new List<Line>();
    }

    /// <summary>A fixed line: "allowed" devices may be linked to it.</summary>
    public class Line
    {
        public string PhoneNumberId;
        public int Allowed;
        public string ImsAccount;
        public string ImsPassword;
        public List<LinkedDevice> Devices = new List<LinkedDevice>();
    }

    public class LinkedDevice
    {
        public string Id;
        public string Name;
        public string Msisdn;
        public DateTime CreatedAt;
        public DateTime ModifiedAt;
    }
}
