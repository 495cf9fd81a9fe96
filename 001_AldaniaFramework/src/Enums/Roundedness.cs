namespace Aldania.Framework.Enums;

public enum Roundedness
{
    Default,
    Pill
}

public static class RoundednessExtensions
{
    /// <summary>The MudBlazor utility class for the corner style; none for Default.</summary>
    public static string Class(this Roundedness roundedness) => roundedness == Roundedness.Pill ? "rounded-pill" : "";
}
