/*
 * Kinds of report a menu entry can hold, plus an undefined value.
 */
namespace Sage.MINOVIO.ReportAccessor
{
    public enum ReportTypeEnum
    {
        UndefinedType = 9999,

        Timberline = 0,
        Special = 1,
        Crystal = 2
    }
}
