namespace Aldania.Framework.Infrastructure.Settings;

/// <summary>
/// Marks a settings property as shown in the settings panel. A range (Min &lt; Max) turns a
/// number into a slider; Options (comma list) turns a string into a select.
/// </summary>
[AttributeUsage( AttributeTargets.Property )]
public class SettingAttribute( string label = "" ) : Attribute
{
	public string Label { get; set; } = label;
	public string? Description { get; set; }
	public string? Group { get; set; }
	public int Order { get; set; }
	public bool Hide { get; set; }
	public bool Stacked { get; set; }
	public Type? CustomEditor { get; set; }
	public string? Options { get; set; }
	public double Min { get; set; }
	public double Max { get; set; }
	public double Step { get; set; } = 1;
	public bool HasRange => Min < Max;
}
