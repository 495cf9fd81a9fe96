/*
 * Lets IsNullOrWhitespace be called on a null string, returning true.
 */
namespace Iris.Components.Theme.Extensions;

public static class StringExtensions
{
    public static bool IsNullOrWhitespace(this string? value) => string.IsNullOrWhiteSpace(value);
}
