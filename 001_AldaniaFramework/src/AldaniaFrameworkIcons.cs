/*
 * Builds icon identifier strings by putting the fixed "material-symbols-rounded/" prefix in front
 * of an icon name. The named properties let callers get a full identifier without repeating the
 * prefix or spelling the raw name.
 */
namespace Aldania.Framework
{
    public static class AldaniaFrameworkIcons
    {
        /// <summary>
        /// Every icon below goes through Round, which reads this prefix, so changing this literal
        /// changes every identifier the class returns.
        /// </summary>
        public static string Rounded => "material-symbols-rounded/";

        /// <summary>
        /// Joins the prefix and the name without checking the name, so Round("add") yields
        /// "material-symbols-rounded/add". A null icon concatenates as empty and yields just
        /// "material-symbols-rounded/".
        /// </summary>
        public static string Round(string icon) => Rounded + icon;

        // Common icons
        public static string Add => Round("add");
        /// <summary>
        /// Each of these expression-bodied properties runs Round again on every access instead of
        /// storing the result. Most pass a name that is the property name in snake_case.
        /// </summary>
        public static string Api => Round("api");
        public static string Apps => Round("apps");
        public static string ArrowDropDown => Round("arrow_drop_down");
        public static string Block => Round("block");
        public static string BugReport => Round("bug_report");
        public static string Build => Round("build");
        public static string Check => Round("check");
        public static string CheckCircle => Round("check_circle");
        public static string ChevronLeft => Round("chevron_left");
        public static string ChevronRight => Round("chevron_right");
        public static string Circle => Round("circle");
        public static string Close => Round("close");
        public static string Computer => Round("computer");
        public static string ContentCopy => Round("content_copy");
        public static string Dashboard => Round("dashboard");
        public static string DarkMode => Round("dark_mode");
        public static string Delete => Round("delete");
        public static string Download => Round("download");
        public static string Edit => Round("edit");
        public static string Error => Round("error");
        public static string Extension => Round("extension");
        /// <summary>
        /// The icon name reverses the word order of the property name, so searching for
        /// "file_upload" will not find this entry.
        /// </summary>
        public static string FileUpload => Round("upload_file");
        public static string Flag => Round("flag");
        public static string Folder => Round("folder");
        public static string Home => Round("home");
        public static string Info => Round("info");
        public static string Key => Round("key");
        public static string Keyboard => Round("keyboard");
        public static string KeyboardArrowDown => Round("keyboard_arrow_down");
        public static string KeyboardArrowUp => Round("keyboard_arrow_up");
        public static string Language => Round("language");
        public static string LightMode => Round("light_mode");
        /// <summary>
        /// The icon name is "link_2", not "link", so it does not match the property name.
        /// </summary>
        public static string Link => Round("link_2");
        public static string MoreVert => Round("more_vert");
        public static string PlayArrow => Round("play_arrow");
        public static string RadioButtonUnchecked => Round("radio_button_unchecked");
        public static string Refresh => Round("refresh");
        public static string Schedule => Round("schedule");
        public static string Search => Round("search");
        public static string Settings => Round("settings");
        /// <summary>
        /// The property name differs entirely from the icon name "shield_person" it returns.
        /// </summary>
        public static string Privacy => Round("shield_person");
        public static string Stop => Round("stop");
        public static string SystemUpdate => Round("system_update");
        public static string Tag => Round("tag");
        public static string Terminal => Round("terminal");
        public static string Upgrade => Round("upgrade");
        public static string Visibility => Round("visibility");
        public static string VisibilityOff => Round("visibility_off");
    }
}
