using System;
using Android.OS;
using Lib.Common.Helpers;

namespace Lib.Common
{
    public static class Logger
    {
        public static string filePath = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).AbsolutePath + "/requests.log";
        /// <summary>
        /// All logging methods here have empty bodies, so calls produce no output.
        /// </summary>
        public static void LogRequest(System.Net.HttpWebRequest request, string data) {}

        public static void LogResponse(System.Net.HttpWebResponse response, string data) {}

        public static void Writeline(string line)
        {
        }
    }
}
