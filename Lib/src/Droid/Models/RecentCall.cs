/*
 * Plain model for one recent-call entry: number, contact name, label, time, duration and call
 * type.
 */
using System;
using Lib.Common.Enums;

namespace Lib.Droid.Models
{
    public class RecentCall
    {
        public int Id { get; set; }
        public string PhoneNumber { get; set; }
        public string Name { get; set; }
        public string Label { get; set; }
        public DateTime Date { get; set; }
        public int Duration { get; set; }
        public CallType Type { get; set; }
    }
}
