/*
 * The two directions, vertical or horizontal, in which a layout can run.
 */
namespace Aldania.Framework.Components.Enums;

public enum Orientation
{
    Vertical,
    Horizontal
}
