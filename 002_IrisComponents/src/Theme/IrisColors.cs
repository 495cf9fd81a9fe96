namespace Iris.Components.Theme;

public static class IrisColors
{
    /// <summary>"r, g, b" with an alpha: "rgba(r, g, b, a)".</summary>
    public static string Opacity(this string rgb, double opacity) => FormattableString.Invariant($"rgba({rgb}, {opacity})");
}
