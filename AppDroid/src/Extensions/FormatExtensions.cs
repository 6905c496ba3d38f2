using Android.Content;
using Android.Text.Format;
using Java.Text;
using Java.Util;
using System;
using System.Text.RegularExpressions;

namespace App.Droid.Extensions
{
    public static class FormatExtensions
    {
        public static Date DateTimeToNativeDate(DateTime date)
        {
            // Java Date expects milliseconds since the epoch.
            return new Date((long)date.ToUniversalTime()
                        .Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Local))
                        .TotalMilliseconds);
        }


        public static string FormatDateToLocalizedString(this DateTime date, Context context)
        {
            var nativeDate = DateTimeToNativeDate(date);
            
            // Both checks compare calendar days in local time, ignoring the time of day.
            bool isToday = DateTime.Today == date.Date;
            bool isYesterday = DateTime.Today - date.Date == TimeSpan.FromDays(1);
            
            // If the date is from last year or earlier then it's going to be formatted to a ShortDateString converted to our locale date format
            if (DateTime.Today.Year > date.Year)
            {
                return FormatDateInToShortDateString(nativeDate);
            }

            // If the date is today or yesterday then the formatted string is the relative strings "Today at xx:xx" or "Yesterday at xx:xx".
            if (isYesterday || isToday)
            {
                var day = isToday ? context.Resources.GetString(Resource.String.DateFormat_Today_At) : context.Resources.GetString(Resource.String.DateFormat_Yesterday_At);
                // Rounds to the minute so 09:14:30 shows as 09:15.
                var roundedDate = RoundSecondsToNearestMinute(nativeDate);

                var timeFormat = new SimpleDateFormat("HH:mm");
                var localTimeZone = Java.Util.TimeZone.Default.ID;
                // If we don't do this the localTime zone is Coordinated Universal Time
                timeFormat.TimeZone = Java.Util.TimeZone.GetTimeZone(localTimeZone);
                var time = timeFormat.Format(roundedDate);
                return day + " " + time;
            }

            // Otherwise the date is from earlier this year:
            // The date gets formatted to a day-month string converted to our locale date format
            return FormatDateWithoutYearInToString(nativeDate);
        }

        static Date RoundSecondsToNearestMinute(Date javaDate)
        {
            Calendar calendar = Calendar.Instance;
            calendar.Time = javaDate;
            if (calendar.Get(CalendarField.Second) >= 30)
            {
                calendar.Add(CalendarField.Minute, 1);
            }
            calendar.Set(CalendarField.Second, 0);
            return calendar.Time;
        }


        static string FormatDateInToShortDateString(Date javaDate)
        {
            var dateTimeFormatter = Java.Text.DateFormat.GetDateInstance(Java.Text.DateFormat.Short, Locale.Default);
            return dateTimeFormatter.Format(javaDate);
        }

        /// <summary>
        /// This gets the date locale and removes the year in it.
        /// </summary>
        /// <param name="javaDate">The nativeDate</param>
        /// <returns>A string in the Locale of the phone with the year removed from it</returns>
        static string FormatDateWithoutYearInToString(Date javaDate)
        {
            var dateTimeFormatter = (SimpleDateFormat)Java.Text.DateFormat.GetDateInstance(Java.Text.DateFormat.Short, Locale.Default);
            // Strips each "y" along with the character before it from the locale pattern, so
            // "dd/MM/yy" becomes "dd/MM"; a year that comes first goes with the separators after
            // it, so "yy/MM/dd" becomes "MM/dd".
            var slashAndYearAtEndRegex = new Regex(@"^y+\W*|.y|y");
            var patternLocal = dateTimeFormatter.ToLocalizedPattern();
            var pattern = slashAndYearAtEndRegex.Replace(patternLocal, "");

            dateTimeFormatter.ApplyPattern(pattern);
            return dateTimeFormatter.Format(javaDate);
        }

        static string FormatDateInToTimeString(Date date)
        {
            string yesterdayOrTodayString = DateUtils.GetRelativeTimeSpanString(date.Time, DateTimeToNativeDate(DateTime.Today).Time, DateUtils.DayInMillis);
            string time = new SimpleDateFormat("HH:mm").Format(date);
            return yesterdayOrTodayString + " " + time;
        }

        public static string FormatTimeInToLocalizedString(this TimeSpan time)
        {
            // Hours are folded into minutes, so 1h05m07s shows as 65:07.
            return String.Format("{0:00}:{1:00}", time.Hours * 60 + time.Minutes, time.Seconds);
        }
    }
}
