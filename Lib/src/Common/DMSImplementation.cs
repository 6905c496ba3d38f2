/*
 * Two-value choice between MOCK (0) and REAL (1) implementations.
 */
namespace Lib.Common
{
    public enum DMSImplementation
    {
        MOCK,
        REAL
    }
}
