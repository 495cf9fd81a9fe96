namespace Iris.Components.Shared.Time;

/// <summary>
/// Extension methods for TimeProvider to convert UTC times to local times.
/// </summary>
public static class TimeProviderExtensions
{
    /// <summary>
    /// Converts a UTC DateTime to local time as a DateTime with Kind=Local.
    /// </summary>
    /// <param name="timeProvider">The time provider containing the local timezone.</param>
    /// <param name="dateTime">The DateTime to convert. Must be Kind=Utc or Kind=Local.</param>
    /// <returns>A DateTime in local time with Kind=Local.</returns>
    public static DateTime ToLocalDateTime(this TimeProvider timeProvider, DateTime dateTime)
    {
        // Unspecified throws because UTC cannot be told apart from local time. Local values pass
        // through unchanged. With LocalTimeZone at a fixed UTC+2, 12:00 UTC becomes 14:00 Local.
        return dateTime.Kind switch
        {
            DateTimeKind.Unspecified => throw new InvalidOperationException("Unable to convert unspecified DateTime to local time"),
            DateTimeKind.Local => dateTime,
            _ => DateTime.SpecifyKind(
                TimeZoneInfo.ConvertTimeFromUtc(dateTime, timeProvider.LocalTimeZone),
                DateTimeKind.Local)
        };
    }

    /// <summary>
    /// Converts a DateTimeOffset to local time using the TimeProvider's local timezone.
    /// </summary>
    /// <param name="timeProvider">The time provider containing the local timezone.</param>
    /// <param name="dateTime">The DateTimeOffset to convert.</param>
    /// <returns>A DateTime in local time with Kind=Local.</returns>
    public static DateTime ToLocalDateTime(this TimeProvider timeProvider, DateTimeOffset dateTime)
    {
        // The value is normalised to UTC first, so its own offset is discarded. For example,
        // 10:00+05:00 becomes 05:00 UTC before conversion.
        return DateTime.SpecifyKind(
            TimeZoneInfo.ConvertTimeFromUtc(dateTime.UtcDateTime, timeProvider.LocalTimeZone),
            DateTimeKind.Local);
    }
}
