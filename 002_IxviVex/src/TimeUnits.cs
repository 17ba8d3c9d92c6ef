/*
 * Units of time, declared from smallest to largest.
 */
namespace IxviVex
{
    public enum TimeUnits
    {
        SECONDS,
        MINUTES,
        HOURS,
        DAYS,
        WEEKS,
        MONTHS,
        YEARS
    }
}
