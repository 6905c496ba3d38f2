/*
 * Static logging entry points; as shown, each method's body is empty, so calls have no effect.
 */
using System;
using Lib.Common.Helpers;

namespace Lib.Common
{
    public static class Logger
    {
        public static void LogRequest(System.Net.HttpWebRequest request, string data) {}

        public static void LogResponse(System.Net.HttpWebResponse response, string data) {}

        public static void Writeline(string line)
        {
        }
    }
}
