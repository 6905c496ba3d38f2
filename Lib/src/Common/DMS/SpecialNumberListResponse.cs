/*
 * JSON mapping for a list of special numbers. Each entry is also stored as a database row with its
 * own auto-increment Id, which is left out of JSON.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using SQLite;

namespace Lib.Common.DMS
{
    using System.Collections.Generic;

    public class SpecialNumberListResponse : DMSResponse
    {
        [JsonProperty("SpecialNumList")]
        public List<SpecialNumber> SpecialNumbers;
    }



    public class SpecialNumber
    {
        [PrimaryKey, AutoIncrement]
        [JsonIgnore]
        public int Id { get; set; }

        [JsonProperty("number")]
        public string Number { get; set; }

        [JsonProperty("number_regex")]
        public string Regex { get; set; }

        /// <summary>
        /// The action is read and written as its enum name string rather than a number.
        /// </summary>
        [JsonProperty("action")]
        [JsonConverter(typeof(StringEnumConverter))]
        public CallNumberAction Action { get; set; }
    }
}
