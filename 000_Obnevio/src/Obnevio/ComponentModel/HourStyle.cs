namespace Obnevio.ComponentModel
{
    /// <summary>How the hours of a time are read: before or after noon, on a 24-hour clock, or by a designator (AM/PM) that a token gives.</summary>
    public enum HourStyle
    {
        Am,
        Pm,
        TwentyFour,
        Token,
    }

    /// <summary>How the date of a date-time token is given: none, as text, the next day of a week or of a month, or by its parts.</summary>
    public enum DateSpecificationStyle
    {
        NoDate,
        StringDate,
        NextDayOfWeek,
        NextMonth,
        ComponentsDate,
        OnlyDate,
    }

    /// <summary>How the time of a date-time token is given: none, as text, or by its parts.</summary>
    public enum TimeSpecificationStyle
    {
        NoTime,
        StringTime,
        ComponentsTime,
        OnlyTime,
    }
}
