/*
 * Classifies a number into a CallAllowedStatus and refreshes the special number list.
 */
using Lib.Common.Enums;

namespace Lib.Common.DMS
{
    public interface ISpecialNumberManager
    {
        CallAllowedStatus CheckNumber(string number);
        void CheckUpdatedSpecialNumberList();
    }
}
