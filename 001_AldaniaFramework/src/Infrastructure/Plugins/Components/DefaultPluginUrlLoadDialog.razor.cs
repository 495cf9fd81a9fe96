/*
 * Downloads a plugin from a user-supplied URL into a new folder under the plugins directory, then
 * loads and registers it. The dialog is built by hand in BuildRenderTree, and the Import button
 * runs DownloadAndLoadPlugin. That method saves the response either as a single DLL or as an
 * extracted ZIP. It then asks PluginLoader for plugins in the folder and registers each with
 * PluginState. The fields _isLoading, _statusMessage and _errorMessage are shared between the
 * import method and rendering, so each StateHasChanged call shows the current step. Any failure
 * after the folder is created removes that folder again.
 */
using System.IO.Compression;
using Aldania.Framework.Components.Buttons;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;

namespace Aldania.Framework.Infrastructure.Plugins.Components;

/// <summary>
/// Dialog for loading a plugin from a URL (raw DLL, ZIP archive, or archive container).
/// (Default implementation - can be shadowed by consumers)
/// </summary>
public class DefaultPluginUrlLoadDialog : ComponentBase
{
    /// <summary>
    /// Supplied by the hosting MudBlazor dialog and used to close or cancel it; it is null when the
    /// component is rendered outside a dialog, hence the null-conditional calls.
    /// </summary>
    [CascadingParameter]
    private IMudDialogInstance? MudDialog { get; set; }

    [Inject]
    private ISnackbar Snackbar { get; set; } = default!;

    [Inject]
    private PluginState PluginState { get; set; } = default!;

    [Inject]
    private PluginLoader PluginLoader { get; set; } = default!;

    /// <summary>
    /// Resolved at call time in GetHttpClient so that either an IHttpClientFactory or a plain
    /// HttpClient registration works.
    /// </summary>
    [Inject]
    private IServiceProvider ServiceProvider { get; set; } = default!;

    /// <summary>
    /// The directory where plugins are stored. Defaults to PluginState.PluginDirectory, else AppContext.BaseDirectory + "plugins".
    /// </summary>
    [Parameter]
    public string? PluginsDirectory { get; set; }

    /// <summary>
    /// Bound two-way through the ValueChanged callback; because that callback has this component as
    /// receiver, each edit re-renders and IsValid is re-evaluated.
    /// </summary>
    private string _pluginName = string.Empty;
    private string _pluginUrl = string.Empty;
    private bool _isLoading;
    private string? _errorMessage;
    /// <summary>
    /// Shown only while _isLoading is true and reset to empty in the finally block of
    /// DownloadAndLoadPlugin.
    /// </summary>
    private string _statusMessage = string.Empty;

    /// <summary>
    /// Drives the Import button's Disabled state and is checked again at the start of the import; a
    /// relative text such as "plugin.dll" fails the absolute-URI test.
    /// </summary>
    private bool IsValid => !string.IsNullOrWhiteSpace(_pluginName) &&
                            !string.IsNullOrWhiteSpace(_pluginUrl) &&
                            Uri.TryCreate(_pluginUrl, UriKind.Absolute, out _);

    /// <summary>
    /// Sequence numbers are fixed literals so Blazor's diffing can match nodes between renders,
    /// including the conditional progress and alert blocks.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddAttribute(1, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudStack>(2);
            content.AddAttribute(3, "Spacing", 4);
            content.AddAttribute(4, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenComponent<MudText>(5);
                stack.AddAttribute(6, "Typo", Typo.body2);
                stack.AddAttribute(7, "ChildContent", (RenderFragment)(text =>
                    text.AddContent(8, "Enter a name for the plugin and a URL to a DLL or ZIP file containing the plugin.")));
                stack.CloseComponent();

                stack.OpenComponent<MudTextField<string>>(10);
                stack.AddAttribute(11, "Label", "Plugin Name");
                stack.AddAttribute(12, "Placeholder", "MyPlugin");
                stack.AddAttribute(13, "Variant", Variant.Outlined);
                stack.AddAttribute(14, "Required", true);
                stack.AddAttribute(15, "RequiredError", "Plugin name is required");
                stack.AddAttribute(16, "HelperText", "This will be the folder name in the plugins directory");
                stack.AddAttribute(17, "Value", _pluginName);
                stack.AddAttribute(18, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _pluginName = value));
                stack.CloseComponent();

                stack.OpenComponent<MudTextField<string>>(20);
                stack.AddAttribute(21, "Label", "Plugin URL");
                stack.AddAttribute(22, "Placeholder", "https://example.com/plugin.dll");
                stack.AddAttribute(23, "Variant", Variant.Outlined);
                stack.AddAttribute(24, "Required", true);
                stack.AddAttribute(25, "RequiredError", "URL is required");
                stack.AddAttribute(26, "HelperText", "URL to a .dll file or .zip archive");
                stack.AddAttribute(27, "Value", _pluginUrl);
                stack.AddAttribute(28, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _pluginUrl = value));
                stack.CloseComponent();

                // While an import is running, the progress bar and current status text replace
                // nothing but appear under the inputs; they vanish once finally clears _isLoading.
                if (_isLoading)
                {
                    stack.OpenComponent<MudProgressLinear>(29);
                    stack.AddAttribute(30, "Color", Color.Primary);
                    stack.AddAttribute(31, "Indeterminate", true);
                    stack.CloseComponent();

                    stack.OpenComponent<MudText>(33);
                    stack.AddAttribute(34, "Typo", Typo.caption);
                    stack.AddAttribute(35, "Color", Color.Secondary);
                    stack.AddAttribute(36, "ChildContent", (RenderFragment)(status =>
                        status.AddContent(37, _statusMessage)));
                    stack.CloseComponent();
                }

                if (!string.IsNullOrEmpty(_errorMessage))
                {
                    stack.OpenComponent<MudAlert>(38);
                    stack.AddAttribute(39, "Severity", Severity.Error);
                    stack.AddAttribute(40, "Dense", true);
                    stack.AddAttribute(41, "ChildContent", (RenderFragment)(alert =>
                        alert.AddContent(42, _errorMessage)));
                    stack.CloseComponent();
                }
            }));
            content.CloseComponent();
        }));
        builder.AddAttribute(43, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MtButton>(44);
            actions.AddAttribute(45, "Text", "Cancel");
            actions.AddAttribute(46, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            // Disabling Cancel during an import keeps the dialog open until DownloadAndLoadPlugin
            // finishes its cleanup.
            actions.AddAttribute(47, "Disabled", _isLoading);
            actions.AddAttribute(48, "Variant", Variant.Text);
            actions.CloseComponent();

            actions.OpenComponent<MtButton>(50);
            actions.AddAttribute(51, "Color", Color.Primary);
            actions.AddAttribute(52, "Variant", Variant.Filled);
            actions.AddAttribute(53, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, DownloadAndLoadPlugin));
            // Import stays disabled until both fields are filled with an absolute URL, and also
            // while a download is in progress, which blocks a second concurrent import.
            actions.AddAttribute(54, "Disabled", !IsValid || _isLoading);
            actions.AddAttribute(55, "ChildContent", (RenderFragment)(button =>
            {
                if (_isLoading)
                {
                    button.OpenComponent<MudProgressCircular>(56);
                    button.AddAttribute(57, "Size", Size.Small);
                    button.AddAttribute(58, "Indeterminate", true);
                    button.AddAttribute(59, "Class", "mr-2");
                    button.CloseComponent();
                }
                button.AddContent(60, "Import");
            }));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Resolution order is the explicit parameter, then PluginState's directory, then a "plugins"
    /// folder beside the application.
    /// </summary>
    private string GetPluginsDirectory()
    {
        if (!string.IsNullOrEmpty(PluginsDirectory))
            return PluginsDirectory;

        // The plugins folder the other entries use, where the start loads plugins from.
        if (!string.IsNullOrEmpty(PluginState.PluginDirectory))
            return PluginState.PluginDirectory;

        return Path.Combine(AppContext.BaseDirectory, "plugins");
    }

    /// <summary>
    /// With a factory present, each call creates the default unnamed client. It returns null when
    /// neither service is registered, and the caller reports that as a configuration error.
    /// </summary>
    private HttpClient? GetHttpClient()
    {
        // Try to get IHttpClientFactory first (preferred), then HttpClient
        var httpClientFactory = ServiceProvider.GetService<IHttpClientFactory>();
        if (httpClientFactory != null)
            return httpClientFactory.CreateClient();

        return ServiceProvider.GetService<HttpClient>();
    }

    private void Cancel() => MudDialog?.Cancel();

    /// <summary>
    /// Steps run in a fixed order: validate, reserve a new folder, download, save or extract, load,
    /// then register. Any error message set along the way makes the finally block delete the
    /// reserved folder.
    /// </summary>
    private async Task DownloadAndLoadPlugin()
    {
        if (!IsValid) return;

        _isLoading = true;
        _errorMessage = null;
        _statusMessage = "Downloading...";
        StateHasChanged();

        // Assigned only after this method creates the folder itself, so an already existing folder
        // from an earlier import is never deleted by the cleanup below.
        string? createdDir = null;
        try
        {
            var pluginsDir = GetPluginsDirectory();
            // Path.Combine with an empty sanitized name yields the plugins directory itself, which
            // then normally fails the existence check below.
            var targetDir = Path.Combine(pluginsDir, SanitizeFolderName(_pluginName));

            // Check if folder already exists
            if (Directory.Exists(targetDir))
            {
                // Returning here still runs finally, but createdDir is null, so the existing
                // folder is left untouched.
                _errorMessage = $"A plugin folder named '{_pluginName}' already exists.";
                return;
            }

            // Create target directory
            Directory.CreateDirectory(targetDir);
            createdDir = targetDir;

            // Get HttpClient from DI
            var httpClient = GetHttpClient();
            if (httpClient == null)
            {
                _errorMessage = "HttpClient not configured. Register IHttpClientFactory or HttpClient in DI.";
                // The folder is removed here directly; the Directory.Exists check in finally then
                // skips a second delete.
                Directory.Delete(targetDir, recursive: true);
                return;
            }

            _statusMessage = "Downloading plugin...";
            StateHasChanged();

            // Download the file
            var response = await httpClient.GetAsync(_pluginUrl);
            // A non-success status such as 404 throws HttpRequestException, which is reported as a
            // download failure.
            response.EnsureSuccessStatusCode();

            // Check content type to determine if it's a zip
            var contentType = response.Content.Headers.ContentType?.MediaType ?? string.Empty;
            var fileName = GetFileNameFromUrl(_pluginUrl);
            // Either hint is enough, for example a ".zip" file name or a media type of
            // "application/zip" or "application/x-zip-compressed".
            var isZip = fileName.EndsWith(".zip", StringComparison.OrdinalIgnoreCase) ||
                       contentType.Contains("zip", StringComparison.OrdinalIgnoreCase);

            await using var contentStream = await response.Content.ReadAsStreamAsync();

            // Check if it's actually a zip by examining the stream header (magic bytes)
            if (!isZip)
            {
                // Header sniffing is used only when neither the file name nor the content type
                // already indicated an archive.
                isZip = await IsZipStreamAsync(contentStream);
            }

            if (isZip)
            {
                _statusMessage = "Extracting archive...";
                StateHasChanged();

                // It's a zip archive - need to seek back to beginning
                contentStream.Position = 0;
                // A corrupt or non-ZIP stream makes ZipArchive throw InvalidDataException, which
                // maps to the "not a valid ZIP archive or DLL" message.
                using var archive = new ZipArchive(contentStream, ZipArchiveMode.Read);

                // Extract files, flattening the structure (skip intermediate folders)
                ExtractZipFlattened(archive, targetDir);
            }
            else
            {
                _statusMessage = "Saving DLL...";
                StateHasChanged();

                // It's a direct DLL file - need to seek back to beginning
                contentStream.Position = 0;

                // Derive filename from URL or use plugin name
                var dllFileName = fileName.EndsWith(".dll", StringComparison.OrdinalIgnoreCase)
                    ? fileName
                    : $"{SanitizeFolderName(_pluginName)}.dll";

                var dllPath = Path.Combine(targetDir, dllFileName);
                await using var fileStream = File.Create(dllPath);
                await contentStream.CopyToAsync(fileStream);
            }

            _statusMessage = "Loading plugin...";
            StateHasChanged();

            // Load the plugin(s) from the directory
            var loadedPlugins = PluginLoader.LoadPluginsFromDirectory(targetDir);

            if (loadedPlugins.Count == 0)
            {
                // No plugins found, clean up
                Directory.Delete(targetDir, recursive: true);
                // The message is set after the delete, so finally finds no folder and does nothing
                // more.
                _errorMessage = "No valid plugins found in the downloaded content. The folder has been removed.";
                return;
            }

            // Register each plugin with the state
            foreach (var plugin in loadedPlugins)
            {
                // Registration is awaited one plugin at a time, in the order the loader returned
                // them.
                await PluginState.RegisterPluginAsync(plugin);
            }

            Snackbar.Add($"Successfully loaded {loadedPlugins.Count} plugin(s) from '{_pluginName}'", Severity.Success);
            // The dialog result carries the loaded plugin list back to whoever opened the dialog.
            MudDialog?.Close(DialogResult.Ok(loadedPlugins));
        }
        catch (HttpRequestException ex)
        {
            _errorMessage = $"Failed to download: {ex.Message}";
        }
        catch (InvalidDataException)
        {
            _errorMessage = "The downloaded file is not a valid ZIP archive or DLL.";
        }
        catch (Exception ex)
        {
            _errorMessage = $"Error: {ex.Message}";
        }
        finally
        {
            // A failed import leaves no folder behind, so the same name can be tried again.
            if (_errorMessage is not null && createdDir is not null && Directory.Exists(createdDir))
                Directory.Delete(createdDir, recursive: true);
            // Resetting these in finally re-enables the buttons and hides the progress UI on every
            // exit path, including the early returns.
            _isLoading = false;
            _statusMessage = string.Empty;
            StateHasChanged();
        }
    }

    /// <summary>
    /// Removes the platform's invalid file-name characters. Where ':' is invalid, "My:Plugin"
    /// becomes "MyPlugin", so two different names can map to the same folder.
    /// </summary>
    private static string SanitizeFolderName(string name)
    {
        var invalidChars = Path.GetInvalidFileNameChars();
        return new string(name.Where(c => !invalidChars.Contains(c)).ToArray());
    }

    private static string GetFileNameFromUrl(string url)
    {
        if (Uri.TryCreate(url, UriKind.Absolute, out var uri))
        {
            return Path.GetFileName(uri.LocalPath);
        }
        return string.Empty;
    }

    /// <summary>
    /// The stream position is restored after peeking, so the caller's later reads start where they
    /// were. Non-seekable streams are reported as not ZIP because they could not be rewound.
    /// </summary>
    private static async Task<bool> IsZipStreamAsync(Stream stream)
    {
        if (!stream.CanSeek)
            return false;

        // Zip files start with PK (0x50 0x4B) followed by 0x03 0x04
        var buffer = new byte[4];
        var originalPosition = stream.Position;

        var bytesRead = await stream.ReadAsync(buffer.AsMemory(0, 4));
        stream.Position = originalPosition;

        // Content shorter than four bytes cannot carry the signature and falls through to the DLL
        // path.
        if (bytesRead < 4)
            return false;

        return buffer[0] == 0x50 && buffer[1] == 0x4B &&
               buffer[2] == 0x03 && buffer[3] == 0x04;
    }

    /// <summary>
    /// Only a single shared top-level folder is stripped; deeper folder structure under it is kept.
    /// </summary>
    private static void ExtractZipFlattened(ZipArchive archive, string targetDir)
    {
        // First, find the common root folder (if all files are in a single root folder)
        string? commonRoot = GetSingleRootFolder(archive);
        // ZIP entry names always use '/', so the prefix is built with '/' rather than the platform
        // separator.
        var prefixToStrip = commonRoot != null ? commonRoot + "/" : string.Empty;
        var fullTargetDir = Path.GetFullPath(targetDir);
        // Adding the trailing separator keeps a sibling such as "plugins/FooBar" from passing the
        // prefix test meant for "plugins/Foo".
        var targetRoot = Path.EndsInDirectorySeparator(fullTargetDir)
            ? fullTargetDir
            : fullTargetDir + Path.DirectorySeparatorChar;

        foreach (var entry in archive.Entries)
        {
            // Skip directory entries
            if (string.IsNullOrEmpty(entry.Name))
                continue;

            // Calculate the target path by removing the common root prefix
            var entryPath = entry.FullName;
            if (!string.IsNullOrEmpty(prefixToStrip) &&
                entryPath.StartsWith(prefixToStrip, StringComparison.OrdinalIgnoreCase))
            {
                // The comparison ignores case, matching how GetSingleRootFolder compared folder
                // names.
                entryPath = entryPath.Substring(prefixToStrip.Length);
            }

            // Skip if empty after stripping (shouldn't happen, but safety check)
            if (string.IsNullOrEmpty(entryPath))
                continue;

            var destinationPath = Path.GetFullPath(Path.Combine(fullTargetDir, entryPath));
            // An entry like "../other.dll" resolves outside targetRoot. The exception is caught as
            // InvalidDataException, and the finally block then deletes the partly extracted
            // folder.
            if (!destinationPath.StartsWith(targetRoot, StringComparison.Ordinal))
            {
                throw new InvalidDataException($"Archive entry '{entry.FullName}' is outside the plugin folder.");
            }

            // Ensure parent directory exists
            var parentDir = Path.GetDirectoryName(destinationPath);
            if (!string.IsNullOrEmpty(parentDir))
            {
                Directory.CreateDirectory(parentDir);
            }

            // Extract the file
            entry.ExtractToFile(destinationPath, overwrite: true);
        }
    }

    /// <summary>
    /// Examples: entries "Pkg/", "Pkg/a.dll" and "Pkg/lib/b.dll" give "Pkg". Entries "Pkg/a.dll"
    /// and "Other/b.dll" give null.
    /// </summary>
    private static string? GetSingleRootFolder(ZipArchive archive)
    {
        string? rootFolder = null;

        foreach (var entry in archive.Entries)
        {
            var parts = entry.FullName.Split('/', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
                continue;

            var firstPart = parts[0];

            if (rootFolder == null)
            {
                rootFolder = firstPart;
            }
            else if (!rootFolder.Equals(firstPart, StringComparison.OrdinalIgnoreCase))
            {
                // Multiple root folders found, can't strip
                return null;
            }
        }

        // Make sure we're not stripping if files exist at root level
        if (rootFolder != null && archive.Entries.Any(e => !string.IsNullOrEmpty(e.Name) && !e.FullName.Contains('/')))
        {
            return null;
        }

        return rootFolder;
    }
}
