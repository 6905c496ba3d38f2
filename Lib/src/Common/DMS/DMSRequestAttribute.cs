/*
 * Attribute that gives a request-type member a method name to use in place of its own name.
 */
using System;

namespace Lib.Common.DMS
{
    [AttributeUsage(AttributeTargets.All, Inherited = false, AllowMultiple = true)]
    sealed class DMSRequestAttribute : Attribute
    {
        public DMSRequestAttribute()
        { }

        public string MethodName { get; set; }
    }
}
