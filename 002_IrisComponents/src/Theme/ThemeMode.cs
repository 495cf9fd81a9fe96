/*
 * Three theme choices; System is the enum's default value, zero.
 */
namespace Iris.Components.Theme;

public enum ThemeMode { System, Light, Dark }
