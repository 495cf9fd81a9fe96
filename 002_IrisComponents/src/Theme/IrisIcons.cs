/*
 * Gives each action, state and value kind that Iris shows a named static property returning a
 * MudBlazor Material Rounded SVG icon string for MudIcon. Components bind to these names, so a
 * change here swaps an icon everywhere the property is used. The properties are expression-bodied
 * and read the MudBlazor constant on each access, so nothing is stored here.
 */
using MudBlazor;

namespace Iris.Components.Theme;

/// <summary>The icons Iris shows; each is a MudBlazor SVG icon string for MudIcon.</summary>
public static class IrisIcons
{
    /// <summary>
    /// Actions and screens, in alphabetical order. Some icons are reused, such as DataObject for
    /// both CreateMessageData and Types.Object.
    /// </summary>
    public static string Account => Icons.Material.Rounded.AccountCircle;
    public static string Add => Icons.Material.Rounded.Add;
    public static string AddConnection => Icons.Material.Rounded.AddLink;
    public static string Back => Icons.Material.Rounded.ArrowBack;
    public static string ChevronRight => Icons.Material.Rounded.ChevronRight;
    public static string Collapse => Icons.Material.Rounded.KeyboardDoubleArrowLeft;
    public static string Connection => Icons.Material.Rounded.Link;
    public static string Connections => Icons.Material.Rounded.Hub;
    /// <summary>
    /// Copy (ContentCopy) and Duplicate (FileCopy) are different Material icons, so the two actions
    /// look different side by side.
    /// </summary>
    public static string Copy => Icons.Material.Rounded.ContentCopy;
    public static string CreateMessageData => Icons.Material.Rounded.DataObject;
    public static string Delay => Icons.Material.Rounded.Timer;
    public static string Delete => Icons.Material.Rounded.Delete;
    public static string Duplicate => Icons.Material.Rounded.FileCopy;
    public static string Edit => Icons.Material.Rounded.Edit;
    public static string Editor => Icons.Material.Rounded.Code;
    public static string Endpoints => Icons.Material.Rounded.Inbox;
    public static string Error => Icons.Material.Rounded.Error;
    public static string Expand => Icons.Material.Rounded.KeyboardDoubleArrowRight;
    public static string ExpandMore => Icons.Material.Rounded.ExpandMore;
    public static string Export => Icons.Material.Rounded.FileDownload;
    public static string History => Icons.Material.Rounded.History;
    public static string Home => Icons.Material.Rounded.Home;
    public static string ImportPackage => Icons.Material.Rounded.FileUpload;
    public static string Info => Icons.Material.Rounded.Info;
    public static string Keyboard => Icons.Material.Rounded.Keyboard;
    public static string LoadToEditor => Icons.Material.Rounded.Input;
    public static string MoreOptions => Icons.Material.Rounded.MoreVert;
    /// <summary>
    /// The No... icons mark empty states. NoConnections is the broken-link counterpart of
    /// Connection (Link), not of Connections (Hub).
    /// </summary>
    public static string NoConnections => Icons.Material.Rounded.LinkOff;
    public static string NoEndpoints => Icons.Material.Rounded.SearchOff;
    public static string NoHistory => Icons.Material.Rounded.HistoryToggleOff;
    /// <summary>
    /// NoPackages uses Inventory and Packages uses Inventory2; these are two different Material
    /// icons despite the similar names.
    /// </summary>
    public static string NoPackages => Icons.Material.Rounded.Inventory;
    public static string OpenInNew => Icons.Material.Rounded.OpenInNew;
    public static string Packages => Icons.Material.Rounded.Inventory2;
    public static string Preview => Icons.Material.Rounded.Visibility;
    public static string Refresh => Icons.Material.Rounded.Refresh;
    public static string RepeatSend => Icons.Material.Rounded.Repeat;
    public static string Search => Icons.Material.Rounded.Search;
    public static string Send => Icons.Material.Rounded.Send;
    public static string Settings => Icons.Material.Rounded.Settings;
    public static string Success => Icons.Material.Rounded.CheckCircle;
    public static string Templates => Icons.Material.Rounded.Description;
    public static string UploadPackage => Icons.Material.Rounded.Upload;

    /// <summary>Icons for the kinds of value in a type or JSON tree.</summary>
    public static class Types
    {
        public static string Array => Icons.Material.Rounded.DataArray;
        public static string Boolean => Icons.Material.Rounded.ToggleOn;
        public static string Date => Icons.Material.Rounded.CalendarToday;
        public static string Enum => Icons.Material.Rounded.List;
        public static string Key => Icons.Material.Rounded.Key;
        /// <summary>
        /// None is a plain horizontal rule.
        /// </summary>
        public static string None => Icons.Material.Rounded.HorizontalRule;
        public static string Number => Icons.Material.Rounded.Numbers;
        public static string Object => Icons.Material.Rounded.DataObject;
        public static string String => Icons.Material.Rounded.TextFields;
    }
}
