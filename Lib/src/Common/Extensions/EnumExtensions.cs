/*
 * Maps a DMS request type to the method name set by its DMSRequestAttribute, falling back to the
 * enum member's own name.
 */
using Lib.Common.DMS;

namespace Lib.Common.Extensions
{
    public static class EnumExtensions
    {
        public static string GetMethodName(this DMSRequestType value)
        {
            DMSRequestAttribute[] attributes = (DMSRequestAttribute[])value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DMSRequestAttribute), false);
            if (attributes != null && attributes.Length > 0)
            {
                // The attribute allows several uses; only the first one found is used.
                return attributes[0].MethodName;
            }
            else
            {
                return value.ToString();
            }
        }
    }
}
